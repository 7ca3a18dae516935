using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// TreeViewItem with level of indent of each node, and additional properties
/// </summary>
public class TreeListViewItem : TreeViewItem
{
    static TreeListViewItem()
    {
        // Makes the theme style keyed on TreeListViewItem apply instead of the TreeViewItem style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
    }

    /// <summary>
    /// Create a new TreeListViewItem instance
    /// </summary>
    public TreeListViewItem() : base()
    { }

    /// <summary>
    /// Create container item for a child, return a TreeListViewItem
    /// </summary>
    /// <returns>New object for node</returns>
    protected override DependencyObject GetContainerForItemOverride() => new TreeListViewItem();

    /// <summary>
    /// Determine if it is necessary to create new object for the child node or not
    /// </summary>
    /// <param name="item"></param>
    /// <returns>true if need new object for node, false otherwise</returns>
    protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeListViewItem;

    /// <summary>
    /// Overriding OnExpanded() method of TreeViewItem class
    /// </summary>
    /// <param name="e"></param>
    protected override void OnExpanded(RoutedEventArgs e)
    {
        // Large child lists whose containers are not generated yet show a wait cursor while they
        // are, and OnMouseUp resets it. The Expanded event is raised either way.
        if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated && Items.Count >= 1000)
            Cursor = Cursors.Wait;

        base.OnExpanded(e);
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        // Clears any wait cursor set in OnExpanded.
        Cursor = Cursors.Arrow;
        base.OnMouseUp(e);
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return base.OnCreateAutomationPeer();
    }
}
