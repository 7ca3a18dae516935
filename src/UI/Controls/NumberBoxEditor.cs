/*
 * Edits numeric property nodes with a WPF UI NumberBox. The base ResolveValueBinding binds its
 * Text through NumberBoxConverter. SetControlProperties also hooks TextChanged, so any text that
 * parses as a double is copied into the control's Value.
 */
using ElviLor.Enc.Net.UI.Models;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

// TextBox, NumberBox

/// <summary>
/// TextBox는 MVVM에서 사용하기 작성하기 어려워서 임시 NumberBox Converter를 만듦
/// </summary>
public class NumberBoxEditor : TypeEditor<Wpf.Ui.Controls.NumberBox>
{
    public NumberBoxEditor(string bindingPath = "Value")
        : base(bindingPath)
    {
    }

    protected override void SetValueDependencyProperty()
    {
        // The binding goes to Text, not to the NumberBox's own Value; the TextChanged handler
        // keeps Value in step with the text.
        ValueProperty = TextBox.TextProperty;
    }

    protected override IValueConverter CreateValueConverter()
    {
        // The base ResolveValueBinding attaches this converter to the Text binding.
        return new NumberBoxConverter();
    }

    protected override void SetControlProperties(IPropertyNode propertyNode)
    {
        Editor.SetValue(TextBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
        Editor.SetValue(FrameworkElement.MinWidthProperty, 300.0);
        Editor.SetValue(Wpf.Ui.Controls.TextBox.ClearButtonEnabledProperty, false);

        // AddHandler on the factory attaches the handler to every element the factory builds.
        Editor.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(NumberBox_TextChanged));

        base.SetControlProperties(propertyNode);
    }

    private void NumberBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is not Wpf.Ui.Controls.NumberBox numberBox)
            return;

        // Text that does not parse as a double, such as "abc" or an empty box, leaves Value as it
        // was.
        if (double.TryParse(numberBox.Text, out var value))
            numberBox.Value = value;
    }

    protected virtual void ResolveValueBinding(IPropertyNode propertyNode)
    {
        var binding = new Binding(BindingPath)
        {
            Source = propertyNode,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Mode = propertyNode.Root?.Tree.IsReadOnly == true ? BindingMode.OneWay : BindingMode.TwoWay,
        };

        Editor.SetBinding(ValueProperty, binding);
    }
}
