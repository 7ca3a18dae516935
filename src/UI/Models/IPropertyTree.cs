using System.ComponentModel;
using System.Text;
using System.Text.Json;

namespace ElviLor.Enc.Net.UI.Models;

/// <summary>
/// A sample shown as a tree of property nodes; raises Source when the sample is replaced.
/// </summary>
public interface IPropertyTree : INotifyPropertyChanged, IDisposable
{
    object? Source { get; }
    Type? Type { get; }
    bool IsReadOnly { get; }
    Encoding Encoding { get; }
    Task<string> Save(JsonSerializerOptions? options = default);
    void Load(string value, JsonSerializerOptions? options = default);
    void Update(object source);
}

/// <summary>
/// A member or array element of the sample, or the sample itself at the root.
/// </summary>
public interface IPropertyNode : IDisposable
{
    string Name { get; }
    Type? PropertyType { get; }
    object? Source { get; }
    IPropertyNode? Parent { get; }
    IPropertyRoot Root { get; }
    int Depth { get; }
    string ParentPath { get; }
    string PropertyPath { get; }
    bool IsExpanded { get; }
    void InitializeNode();
    void UpdateNodes(string criteria = "");
    void RefreshNode();
}

public interface IPropertyRoot : IPropertyNode
{
    IPropertyTree? Tree { get; }
    Encoding Encoding { get; }
    IPropertyNode? this[string propertyPath] { get; }
    void UpdateExpanded(IPropertyNode node, bool expanded);
}
