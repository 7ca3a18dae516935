/*
 * Entry point that wraps a sample object in a new property tree.
 */
namespace ElviLor.Enc.Net.UI.Models;
public static class PropertyNodeBuilder
{
    public static IPropertyTree CreateNode(object sample)
    {
        return new PropertyTree(sample);
    }
}
