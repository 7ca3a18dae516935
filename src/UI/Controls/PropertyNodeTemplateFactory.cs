/*
 * Builds WPF DataTemplates for property nodes, each keyed on the node's property type.
 * CreateDataTemplate turns a type editor into a function that makes a template for any node it
 * receives. The pagination methods build a PagingControl whose properties are bound to a
 * PropertyNode's data loader. The string variant stacks a text box above that pager, and the array
 * variant shows the pager only for arrays longer than one page. Every other case falls back to
 * EmptyEditor.
 */
using ElviLor.Enc.Net.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Controls;

public static class PropertyNodeTemplateFactory
{
    /// <summary>
    /// Built once when the class is first used and shared as the fallback; like every function from
    /// CreateDataTemplate, it returns null for a node with no property type.
    /// </summary>
    public static readonly Func<IPropertyNode, DataTemplate> EmptyEditor = CreateDataTemplate(new EmptyTypeEditor("Value"));

    public static Func<IPropertyNode, DataTemplate> CreateDataTemplate(ITypeEditor editor)
    {
        // ResolveEditor is delayed until a node is passed in, so one editor can serve many nodes,
        // and each call creates a new template.
        return (node) =>
        {
            if (node.PropertyType is null)
            {
                return null;
            }
            var editorControlFactory = editor.ResolveEditor(node);
            var dataTemplate = new DataTemplate(node.PropertyType);
            dataTemplate.VisualTree = editorControlFactory;
            return dataTemplate;
        };
    }
    public static FrameworkElementFactory CreatePaginationFactory(IPropertyNode node)
    {
        // The pager is created even with no loader, so such nodes get a PagingControl with no
        // bindings.
        var pager = new FrameworkElementFactory(typeof(PagingControl));
        if (node is PropertyNode pNode)
        {
            if (pNode._dataLoader != null)
            {
                var loader = pNode._dataLoader;
                // Total count, current page, offset, page size and loading state flow one way
                // only, from the loader to the pager.
                pager.SetBinding(PagingControl.TotalCountProperty, new Binding(nameof(loader.TotalCount))
                {
                    Source = loader,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                pager.SetBinding(PagingControl.CurrentPageProperty, new Binding(nameof(loader.CurrentPage))
                {
                    Source = loader,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                pager.SetBinding(PagingControl.PageOffsetProperty, new Binding(nameof(loader.PageOffset))
                {
                    Source = loader,
                    Mode = BindingMode.OneWay,
                    Delay = 500,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                pager.SetBinding(PagingControl.PageSizeProperty, new Binding(nameof(loader.PageSize))
                {
                    Source = loader,
                    Mode = BindingMode.OneWay,
                    Delay = 500,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                pager.SetBinding(PagingControl.IsLoadingProperty, new Binding(nameof(loader.IsDataLoading))
                {
                    Source = loader,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                // This is the only binding that flows back: the pager writes its DataCount into
                // the loader.
                pager.SetBinding(PagingControl.DataCountProperty, new Binding(nameof(loader.DataCount))
                {
                    Source = loader,
                    Mode = BindingMode.OneWayToSource,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            }
        }
        return pager;
    }
    public static DataTemplate CreatePagination(IPropertyNode node)
    {
        // Only a PropertyNode can have a loader, so any other node gets the empty editor.
        if (node is PropertyNode)
        {

            return new DataTemplate(node.PropertyType)
            {
                VisualTree = CreatePaginationFactory(node)
            };
        }
        else
        {
            return EmptyEditor(node);
        }
    }
    public static DataTemplate CreateStringPagination(IPropertyNode node)
    {
        if (node.PropertyType is null)
        {
            return null;
        }
        if (node is PropertyNode pNode)
        {
            var factory = new FrameworkElementFactory(typeof(StackPanel));
            factory.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            // The text box edits the node's StringValue path, and the pager sits below it.
            factory.AppendChild(new TextBoxEditor("StringValue").ResolveEditor(node));
            factory.AppendChild(CreatePaginationFactory(pNode));
            return new DataTemplate(node.PropertyType)
            {
                VisualTree = factory
            };
        }
        return EmptyEditor(node);
    }
    public static DataTemplate CreateArrayPagination(IPropertyNode node)
    {
        if (node is PropertyNode pNode)
        {
            // Example: with PageSize 100, an array of 250 gets the pager, while an array of
            // exactly 100 does not, because the test is strict. A non-array value or a null loader
            // also falls back.
            if (pNode.Value is Array value && pNode._dataLoader != null && value.Length > pNode._dataLoader.PageSize)
            {
                return CreatePagination(node);
            }
        }
        return EmptyEditor(node);
    }
}
