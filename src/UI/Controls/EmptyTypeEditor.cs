/*
 * Gives a property node a bare FrameworkElement factory with no value property and no binding, so
 * the node shows a placeholder in place of an editor.
 */
using ElviLor.Enc.Net.UI.Models;

using System.Windows;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// 쥐뿔도 없는 <see cref="IPropertyNode"/>용 에디터
/// 예) 배열 등을 에디팅할때
/// </summary>
public class EmptyTypeEditor : TypeEditor<FrameworkElement>
{
    public EmptyTypeEditor(string bindingPath = "Value")
        : base(bindingPath)
    {
    }

    public override FrameworkElementFactory ResolveEditor(IPropertyNode propertyNode)
    {
        // Replaces the base sequence with only factory creation, so ValueProperty is never set and
        // the empty overrides below never run.
        Editor = CreateEditor();
        return Editor;
    }

    protected override void SetValueDependencyProperty()
    {
    }

    protected override void ResolveValueBinding(IPropertyNode propertyNode)
    {

    }
}
