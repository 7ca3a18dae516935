/*
 * Chooses a DataTemplate for each PropertyNode from a table of template factories keyed by
 * property type, and caches the result per node. Lookup tries the exact type first, then folds
 * other arrays into the Array entry and other enums into the Enum entry, and falls back to the
 * empty editor when nothing matches. UpdateFactory swaps a factory and evicts matching cached
 * templates, so those nodes are rebuilt on their next selection.
 */
using ElviLor.Enc.Common;
using ElviLor.Enc.Net.UI.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElviLor.Enc.Net.UI.Controls;

public class PropertyNodeSelector : DataTemplateSelector
{
    /// <summary>
    /// Maps each type to its factory. Dictionary.Add in the constructor throws if a type is
    /// registered twice, for example if NumericTypes returns a type already added above.
    /// </summary>
    private Dictionary<Type, Func<IPropertyNode, DataTemplate>> dataTemplateFactories = new Dictionary<Type, Func<IPropertyNode, DataTemplate>>();
    /// <summary>
    /// Per-node cache; an entry is added on a node's first selection and removed only by
    /// UpdateFactory.
    /// </summary>
    private Dictionary<IPropertyNode, DataTemplate> dataTemplates = new Dictionary<IPropertyNode, DataTemplate>();
    /// <summary>
    /// Guards both dictionaries in UpdateFactory and SelectTemplate.
    /// </summary>
    private readonly object SyncRoot = new object();

    public PropertyNodeSelector()
    {
        // array

        dataTemplateFactories.Add(typeof(char[]), PropertyNodeTemplateFactory.CreateStringPagination);
        dataTemplateFactories.Add(typeof(char), PropertyNodeTemplateFactory.CreateDataTemplate(new TextBoxEditor("Value")));
        dataTemplateFactories.Add(typeof(string), PropertyNodeTemplateFactory.CreateDataTemplate(new TextBoxEditor("Value")));
        dataTemplateFactories.Add(typeof(Enum), PropertyNodeTemplateFactory.CreateDataTemplate(new EnumEditor("Value")));
        dataTemplateFactories.Add(typeof(Array), PropertyNodeTemplateFactory.CreateArrayPagination);

        // numeric
        foreach (var key in TypeExtensions.NumericTypes())
            dataTemplateFactories.Add(key, PropertyNodeTemplateFactory.CreateDataTemplate(new NumberBoxEditor("Value")));
    }

    public void UpdateFactory(Type type, Func<IPropertyNode, DataTemplate> factory)
    {
        lock (SyncRoot)
        {
            if (dataTemplateFactories.ContainsKey(type))
            {
                dataTemplateFactories.Remove(type);
            }

            dataTemplateFactories.Add(type, factory);

            // Evicts only nodes whose PropertyType equals type itself. Nodes that reached a
            // factory through the Array or Enum fallback stay cached.
            foreach (var key in dataTemplates.Where(v => v.Key.PropertyType == type).Select(v => v.Key).ToArray())
            {
                dataTemplates.Remove(key);
            }
        }
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is PropertyNode prop)
        {
            lock (SyncRoot)
            {
                // A node that was already resolved keeps its template, even if a matching factory
                // is added later for another type.
                if (dataTemplates.TryGetValue(prop, out var template))
                    return template;

                var type = prop.PropertyType;

                // Example: int[] with no entry of its own resolves to typeof(Array) and gets
                // pagination. char[] keeps its own string pagination entry.
                if (type.IsArray && !dataTemplateFactories.ContainsKey(type) && type != typeof(char[]))
                    type = typeof(Array);

                if (type.IsEnum && !dataTemplateFactories.ContainsKey(type))
                {
                    type = typeof(Enum);
                }

                if (dataTemplateFactories.TryGetValue(type, out var factory))
                {
                    var funcTemplate = factory.Invoke(prop);
                    dataTemplates.Add(prop, funcTemplate);
                    return funcTemplate;
                }

                var defaultTemplate = PropertyNodeTemplateFactory.EmptyEditor.Invoke(prop);
                dataTemplates.Add(prop, defaultTemplate);
                return defaultTemplate;
            }
        }

        // Items that are not PropertyNode get the base selector's result.
        return base.SelectTemplate(item, container);
    }
}
