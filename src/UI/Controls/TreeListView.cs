using System.Windows;
using System.Windows.Controls;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// A TreeView whose rows are laid out in the columns of View, with TreeListViewItem containers.
/// </summary>
public class TreeListView : TreeView
{
    public static readonly DependencyProperty ViewProperty =
        DependencyProperty.Register(nameof(View), typeof(ViewBase), typeof(TreeListView));

    public ViewBase? View
    {
        get => (ViewBase?)GetValue(ViewProperty);
        set => SetValue(ViewProperty, value);
    }

    protected override DependencyObject GetContainerForItemOverride() => new TreeListViewItem();

    protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeListViewItem;
}
