// Stand-in for the Wpf.Ui control library (not served by any registry): the controls and the markup
// extension that the views use, on WPF's own controls and their default look.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]

namespace Wpf.Ui.Controls;

public class TextBlock : System.Windows.Controls.TextBlock
{
}

public class TextBox : System.Windows.Controls.TextBox
{
    public static readonly DependencyProperty PlaceholderTextProperty =
        DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(TextBox), new PropertyMetadata(""));

    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(nameof(Icon), typeof(object), typeof(TextBox));

    public static readonly DependencyProperty ClearButtonEnabledProperty =
        DependencyProperty.Register(nameof(ClearButtonEnabled), typeof(bool), typeof(TextBox), new PropertyMetadata(true));

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public bool ClearButtonEnabled
    {
        get => (bool)GetValue(ClearButtonEnabledProperty);
        set => SetValue(ClearButtonEnabledProperty, value);
    }
}

public class NumberBox : TextBox
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumberBox));

    public double? Value
    {
        get => (double?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }
}

/// <summary>
/// {ui:SymbolIcon Name}: gives the symbol's name, which the stand-in TextBox keeps as its Icon.
/// </summary>
public class SymbolIconExtension(string symbol) : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => symbol;
}
