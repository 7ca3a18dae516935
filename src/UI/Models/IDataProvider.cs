namespace ElviLor.Enc.Net.UI.Models;

/// <summary>
/// Counts and pages the children of a request's parent.
/// </summary>
public interface IDataProvider<TItem> : IDisposable
    where TItem : class
{
    int Count(PageRequest<TItem> request);
    Task<Page<TItem>> Query(PageRequest<TItem> request, CancellationToken token = default);
}

/// <summary>
/// True for an item that passes the filter.
/// </summary>
public interface IDataFilter<TItem>
    where TItem : class
{
    bool this[TItem item] { get; }
}

/// <summary>
/// Asks for Length children of Parent starting at Start, that is page Page of that size moved on
/// by Offset, through Filter when one is given.
/// </summary>
public record PageRequest<TItem>(int Page, int Offset, int Length, TItem Parent, bool IsFiltered, IDataFilter<TItem>? Filter)
    where TItem : class
{
    public int Start => Page * Length + Offset;

    public PageRequest<TItem> UpdateFilter(IDataFilter<TItem>? filter) => this with { Filter = filter, IsFiltered = filter != null };

    public PageRequest<TItem> UpdateOffset(int offset) => this with { Offset = offset };

    public PageRequest<TItem> UpdateLength(int length) => this with { Length = length };

    public PageRequest<TItem> UpdatePage(int page) => this with { Page = page };
}

/// <summary>
/// The items of one page, with Total the number of items it holds.
/// </summary>
public record Page<TItem>(IReadOnlyList<TItem> Data, int Total, int PageIndex);
