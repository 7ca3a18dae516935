/*
 * Contract for a paged data source: item counts, page position and size, a loading flag, and an
 * ICollectionView over the data.
 */
using System.ComponentModel;

namespace ElviLor.Enc.Net.UI;

// Interfaces -----------------------------------------------------------------

public interface IPaginationSource
{
    bool IsDataLoading { get; }
    int DataCount { get; }
    int MaxPageNumber { get; }
    int TotalCount { get; set; }
    int CurrentPage { get; set; }
    int PageCount { get; set; }
    int PageOffset { get; set; }
    int PageSize { get; set; }
    ICollectionView Collection { get; }

}
