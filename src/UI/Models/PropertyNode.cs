/*
 * Builds one node of a lazily paged tree that mirrors an object graph through reflection, so a UI
 * can show and edit its values. Each node reads and writes its value through the GetValue and
 * SetValue delegates its parent assigns, one per array element or member. InitializeNode registers
 * the node with the shared PropertyNodeDataProvider and recurses into its children. Only after
 * that does it create the CollectionLoader that pages children back out of the provider, so
 * descendants are registered before their parent first loads. The root supplies the text encoding
 * and keeps the expanded state, and char, char[] and byte[] values get numeric or text views for
 * editing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ElviLor.Enc.Common;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Data;

namespace ElviLor.Enc.Net.UI.Models;
public partial class PropertyNode : ObservableObject, IPropertyNode
{
    /// <summary>
    /// Assigned by the parent in LoadChildren. Both stay null on the root, which overrides Source
    /// instead, and the Value and StringValue setters return early while SetValue is null.
    /// </summary>
    internal Action<object>? SetValue = null;
    internal Func<object>? GetValue = null;

    /// <summary>
    /// Shared by the nodes of one tree: the root creates it, and each child gets it through the
    /// constructor.
    /// </summary>
    internal PropertyNodeDataProvider _dataProvider;
    /// <summary>
    /// Created only in InitializeNode for nodes with children, so it is null on leaves, on nodes
    /// whose value was null and on a node that ends a reference cycle.
    /// </summary>
    internal CollectionLoader<IPropertyNode> _dataLoader;
    const BindingFlags publicInstance = BindingFlags.Public | BindingFlags.Instance;

    IPropertyNode? _parent;
    public ICollectionView? Children => _dataLoader?.Collection;
    public IPropertyRoot Root => _dataProvider.GetRootNode();
    public IPropertyNode? Parent
    {
        get => _parent;
        internal set
        {
            SetProperty(ref _parent, value);
            // Both paths are computed from Parent, so bindings on them must be told it changed.
            OnPropertyChanged(nameof(ParentPath));
            OnPropertyChanged(nameof(PropertyPath));
        }
    }
    /// <summary>
    /// The root is 0, a top-level member 1, its members 2, and so on.
    /// </summary>
    public int Depth => Parent is not null ? Parent.Depth + 1 : 0;
    public virtual object? Source => GetValue?.Invoke();
    /// <summary>
    /// Top-level nodes get an empty ParentPath because the root's depth is 0, which keeps the
    /// root's empty name out of every path. For root → A → B, A.PropertyPath is "A" and
    /// B.PropertyPath is "A.B", and an array element of A is "A.[0]".
    /// </summary>
    public string ParentPath => Parent?.Depth > 0 ? Parent.PropertyPath : "";
    public string PropertyPath => !string.IsNullOrEmpty(ParentPath) ? $"{ParentPath}.{Name}" : $"{Name}";
    public bool HasChildren => !PropertyType!.CheckPrimitive(false);
    /// <summary>
    /// Maps an ASCII digit to its value, e.g. '7' → 7; any other char gives defaultValue.
    /// </summary>
    int ConvertChar(char c, int defaultValue = 0)
    {
        return c switch
        {
            '0' => 0,
            '1' => 1,
            '2' => 2,
            '3' => 3,
            '4' => 4,
            '5' => 5,
            '6' => 6,
            '7' => 7,
            '8' => 8,
            '9' => 9,
            _ => defaultValue
        };
    }
    /// <summary>
    /// PropertyType이 byte[], char[] 타입인 경우 StringValue로 처리한다.
    /// 카테시안 좌표 P[] 와 같은 복잡한 구조는 StringValue로 처리하지 않는다.
    /// 단 순수하게 byte[], char[] 인 경우에만 처리한다.
    /// </summary>
    public string StringValue
    {
        get
        {
            var getValue = GetValue?.Invoke();
            if (PropertyType == typeof(char[]))
            {
                if (getValue is char[] val)
                {
                    // Each char is cut to its low byte and decoded with the root's encoding;
                    // without an encoding the chars are used as they are. A fixed-size buffer
                    // ['A','B','\0','\0'] shows as "AB".
                    byte[] bytes = new byte[val.Length];
                    for(int i = 0;i < val.Length; i++)
                    {
                        bytes[i] = (byte)val[i];
                    }
                    string result = "";
                    if(Root.Encoding is not null)
                    {
                        result = Root.Encoding.GetString(bytes);
                    }
                    else
                    {
                        result = new string(val);
                    }
                    // no_null이 필요함.
                    return result.Replace("\0", string.Empty);
                }
            }
            if (PropertyType == typeof(byte[]))
            {
                if (getValue is byte[] val)
                {
                    var result =  "";
                    // A byte[] is decoded only when the root has an encoding; otherwise the result
                    // stays empty.
                    if(Root.Encoding is not null)
                    {
                        result = Root.Encoding.GetString(val);
                    }
                    return result.Replace("\0", string.Empty);
                }
            }
            return "";
        }
        set
        {
            if (SetValue == null) return;
            OnPropertyChanging(nameof(StringValue));
            OnPropertyChanging(nameof(Value));
            // The text is laid into the existing array, so its length never changes. For a 4-char
            // array, "AB" becomes ['A','B','\0','\0'] and "ABCDEF" is cut to "ABCD".
            if (PropertyType == typeof(char[]) && value is string txt)
            {
                if(Root.Encoding is not null)
                {
                    // Each encoded byte becomes one char, so a character that encodes to several
                    // bytes takes several slots.
                    var bytes = Root.Encoding.GetBytes(txt);
                    char[] target = (char[])GetValue?.Invoke()!;
                    for (int i = 0; i < target.Length; i++)
                    {
                        if (i >= bytes.Length)
                        {
                            target[i] = '\0';
                        }
                        else
                        {
                            target[i] = Convert.ToChar(bytes[i]);
                        }
                    }
                    // The same array instance is handed back so the owner's setter still runs
                    // after the in-place edit.
                    SetValue(target);
                }
                else
                {
                    var chars = txt.ToCharArray();
                    char[] target = (char[])GetValue?.Invoke()!;
                    for (int i = 0; i < target.Length; i++)
                    {
                        if(i >= chars.Length)
                        {
                            target[i] = '\0';
                        }
                        else
                        {
                            target[i] = chars[i];
                        }
                    }
                    SetValue(target);
                }
            }
            OnPropertyChanged(nameof(Value));
            // Re-raises Value and StringValue and refreshes the loaded element nodes, which read
            // the same array.
            RefreshNode();
        }
    }
    /// <summary>
    /// The toolkit's source generator turns these fields into the Name, PropertyType and IsExpanded
    /// properties with change notification.
    /// </summary>
    [ObservableProperty]
    string _name;
    [ObservableProperty]
    Type? _propertyType;
    [ObservableProperty]
    bool _isExpanded;  
    /// <summary>
    /// Generated hook that runs after IsExpanded changes. Expanding starts an unfiltered load of
    /// the children, collapsing keeps what was loaded, and both record the state in the root by
    /// path.
    /// </summary>
    partial void OnIsExpandedChanged(bool value)
    {
        if (value)
        {
            UpdateNodes();
        }
        Root.UpdateExpanded(this, value);
    }
    public object? Value
    {
        get
        {
            var val = GetValue?.Invoke();
            // A char is shown as its numeric code, so 'A' reads as 65.
            if(PropertyType == typeof(char) && val is char v)
            {
                return (short)v;
            }
            return val;
        }
        set
        {
            if (SetValue == null) return;
            OnPropertyChanging(nameof(Value));
            // Text for a char is read first as a number, so "65" gives 'A' and "7" gives the
            // control char 7, not '7'. A non-numeric string gives its last char ("xy" → 'y'), and
            // an empty one gives '\0'.
            if (PropertyType == typeof(char) && value is string str)
            {
                if(short.TryParse(str, out var shortValue))
                {
                    SetValue((char)shortValue);
                }
                else if(str.Length > 0)
                {
                    SetValue(Convert.ToChar(str[^1]));
                }
                else
                {
                    SetValue(Convert.ToChar(0));   
                }
                // An element of a char[] changes its parent's array, so the parent's StringValue
                // binding is told to re-read; the cast needs the parent to be a PropertyNode.
                if (Parent != null && Parent.PropertyType == typeof(char[]))
                {
                    var parentNode = (PropertyNode)Parent!;
                    parentNode.UpdateProperty(nameof(StringValue));
                }
            }
            else
            {
                // Any other value is passed to the setter as given, with no conversion.
                SetValue(value);
            }
            OnPropertyChanged(nameof(Value));
        }
    }
    /// <summary>
    /// One filter object per node, reused by UpdateNodes with each new criteria.
    /// </summary>
    CriteriaFilter? _criteriaFilter = new CriteriaFilter();
    /// <summary>
    /// Length of each dimension of an array value, e.g. {3, 5} for an int[3,5]. It is empty for
    /// non-arrays and for arrays of rank above 4.
    /// </summary>
    internal int[] Indices { get; private set; } = Array.Empty<int>();
    /// <summary>
    /// A parent given here is set through SetParent. The provider may be null, as for the root,
    /// which assigns its own afterwards.
    /// </summary>
    public PropertyNode(IPropertyNode? parent = null, string name = "", PropertyNodeDataProvider? provider = null)
    {
        Name = name;
        if (parent != null)
        {
            SetParent(parent);
        }
        _dataProvider = provider;
    }

    /// <summary>
    /// Registers this node, then recurses into every child before paging starts, so the whole
    /// object graph, up to any reference back to an ancestor, is indexed up front.
    /// </summary>
    public async void InitializeNode()
    {
        // A null value is left unregistered, with no type and no children, so it never appears in
        // its parent's pages.
        if(Source is null)
        {
            return;
        }
        // The runtime type, not the declared one, decides how children are built.
        PropertyType = Source.GetType();
        if(Source is Array array)                                
        {
            int[] lengths;
            switch (array.Rank)
            {
                case 1:
                    lengths = new int[1] { array.GetLength(0) };
                    break;
                case 2:
                    lengths = new int[2] { array.GetLength(0), array.GetLength(1) };
                    break;
                case 3:
                    lengths = new int[3] { array.GetLength(0), array.GetLength(1), array.GetLength(2) };
                    break;
                case 4:
                    lengths = new int[4] { array.GetLength(0), array.GetLength(1), array.GetLength(2), array.GetLength(3) };
                    break;
                default:
                    lengths = Array.Empty<int>();
                    break;
            }
            Indices = lengths;
        }
        // Registered before the cycle check, so a node that ends a cycle is still listed under its
        // parent.
        _dataProvider.AddNode(this);
        // A value that an ancestor already holds is not walked again, so a reference cycle ends
        // at this node, which then gets no children.
        for (var ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
        {
            // Boxed values are new objects on each read, so only reference-type values can end the
            // walk here.
            if (ReferenceEquals(ancestor.Source, Source)) return;
        }
        // Children are initialized depth-first before this node's loader exists, so its first
        // query finds them in the provider.
        foreach(var node in LoadChildren())
        {
            node.InitializeNode();
        }
        if (HasChildren)
        {
            AsyncObservableCollection<IPropertyNode> childCollection = new AsyncObservableCollection<IPropertyNode>();
            _dataLoader = new(this, childCollection,_dataProvider);
            OnPropertyChanged(nameof(Children));
            // Starts the first unfiltered load of this node's children.
            UpdateNodes();
        }
    }
    IEnumerable<IPropertyNode> LoadChildren()
    {
        // Null until InitializeNode sets it, so there is nothing to walk.
        if (PropertyType is null)
        {
            yield break;
        }
        if (Source is Array array)
        {
            // One node per element, named by its index tuple, e.g. "[2,3]" for a 2-D cell.
            foreach(var index in array.Indices())
            {
                string newProp = $"[{string.Join(',', index)}]";
                var node = new PropertyNode(this,newProp,_dataProvider);
                // The closures re-read this node's Source on every call, so they follow a replaced
                // array instead of holding the one seen now.
                node.GetValue = () => ((Array)Source).GetValue(index);
                node.SetValue = (value) => { ((Array)Source).SetValue(value, index); };
                yield return node;
            }
        }
        else
        {
            // Each member of the runtime type becomes a child that reads and writes that member on
            // this node's current Source.
            foreach (var prop in PropertyType!.GetPropertyMembers(publicInstance,true))
            {
                var node = new PropertyNode(this, prop.Name, _dataProvider);
                node.GetValue = () => prop.GetValue(Source);
                node.SetValue = (value) => { prop.SetValue(Source, value); };
                yield return node;
            }
        }
    }
    public void SetParent(IPropertyNode node)
    {
        Parent = node;     
    }
    string previousCriteria = "";
    CancellationTokenSource cts;
    public async void UpdateNodes(string criteria="")
    {
        // _dataLoader exists only for nodes with children, so a leaf or null-valued node has
        // nothing to load.
        if (_dataLoader is null || criteria == previousCriteria && _dataLoader.IsDataLoading)
        {
            return;
        }
        // A new load cancels and disposes the previous token source, so the earlier load's token
        // is cancelled.
        if(cts is not null)
        {
            cts.Cancel();
            cts.Dispose();
        }
        cts = new CancellationTokenSource();
        previousCriteria = criteria;
        if (string.IsNullOrEmpty(criteria))
        {
            await _dataLoader.Load(cts.Token).ConfigureAwait(false);
        }
        else
        {
            // The shared filter gets the criteria before the filtered load; the provider splits it
            // on '.' to choose depth and parent path.
            _criteriaFilter!.Criteria = criteria;
            await _dataLoader.Load(_criteriaFilter, cts.Token).ConfigureAwait(false);
        }
    }
    /// <summary>
    /// Lets a child raise a change notification on its parent, as the char Value setter does for a
    /// char[] parent.
    /// </summary>
    internal void UpdateProperty(string propertyName)
    {
        OnPropertyChanged(propertyName);
    }
    /// <summary>
    /// Only children already in the loaded view are refreshed, recursively; nodes loaded later read
    /// their values fresh through GetValue.
    /// </summary>
    public void RefreshNode()
    {
        OnPropertyChanged(nameof(Value));
        if (PropertyType == typeof(char[]) || PropertyType == typeof(char) || PropertyType == typeof(byte[]))
        {
            OnPropertyChanged(nameof(StringValue));
        }
        if (HasChildren)
        {
            if (Children is null) return;
            foreach (var child in Children)
            {
                if(child is IPropertyNode node)
                {
                    node.RefreshNode();
                }
            }
        }
    }
    bool disposedValue;
    protected virtual void Dispose(bool disposing)
    {
        // The guard makes repeated Dispose calls do nothing.
        if (!disposedValue)
        {
            // Managed cleanup runs only when called from Dispose(); detaching the view stops it
            // listening to the child collection.
            if (disposing)
            {
                (Children as ListCollectionView)?.DetachFromSourceCollection();
            }
            disposedValue = true;
        }
    }
    public void Dispose()
    {
        // 이 코드를 변경하지 마세요. 'Dispose(bool disposing)' 메서드에 원본 코드입니다.
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    public override string ToString()
    {
        // e.g. "A.B Depth : 2".
        return $"{PropertyPath} Depth : {Depth}";
    }
}
