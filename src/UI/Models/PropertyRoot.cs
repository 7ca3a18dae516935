/*
 * Root node of a property tree that takes its value and text encoding from the owning tree and
 * owns the tree's single data provider. It also records each node's expanded state by property
 * path.
 */
using System.Collections.Generic;
using System.Text;

namespace ElviLor.Enc.Net.UI.Models;
public class PropertyRoot : PropertyNode, IPropertyRoot
{
    Dictionary<string,bool> _expandedTable;
    public IPropertyTree? Tree { get; internal set; }
    public Encoding Encoding => Tree.Encoding;
    /// <summary>
    /// Overridden so the root reads the tree's object directly, since no parent assigns it a
    /// GetValue.
    /// </summary>
    public override object Source => Tree.Source;

    /// <summary>
    /// Substring lookup through FindNode.
    /// </summary>
    public IPropertyNode this[string propertyPath] => _dataProvider?.FindNode(propertyPath);

    public PropertyRoot(IPropertyTree tree):base(null,"",null) 
    {
        _expandedTable = new Dictionary<string, bool>();    
        Tree = tree;
        // Created with this root after base construction, so children built later from the root
        // share it.
        _dataProvider = new PropertyNodeDataProvider(this);
    }
    public void UpdateExpanded(IPropertyNode node, bool expanded)
    {
        _expandedTable[node.PropertyPath] = expanded;
    }
    public bool GetExpandedState(IPropertyNode node)
    {
        // Keyed by path, so nodes with the same path share one entry; unknown paths read as false.
        if(_expandedTable.TryGetValue(node.PropertyPath, out var value) == false)
        {
            return false;
        }
        return value;
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Also clears the provider's node index.
        _dataProvider.Dispose();
    }
}
