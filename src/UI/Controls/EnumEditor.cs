/*
 * Edits enum-typed property nodes with a ComboBox whose items are the enum's member names. The
 * binding targets SelectedValue and passes through EnumConverter, which turns the node's enum
 * value into its name and a chosen name back into the value. ResolveValueBinding overrides the
 * base so it can give that converter the node's enum type before binding.
 */
using ElviLor.Enc.Net.UI.Models;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// Enum형식을 Binding할수있는 ITypeEditor Impl.
/// </summary>
public class EnumEditor : TypeEditor<ComboBox>
{
    public EnumEditor(string bindingPath = "Value")
        : base(bindingPath)
    {
    }

    public class EnumConverter : IValueConverter
    {
        /// <summary>
        /// Set by ResolveValueBinding before the converter is attached; both conversions need it.
        /// </summary>
        internal Type? enumType;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: for an enum Color { Red = 0, Green = 1 } and value Green this returns
            // "Green", which matches an item in ItemsSource, so the ComboBox selects it.
            return Enum.GetName(enumType, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Turns the selected name back into the member, e.g. "Green" to Color.Green;
            // Enum.Parse throws if the text is not a member name.
            return Enum.Parse(enumType, value as string);
        }
    }

    protected override void SetValueDependencyProperty()
    {
        ValueProperty = Selector.SelectedValueProperty;
    }

    protected override IValueConverter CreateValueConverter()
    {
        return new EnumEditor.EnumConverter();
    }

    protected override void SetControlProperties(IPropertyNode propertyNode)
    {
        // The items are plain strings from Enum.GetNames, so SelectedValue holds a name, which is
        // why the binding needs EnumConverter.
        Editor.SetValue(ComboBox.ItemsSourceProperty, Enum.GetNames(propertyNode.PropertyType));
        Editor.SetValue(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);

        Editor.SetValue(FrameworkElement.MinWidthProperty, 300.0);
        base.SetControlProperties(propertyNode);
    }

    protected override void ResolveValueBinding(IPropertyNode propertyNode)
    {
        var binding = new Binding(BindingPath)
        {
            Source = propertyNode,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Mode = propertyNode.Root?.Tree.IsReadOnly == true ? BindingMode.OneWay : BindingMode.TwoWay
        };

        // CreateValueConverter returns a new converter on each call, so each editor keeps its own
        // enum type.
        var converter = (EnumEditor.EnumConverter)CreateValueConverter();
        converter.enumType = propertyNode.PropertyType;

        binding.Converter = converter;

        Editor.SetBinding(ValueProperty, binding);
    }
}
