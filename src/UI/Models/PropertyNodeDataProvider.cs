/*
 * Indexes every initialized node of one tree by depth, parent path and name, and answers the
 * paging requests each node's CollectionLoader sends through Count and Query. Nodes enter through
 * AddNode during InitializeNode, so a node's children can be queried only after they are
 * initialized. A request without a filter returns the parent's own children. A criteria filter
 * instead picks depth and parent path from the dotted criteria text and can match nodes under any
 * parent at that depth. FindNode serves the root's path indexer with case-insensitive substring
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElviLor.Enc.Net.UI.Models;
public class PropertyNodeDataProvider : IDataProvider<IPropertyNode>
{
    private IPropertyRoot rootNode;
    /// <summary>
    /// The index runs depth → parent path → name → node: top-level "A" is under [1][""]["A"], "A.B"
    /// under [2]["A"]["B"], and the root under [0][""][""].
    /// </summary>
    Dictionary<int,Dictionary<string, Dictionary<string,IPropertyNode>>> _nodeDict;
    public PropertyNodeDataProvider(IPropertyRoot root)
    {
        _nodeDict = new Dictionary<int, Dictionary<string, Dictionary<string,IPropertyNode> >>();
        rootNode = root;
    }

    public void Dispose()
    {
        _nodeDict.Clear();
    }
    public IPropertyRoot GetRootNode()
    {
        return rootNode;   
    }
    public void AddNode(IPropertyNode node)
    {
        string path;
        // The root has no parent, so it is keyed by its own path; every other node is keyed by its
        // parent's path.
        if(node.Parent is null)
        {
            path = node.PropertyPath;
        }
        else
        {
            path = node.ParentPath;
        }
        if(_nodeDict.TryGetValue(node.Depth, out var parents) == false)
        {
            parents = new Dictionary<string,Dictionary<string, IPropertyNode>>();
            _nodeDict[node.Depth] = parents;
        }
        if(parents.TryGetValue(path, out var siblings) == false)
        {
            siblings = new Dictionary<string, IPropertyNode>();
            parents[path] = siblings;
        }
        // TryAdd keeps the first node registered under a name; a later one with the same name and
        // parent path is not stored.
        siblings.TryAdd(node.Name, node);
    }
    static bool IsFoundProperty(IPropertyNode node, string propertyPath)
    {
        // Case-insensitive substring test on the name or the full path, so "b" matches both "A.B"
        // and "Bar".
        return node.Name.IndexOf(propertyPath, StringComparison.CurrentCultureIgnoreCase) >= 0
            || node.PropertyPath.IndexOf(propertyPath, StringComparison.CurrentCultureIgnoreCase) >= 0;
    }
    public IPropertyNode? FindNode(string propertyPath)
    {
        int depth = 0;
        // For "A.B", two segments give depth 2 and parent path "A"; a single segment gives depth 1
        // and the root's "" key.
        var splitted = propertyPath.Split('.');
        var path = "";
        if(splitted.Length == 1)
        {
            path = "";
        }
        else
        {
            path = string.Join('.',splitted[0..(splitted.Length - 1)]);
        }
        depth = splitted.Length;
        if (_nodeDict.ContainsKey(depth) == false)
        {
            depth = splitted.Length;
        }
        if(_nodeDict.TryGetValue(depth, out var children))
        {
            // The first match within that parent wins. If there is no such parent, every node at
            // that depth is searched, and an empty depth gives null.
            if(children.TryGetValue(path, out var siblings))
            {
                return siblings.Values.FirstOrDefault(v=>IsFoundProperty(v,propertyPath));
            }
            return children.Values.SelectMany(v => v.Values.Where(p=>IsFoundProperty(p,propertyPath))).FirstOrDefault();
        }
        return null;
    }
    public int Count(PageRequest<IPropertyNode> request)
    {
        // The root's children are keyed under "" and sit one depth below their parent.
        string parent = (request.Parent is IPropertyRoot) ? "" : request.Parent.PropertyPath;
        if(request.Filter == null)
        {
            // An unknown depth or parent path falls through to 0.
            if(_nodeDict.TryGetValue(request.Parent.Depth + 1, out var dict) && dict.TryGetValue(parent,out var ownCollection))
            {
                return ownCollection.Values.Count;
            }
        }
        else
        {
            int depth = 0;
            // Only a criteria filter is counted, and it counts matches at the criteria's depth
            // anywhere in the index, not only under request.Parent.
            if(request.Filter is ICriteriaFilter criteria)
            {
                var splitted = criteria.Criteria.Split('.');
                var path = "";
                if(splitted.Length == 1)
                {
                    path = "";
                }
                else
                {
                    path = string.Join('.',splitted[0..(splitted.Length - 1)]);
                }
                depth = splitted.Length;
                if (_nodeDict.ContainsKey(depth) == false)
                {
                    depth = splitted.Length;
                }
                if(_nodeDict.TryGetValue(depth, out var dictionary))
                {
                    if(dictionary.TryGetValue(path,out var children))
                    {
                        return children.Values.Where(v=>request.Filter[v]).Count();
                    }
                    return dictionary.Values.SelectMany(v=>v.Values.Where(p=>request.Filter[p])).Count();
                }
            }
        }
        return 0;
    }
    public Task<Page<IPropertyNode>> Query(PageRequest<IPropertyNode> request, CancellationToken token = default)
        => Task.Run(() =>
        {
            var nodes = new List<IPropertyNode>();
            string parent = (request.Parent is IPropertyRoot) ? "" : request.Parent.PropertyPath;
            // A collapsed node below depth 1 gets an empty page, while the root and top-level
            // nodes always serve their children.
            if (!request.Parent.IsExpanded && request.Parent.Depth > 1)
            {
                return new Page<IPropertyNode>(nodes, request.Length, request.Page);
            }
            if(request.Filter is null)
            {
                if (_nodeDict.TryGetValue(request.Parent.Depth + 1, out var dict) && dict.TryGetValue(parent, out var ownCollection))
                {
                    // Paging is Skip/Take over dictionary order: Start 20 and Length 10 yield the
                    // 21st to 30th children.
                    nodes.AddRange(ownCollection.Values.Skip(request.Start).Take(request.Length));
                }
            }
            else
            {
                int depth = 0;
                if (request.Filter is ICriteriaFilter criteria)
                {
                    var splitted = criteria.Criteria.Split('.');
                    var path = "";
                    if (splitted.Length == 1)
                    {
                        path = "";
                    }
                    else
                    {
                        path = string.Join('.', splitted[0..(splitted.Length - 1)]);
                    }
                    depth = splitted.Length;
                    if (_nodeDict.ContainsKey(depth) == false)
                    {
                        depth = splitted.Length;
                    }
                    if (_nodeDict.TryGetValue(depth, out var dictionary))
                    {
                        if (dictionary.TryGetValue(path, out var children))
                        {
                            // Filtered pages use the same depth and path choice as Count, so both
                            // work on the same set of nodes.
                            nodes.AddRange(children.Values.Where(v => request.Filter[v]).Skip(request.Start).Take(request.Length));
                        }
                        else
                        {
                            nodes.AddRange(dictionary.Values.SelectMany(v => v.Values.Where(p => request.Filter[p])).Skip(request.Start).Take(request.Length));
                        }
                    }
                }
            }
            return new Page<IPropertyNode>(nodes, nodes.Count, request.Page);
        }
        );
}
