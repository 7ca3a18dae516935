/*
 * Converts numbers to text for display and text back to the numeric type last seen. Convert
 * records the runtime type of each non-null value in _propertyType, and ConvertBack parses with
 * the matching Parse method. Because of this shared field, ConvertBack depends on an earlier
 * Convert call on the same instance.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

public class NumberBoxConverter : IValueConverter
{
    /// <summary>
    /// Stays null until Convert sees a non-null value. While it is null, none of the type checks in
    /// ConvertBack match, and the text comes back unparsed.
    /// </summary>
    private Type _propertyType;
    #region IValueConverter Members
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The type remembered here decides the parse target in ConvertBack. A null value shows as
        // empty text and keeps the type last seen.
        if (value is null) return "";
        _propertyType = value.GetType();
        return value.ToString();
    }
    public object ConvertBack(object value, Type targetType,object parameter, CultureInfo culture)
    {
        var stringValue = (string)value;
        // Null or empty text becomes "0", so clearing the box writes zero instead of failing to
        // parse.
        if (string.IsNullOrEmpty(stringValue) || stringValue == "")
            stringValue = "0";

        // Example: after Convert(42) records int, ConvertBack("17") returns the int 17. With a
        // byte recorded, "300" throws OverflowException, and text such as "abc" throws
        // FormatException for any numeric type.
        return _propertyType switch
        {
            _ when _propertyType == typeof(byte) || _propertyType == typeof(byte?) => byte.Parse(stringValue),
            _ when _propertyType == typeof(sbyte) || _propertyType == typeof(sbyte?) => sbyte.Parse(stringValue),
            _ when _propertyType == typeof(short) || _propertyType == typeof(short?) => short.Parse(stringValue),
            _ when _propertyType == typeof(int) || _propertyType == typeof(int?) => int.Parse(stringValue),
            _ when _propertyType == typeof(long) || _propertyType == typeof(long?) => long.Parse(stringValue),
            _ when _propertyType == typeof(ushort) || _propertyType == typeof(ushort?) => ushort.Parse(stringValue),
            _ when _propertyType == typeof(uint) || _propertyType == typeof(uint?) => uint.Parse(stringValue),
            _ when _propertyType == typeof(ulong) || _propertyType == typeof(ulong?) => ulong.Parse(stringValue),
            _ when _propertyType == typeof(float) || _propertyType == typeof(float?) => float.Parse(stringValue),
            _ when _propertyType == typeof(double) || _propertyType == typeof(double?) => double.Parse(stringValue),
            _ when _propertyType == typeof(decimal) || _propertyType == typeof(decimal?) => decimal.Parse(stringValue),

            _ => stringValue
        };
    }
    #endregion
}
