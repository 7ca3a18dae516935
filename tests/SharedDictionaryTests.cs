/*
 * Checks that SharedDictionary keeps insertion order for slicing alongside key lookup, and that
 * indexer writes and removals keep the two in step.
 */
using ElviLor.Enc.Net.UI;

namespace ElviLor.Enc.Net.Tests;

public class SharedDictionaryTests
{
    static SharedDictionary<string, int> Filled()
    {
        var dictionary = new SharedDictionary<string, int>();
        // The keys go in out of alphabetical order, so a slice that followed key order would give
        // different values.
        foreach (var (key, value) in new[] { ("c", 3), ("a", 1), ("d", 4), ("b", 2) }) dictionary.Add(key, value);
        return dictionary;
    }

    [Fact]
    public void SliceGivesCountValuesFromStartInInsertionOrder()
    {
        var dictionary = Filled();
        Assert.Equal([1, 4], dictionary.Slice(1, 2));
        // A count that reaches past the end gives only the values that exist, here the fourth; a
        // start beyond the count gives an empty result.
        Assert.Equal([2], dictionary.Slice(3, 5));
        Assert.Empty(dictionary.Slice(9, 2));
    }

    [Fact]
    public void IndexerSetAndRemoveChangeBothStores()
    {
        var dictionary = Filled();
        dictionary["e"] = 5;
        // Setting an existing key replaces its value in place rather than moving it to the end.
        dictionary["d"] = 40;
        Assert.Equal(5, dictionary["e"]);
        Assert.Equal([3, 1, 40, 2, 5], dictionary.Slice(0, 10));

        Assert.True(dictionary.Remove("a"));
        Assert.False(dictionary.ContainsKey("a"));
        Assert.Equal([3, 40, 2, 5], dictionary.Slice(0, 10));
    }
}
