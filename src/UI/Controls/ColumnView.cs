/*
 * Attached properties let a GridView column be marked as auto-sized and given a relative weight.
 * ResizeWidth takes the list width that the fixed columns leave free and shares it among the
 * marked columns in proportion to their weights. The SizeChanged overload runs it only on width
 * changes of a ListView that shows a GridView. AutoSizedGridView resets every column width to NaN
 * before each item is prepared, so WPF sizes each column to its content again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElviLor.Enc.Net.UI.Controls;

public class ColumnSize : DependencyObject
{

    public static readonly DependencyProperty AutoSizeProperty
        = DependencyProperty.RegisterAttached(
            "AutoSize", typeof(bool), typeof(ColumnSize),
            new UIPropertyMetadata(false));
    public const double DefaultWidth = 50;
    /// <summary>
    /// For auto-sized columns this is a relative weight, not a width in pixels; the default is 50.
    /// </summary>
    public static readonly DependencyProperty WidthProperty
        = DependencyProperty.RegisterAttached(
            "Width", typeof(double), typeof(ColumnSize),
            new UIPropertyMetadata(DefaultWidth));


    public static bool GetAutoSize(DependencyObject obj)
    {
        return (bool)obj.GetValue(AutoSizeProperty);
    }

    public static void SetAutoSize(DependencyObject obj, bool value)
    {
        obj.SetValue(AutoSizeProperty, value);
    }

    public static double GetWidth(DependencyObject obj)
    {
        return (double)obj.GetValue(WidthProperty);
    }

    public static void SetWidth(DependencyObject obj, double value)
    {
        obj.SetValue(WidthProperty, value);
    }

    /// <summary>
    /// Example: a list 600 wide with 4 columns, fixed columns using 100, and auto columns weighted
    /// 50 and 150 leaves 600-100-12=488, split as 122 and 366.
    /// </summary>
    public static void ResizeWidth(object sender)
    {
        var minWidth = 10;
        var listView = sender as TreeListView;
        var gridView = listView.View as GridView;
        double allWidth = 0;
        var otherWidth = 0.0;
        var resizeColumn = new List<GridViewColumn>();
        foreach (var column in gridView.Columns)
        {
            //检查列是否自动调整宽度
            if ((bool)column.GetValue(AutoSizeProperty))
            {
                resizeColumn.Add(column);
                allWidth += (double)column.GetValue(WidthProperty);
            }
            else
            {
                otherWidth += column.ActualWidth;
            }
        }
        // The 3-per-column allowance counts every column, fixed ones included.
        var resizeWidth = listView.ActualWidth - otherWidth - gridView.Columns.Count * 3;
        foreach (var column in resizeColumn)
        {
            var newColumnWidth = (double)column.GetValue(WidthProperty) / allWidth * resizeWidth;
            // The 10 floor keeps a column visible when little or negative space is left.
            column.Width = newColumnWidth > minWidth ? newColumnWidth : minWidth;
        }
    }
    //列表视图大小更改事件
    public static void ResizeWidth(object sender, SizeChangedEventArgs e)
    {

        ListView? listView = sender as ListView;

        // Height-only changes are ignored, since they don't change the width to share.
        if (listView is null || listView.View is not GridView || !e.WidthChanged)
            return;
        ResizeWidth(sender);

    }
}
public class AutoSizedGridView : GridView
{
    protected override void PrepareItem(ListViewItem item)
    {
        // Iterate through columns

        foreach (GridViewColumn column in this.Columns)
        {
            if (double.IsNaN(column.Width))
            {
                // Setting a real width first makes the following NaN a change, so auto-sizing runs
                // again.
                column.Width = column.ActualWidth;
            }

            column.Width = double.NaN;
        }

        // Call base
        base.PrepareItem(item);
    }

}
