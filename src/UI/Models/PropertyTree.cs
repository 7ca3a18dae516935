/*
 * Holds one source object, a tree of nodes for its properties, and a binary-encoded copy of the
 * object. Update replaces the source, raises the change, queues the object for encoding, builds
 * the root node on first use, and refreshes the tree through the dispatcher service. The JSON load
 * methods read values as the current source's type and pass them to Update. Changing Criteria
 * refilters the nodes, and Dispose releases the queue and then the root.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ElviLor.Enc.Net.Core;
using ElviLor.Enc.Net.Utilities.Queue;
using ElviLor.Enc.Presentation;
using ElviLor.Enc.Presentation.Utilities;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
namespace ElviLor.Enc.Net.UI.Models;

public partial class PropertyTree : ObservableObject, IPropertyTree, IDisposable
{
    [ObservableProperty()]
    private bool _isReadOnly;
    public object? Source { get; private set; }
    [ObservableProperty()]
    private string? _criteria;
    [ObservableProperty()]
    private IPropertyNode _root;
    public Type? Type => Source?.GetType();
    public Encoding Encoding { get; set; } = Encoding.UTF8;
    [ObservableProperty()]
    private ISerializer? _serializer;
    /// <summary>
    /// Stays UnPooled.Empty until a binary serializer has encoded a sample.
    /// </summary>
    public IByteBuffer SerializedObject => serializedObject;
    private IByteBuffer serializedObject;
    private IAsyncBufferedQueue<object> sampleQueue = new AsyncBufferedQueue<object>();
    public PropertyTree(object source)
    {
        serializedObject = UnPooled.Empty;
        // Only an IBinarySerializer fills the buffer; any other serializer, or none at all, leaves
        // it untouched.
        sampleQueue.AddHandler(new ActionHandler<object>("Serializer Handler", (sample) =>
        {
            if (Serializer != null)
            {
                if (Serializer is IBinarySerializer binarySerializer)
                {
                    if (serializedObject == UnPooled.Empty)
                    {
                        // The buffer is sized for the first sample's type and reused for later
                        // samples.
                        serializedObject = UnPooled.Buffer(binarySerializer.Size(sample.GetType()));
                    }
                    // The buffer is rewound before each encode, so the new sample overwrites the
                    // last one instead of being appended.
                    serializedObject.SetIndex(0, 0);
                    Serializer?.EncodeDirect(sample, serializedObject);
                }
            }
            return Task.CompletedTask;
        }));
        // The handler is registered before this first Update, so the initial source is queued to
        // it.
        Update(source);
    }
    public async Task<string> Save(JsonSerializerOptions? options = default)
    {
        return await Json.SerializeObjectAsync(Source, options);
    }
    /// <summary>
    /// Type comes from the current Source, so the JSON is read as the type of the object held now.
    /// Because the method is async void, callers cannot await it.
    /// </summary>
    public async void Load(string value, JsonSerializerOptions? options = default)
    {

        var newValue = await Json.DeserializeObjectAsync(value, Type, options);
        Update(newValue);

    }
    public async void LoadJsonFromFile(string path, JsonSerializerOptions? options = default)
    {
        var newValue = await Json.LoadObjectAsync(path, Type, options);
        Update(newValue);
    }
    public void Update(object source)
    {
        Source = source;
        OnPropertyChanged(nameof(Source));
        sampleQueue.Enqueue(source);
        if (_root == null)
        {
            // Assigning the backing field skips the generated Root property, so no Root change
            // notification is raised. Later updates reuse this root and only refresh it.
            _root = new PropertyRoot(this) { Name = Type.Name };
            _root.InitializeNode();
        }
        // The refresh goes through the dispatcher service resolved from the container, not through
        // the calling thread.
        var invoker = ContainerProvider.Resolve<IDispatcherService>();
        invoker.Invoke(_root.RefreshNode);
    }
    [return: MaybeNull]
    public IPropertyNode this[string propertyPath] => (_root as IPropertyRoot)?[propertyPath];
    #region Dispose
    private bool disposedValue;
    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeat calls do nothing; the queue is disposed before the root.
        if (!disposedValue)
        {
            if (disposing)
            {
                sampleQueue.Dispose();
                // 释放托管状态(托管对象)
                _root.Dispose();
            }

            disposedValue = true;
        }
    }
    public void Dispose()
    {
        // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Generated hook for the Criteria property: each change passes the new text to the root's
    /// UpdateNodes.
    /// </summary>
    partial void OnCriteriaChanged(string? value)
    {
        _root.UpdateNodes(value);
    }
    #endregion
}
