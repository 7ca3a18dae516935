/*
 * Contract that turns a property node into the FrameworkElementFactory that builds its editor.
 */
using ElviLor.Enc.Net.UI.Models;

using System.Windows;

namespace ElviLor.Enc.Net.UI.Controls;

public interface ITypeEditor
{
    FrameworkElementFactory ResolveEditor(IPropertyNode propertyItem);
}
