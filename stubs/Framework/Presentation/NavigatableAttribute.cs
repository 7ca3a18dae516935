// Stand-in for the maker's presentation host framework: names the view that shows a view model.
namespace ElviLor.Enc.Presentation;

public enum ViewCacheMode
{
    None,
    Required,
}

[AttributeUsage(AttributeTargets.Class)]
public class NavigatableAttribute(string viewName) : Attribute
{
    /// <summary>
    /// The class name of the view, looked up in the view model's assembly.
    /// </summary>
    public string ViewName { get; } = viewName;

    public ViewCacheMode CacheMode { get; set; }
}
