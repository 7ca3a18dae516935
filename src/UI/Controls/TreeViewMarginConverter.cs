/*
 * Turns a TreeViewItem's depth into a left indent, e.g. Length 19 at depth 2 gives Thickness(38,
 * 0, 0, 0). Anything else gets zero margin.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;



public class TreeViewMarginConverter : IValueConverter
{
    public double Length { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var item = value as TreeViewItem;
        if (item == null)
            return new Thickness(0);

        return new Thickness(Length * item.GetDepth(), 0, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // One-way only; no value is written back.
        return DependencyProperty.UnsetValue;
    }
}
