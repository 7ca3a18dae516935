/*
 * Contract for getting a total item count and a range of items by start index and count.
 */
using System.Collections.Generic;

namespace ElviLor.Enc.Net.UI.Controls;

public interface IItemProvider<T>
{
    int FetchCount();
    IList<T> FetchRange(int startIndex, int count);
}
