using ElviLor.Enc.Presentation;

using System;
using System.Globalization;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// Passes a selection on both ways, except a null from the view: when several lists share one
/// selected item, the lists that do not hold it clear theirs without clearing the shared one.
/// </summary>
public class IgnoreNullConverter : MarkupConverterExtension<IgnoreNullConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value ?? Binding.DoNothing;
}
