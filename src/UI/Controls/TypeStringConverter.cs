/*
 * Formats a property node's type for display. For an array node it joins the node's indices with
 * '*' inside brackets after the element type, e.g. Indices {3, 4} on an int[,] gives
 * "System.Int32[3*4]". Other nodes show the full type name, and other values show their ToString.
 */
using ElviLor.Enc.Net.UI.Models;
using ElviLor.Enc.Presentation;

using System;
using System.Globalization;
using System.Windows;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// 타입명을 표현하기 위한 Markup Converter
/// </summary>
public class TypeStringConverter : MarkupConverterExtension<TypeStringConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is PropertyNode propertyNode)
        {
            if (propertyNode.Indices.Length > 0)
            {
                // Array일때
                var indices = "[" + string.Join('*', propertyNode.Indices) + "]";
                var elementType = propertyNode.PropertyType.GetElementType();

                return $"{elementType}{indices}";
            }
            else
            {
                return propertyNode.PropertyType?.ToString();
            }
        }

        return value?.ToString();
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Display only; no value is written back.
        return DependencyProperty.UnsetValue;
    }
}
