/*
 * Edits string and char property nodes with a TextBox bound to Text without a converter. The
 * binding uses the default update trigger and is one-way when the node's tree is read-only.
 */
using ElviLor.Enc.Net.UI.Models;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// 문자열 형식을 Binding할수있는 ITypeEditor Impl.
/// </summary>
public class TextBoxEditor : TypeEditor<TextBox>
{
    public TextBoxEditor(string bindingPath = "Value")
        : base(bindingPath)
    {
    }

    protected override void SetValueDependencyProperty()
    {
        ValueProperty = TextBox.TextProperty;
    }

    protected override void SetControlProperties(IPropertyNode propertyNode)
    {
        Editor.SetValue(TextBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
        Editor.SetValue(FrameworkElement.MinWidthProperty, 300.0);

        if (propertyNode.PropertyType == typeof(char))
        {
            // A char node gets a MaxLength of 6.
            Editor.SetValue(TextBox.MaxLengthProperty, 6);
        }
        else if (propertyNode.PropertyType == typeof(char[]))
        {
            // A char[] node is limited to the length of its Source array; if Source is not an
            // Array, no limit is set.
            if (propertyNode.Source is Array array)
                Editor.SetValue(TextBox.MaxLengthProperty, array.Length);
        }

        base.SetControlProperties(propertyNode);
    }

    protected override void ResolveValueBinding(IPropertyNode propertyNode)
    {
        // UpdateSourceTrigger.Default on TextBox.Text means LostFocus, so the node is updated when
        // the box loses focus, not on each keystroke.
        var binding = new Binding(BindingPath)
        {
            Source = propertyNode,
            UpdateSourceTrigger = UpdateSourceTrigger.Default,
            Mode = propertyNode.Root?.Tree.IsReadOnly == true ? BindingMode.OneWay : BindingMode.TwoWay
        };

        Editor.SetBinding(ValueProperty, binding);
    }
}
