/*
 * Routed event data for a page change, carrying the page index, offset and size exactly as passed
 * to the constructor.
 */
using System.Windows;

namespace ElviLor.Enc.Net.UI
{
    public class PageChangedEventArgs : RoutedEventArgs
    {
        public int PageIndex { get; set; }
        public int PageOffset { get; set; }
        public int PageSize { get; set; }

        public PageChangedEventArgs(int pageIndex, int pageOffset, int pageSize)
        {
            PageIndex = pageIndex;
            PageOffset = pageOffset;
            PageSize = pageSize;
        }
    }
}
