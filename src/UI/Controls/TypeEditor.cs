/*
 * Base for editors that build a WPF element factory for one property node. ResolveEditor runs a
 * fixed sequence: create the factory for T, let the subclass pick which dependency property
 * carries the value, apply control settings, then bind that property to the node. Subclasses
 * override only the steps they need.
 */
using ElviLor.Enc.Net.UI.Models;

using System.Windows;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// Binding 생성 영역을 추상화
/// </summary>
public abstract class TypeEditor<T> : ITypeEditor
    where T : FrameworkElement, new()
{
    /// <summary>
    /// 밸류 프로퍼티 설정을 위한 오버라이드 메서드
    /// </summary>
    protected abstract void SetValueDependencyProperty();

    /// <summary>
    /// Overwritten on every ResolveEditor call, so it refers to the factory for the most recent
    /// node.
    /// </summary>
    protected FrameworkElementFactory Editor { get; set; }
    protected DependencyProperty ValueProperty { get; set; }
    protected string BindingPath { get; set; }

    public TypeEditor(string bindingPath = "Value")
    {
        BindingPath = bindingPath;
    }

    public virtual FrameworkElementFactory ResolveEditor(IPropertyNode propertyNode)
    {
        Editor = CreateEditor();
        // Must run before ResolveValueBinding, which binds to ValueProperty. SetControlProperties
        // and the binding both write to the Editor created just above.
        SetValueDependencyProperty();
        SetControlProperties(propertyNode);
        ResolveValueBinding(propertyNode);
        return Editor;
    }

    protected virtual void SetControlProperties(IPropertyNode propertyNode)
    {
    }

    protected virtual void ResolveValueBinding(IPropertyNode propertyNode)
    {
        // The binding source is the node itself. The mode is OneWay only when the node's root tree
        // is read-only, and a node with no Root gets TwoWay. PropertyChanged pushes each edit back
        // at once.
        var binding = new Binding(BindingPath)
        {
            Source = propertyNode,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Mode = propertyNode.Root?.Tree.IsReadOnly == true ? BindingMode.OneWay : BindingMode.TwoWay
        };

        binding.Converter = CreateValueConverter();
        Editor.SetBinding(ValueProperty, binding);
    }

    protected virtual FrameworkElementFactory CreateEditor()
    {
        return new FrameworkElementFactory(typeof(T));
    }

    protected virtual IValueConverter CreateValueConverter()
    {
        // Null means the binding applies no conversion.
        return null;
    }
}
