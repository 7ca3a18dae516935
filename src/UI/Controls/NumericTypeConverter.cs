/*
 * Lets an editor that works with double edit a numeric property of any integral, float or decimal
 * type. Convert widens the source value to double and records its runtime type, and ConvertBack
 * narrows the edited value back to that type. The recorded type lives in one field per instance,
 * so the last Convert call on an instance decides what ConvertBack returns.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;
public class NumericTypeConverter : IValueConverter
{
    private Type _propertyType;
    //绑定源属性
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The source type seen here decides the type ConvertBack returns, so Convert must run
        // before ConvertBack. A null value shows as empty and keeps the type last seen.
        if (value is null) return null;
        // A boxed nullable reports its underlying type, so an int? source is recorded as int.
        _propertyType = value.GetType();
        return System.Convert.ToDouble(value);
    }
    //绑定目标属性
    public object ConvertBack(object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
    {
        // For unsigned targets a null or negative entry becomes 0 before narrowing, so -5 typed
        // into a uint saves 0. The cast expects the incoming value to be a boxed double.
        if (_propertyType == typeof(ushort) || _propertyType == typeof(ushort?) || _propertyType == typeof(uint) || _propertyType == typeof(uint?) || _propertyType == typeof(ulong) || _propertyType == typeof(ulong?))
        {
            if (value == null || (double)value < 0)
            {
                value = 0;
            }
        }
        if (_propertyType == typeof(byte) || _propertyType == typeof(byte?))
        {
            // Convert.ToByte and the calls below round a double to the nearest whole number and
            // throw OverflowException when it is out of range, e.g. 300 for a byte.
            return System.Convert.ToByte(value);
        }
        else if (_propertyType == typeof(sbyte) || _propertyType == typeof(sbyte?))
        {
            return System.Convert.ToSByte(value);
        }
        else if (_propertyType == typeof(short) || _propertyType == typeof(short?))
        {
            return System.Convert.ToInt16(value);
        }
        else if (_propertyType == typeof(int) || _propertyType == typeof(int?))
        {
            return System.Convert.ToInt32(value);
        }
        else if (_propertyType == typeof(long) || _propertyType == typeof(long?))
        {
            return System.Convert.ToInt64(value);
        }
        else if (_propertyType == typeof(ushort) || _propertyType == typeof(ushort?))
        {
            return System.Convert.ToUInt16(value);
        }
        else if (_propertyType == typeof(uint) || _propertyType == typeof(uint?))
        {
            return System.Convert.ToUInt32(value);
        }
        else if (_propertyType == typeof(ulong) || _propertyType == typeof(ulong?))
        {
            return System.Convert.ToUInt64(value);
        }
        else if (_propertyType == typeof(float) || _propertyType == typeof(float?))
        {
            return System.Convert.ToSingle(value);
        }
        else if (_propertyType == typeof(decimal) || _propertyType == typeof(decimal?))
        {
            return System.Convert.ToDecimal(value);
        }
        // Doubles, unlisted types, and calls made before any Convert has recorded a type all
        // return the value unchanged.
        return value;
    }
}
