/*
 * Composite filter contract: an IDataFilter over class items that also accepts filters to add or
 * remove.
 */
namespace ElviLor.Enc.Net.UI.Models
{
    public interface IDataFilterCollection<TItem> : IDataFilter<TItem>
        where TItem : class
    {
        void AddFilter(IDataFilter<TItem> filter);
        void RemoveFilter(IDataFilter<TItem> filter);
    }
}
