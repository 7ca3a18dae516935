/*
 * Finds a TreeViewItem's nesting depth by walking the visual tree up to each enclosing
 * TreeViewItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElviLor.Enc.Net.UI.Controls;

internal static class TreeViewItemExtensions
{
    public static int GetDepth(this TreeViewItem item)
    {
        TreeViewItem parent;
        // The loop body returns on its first pass, so it works as an if: depth is one more than
        // the parent's depth. Example: a top-level item is 0, and its child is 1.
        while ((parent = GetParent(item)) != null)
        {
            return parent.GetDepth() + 1;
        }
        return 0;
    }

    private static TreeViewItem GetParent(TreeViewItem item)
    {
        var parent = item != null ? VisualTreeHelper.GetParent(item) : null;

        // Climbs past intermediate visuals until a TreeViewItem or a TreeView. Hitting the
        // TreeView yields null through the as cast, and running out of parents also returns null.
        while (!(parent is TreeViewItem || parent is TreeView))
        {
            if (parent == null) return null;
            parent = VisualTreeHelper.GetParent(parent);
        }

        return parent as TreeViewItem;
    }
}
