/*
 * Builds a small property tree by hand and checks how PropertyNodeDataProvider pages the children
 * of a given parent and counts them. It also checks that filtering by property path gives a count
 * that agrees with the query, and that a node is found by its full dotted path.
 */
using ElviLor.Enc.Net.UI.Models;

namespace ElviLor.Enc.Net.Tests;

public class PropertyNodeDataProviderTests
{
    readonly PropertyRoot root = new(null!) { Name = "Sample" };
    readonly PropertyNodeDataProvider provider;
    readonly PropertyNode items;

    /// <summary>
    /// Sample { Id, Items [0..2] { Name } }, registered as the tree registers its nodes.
    /// </summary>
    public PropertyNodeDataProviderTests()
    {
        provider = new PropertyNodeDataProvider(root);
        provider.AddNode(root);
        provider.AddNode(new PropertyNode(root, "Id", provider));
        items = new PropertyNode(root, "Items", provider);
        provider.AddNode(items);
        for (var i = 0; i < 3; i++)
        {
            var element = new PropertyNode(items, $"[{i}]", provider);
            provider.AddNode(element);
            provider.AddNode(new PropertyNode(element, "Name", provider));
        }
    }

    [Fact]
    public async Task CountsAndPagesTheChildrenOfAParent()
    {
        // Page and offset start at zero, a page holds two nodes, and Items is the parent.
        var request = new PageRequest<IPropertyNode>(0, 0, 2, items, false, null);

        // Only direct children are counted: the three elements under Items, and Id and Items under
        // the root, not the Name nodes further down.
        Assert.Equal(3, provider.Count(request));
        Assert.Equal(2, provider.Count(request with { Parent = root }));
        Assert.Equal(["[0]", "[1]"], (await provider.Query(request)).Data.Select(n => n.Name));
        // With a page length of 2, page 1 starts at the third child, which leaves only [2].
        Assert.Equal(["[2]"], (await provider.Query(request.UpdatePage(1))).Data.Select(n => n.Name));
        // An offset of 1 skips the first child, so the first page gives [1] and [2].
        Assert.Equal(["[1]", "[2]"], (await provider.Query(request.UpdateOffset(1))).Data.Select(n => n.Name));
    }

    [Fact]
    public async Task FilteredCountMatchesFilteredQuery()
    {
        var filter = new CriteriaFilter { Criteria = "Items.[1]" };
        var request = new PageRequest<IPropertyNode>(0, 0, 10, items, false, null).UpdateFilter(filter);

        var page = await provider.Query(request);

        // The Name node below [1] is not returned even though its path also starts with the
        // criteria, since it is not a direct child of Items.
        Assert.Equal(["Items.[1]"], page.Data.Select(n => n.PropertyPath));
        Assert.Equal(page.Data.Count, provider.Count(request));

        // All three elements match "Items.[", so page 1 with length 2 holds only the third.
        var elements = request.UpdatePage(1).UpdateLength(2).UpdateFilter(new CriteriaFilter { Criteria = "Items.[" });
        Assert.Equal(["Items.[2]"], (await provider.Query(elements)).Data.Select(n => n.PropertyPath));
    }

    [Fact]
    public void FindsANodeByItsPath()
    {
        Assert.Equal("Items.[2].Name", provider.FindNode("Items.[2].Name")?.PropertyPath);
        Assert.Same(items, provider.FindNode("Items"));
        Assert.Null(provider.FindNode("Items.[2].Speed"));
    }
}
