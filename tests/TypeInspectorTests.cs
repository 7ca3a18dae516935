/*
 * Checks the node map that TypeInspector.GetTypePath builds from an object. The map has one entry
 * per public property in declaration order, with nested members and array elements as children
 * under dotted paths. Primitive arrays stay single leaves, and a reference back to an ancestor is
 * cut off.
 */
namespace ElviLor.Enc.Net.Tests;

public class TypeInspectorTests
{
    [Fact]
    public void MembersAndElementsGoUnderTheirParentsWithValues()
    {
        var sample = new Sample
        {
            Id = 7,
            Values = [4, 5],
            Inner = new Inner { Speed = 2.5 },
            Items = [new Inner { Name = "a" }, new Inner { Name = "b" }],
        };

        var path = TypeInspector.GetTypePath(sample);

        Assert.Equal(["Id", "Mode", "Heading", "Values", "Grid", "Inner", "Items"], path.Keys);
        Assert.Equal(7, path["Id"].Value);

        var speed = path["Inner"].Childrens["Speed"];
        Assert.Equal("Inner.Speed", speed.PropertyPath);
        Assert.Equal(2.5, speed.Value);
        Assert.Same(path["Inner"], speed.Parent);

        // Array elements are keyed by their bracketed index, which serves as both the display name
        // and the path segment.
        var second = path["Items"].Childrens["[1]"];
        Assert.Equal("Items.[1]", second.PropertyPath);
        Assert.Equal("[1]", second.DisplayName);
        Assert.Equal("b", second.Childrens["Name"].Value);
        Assert.Equal("Items.[1].Name", second.Childrens["Name"].PropertyPath);

        // An int array counts as primitive, so it keeps the array itself as its value, gets no
        // element children and carries a converter instead.
        var values = path["Values"];
        Assert.True(values.IsPrimitive);
        Assert.Empty(values.Childrens);
        Assert.Same(sample.Values, values.Value);
        Assert.Equal(["IntArrayConverter"], values.Converters);
        Assert.Empty(path["Id"].Converters);
    }

    public class Link
    {
        public Link? Next { get; set; }
    }

    [Fact]
    public async Task AReferenceBackToAnAncestorIsNotWalkedAgain()
    {
        var first = new Link();
        // The second link points back to the first, which forms a cycle.
        first.Next = new Link { Next = first };

        // The timeout makes an endless walk fail the test instead of hanging it.
        var path = await Task.Run(() => TypeInspector.GetTypePath(first)).WaitAsync(TimeSpan.FromSeconds(10));

        var back = path["Next"].Childrens["Next"];
        // The repeated node still shows its value but gets no children.
        Assert.Same(first, back.Value);
        Assert.Empty(back.Childrens);
    }

    [Fact]
    public void NullSampleGivesNoNodes()
    {
        Assert.Empty(TypeInspector.GetTypePath(null!));
    }
}
