/*
 * Routed event data for a page-size change; the constructor takes the offset before the size.
 */
using System.Windows;

namespace ElviLor.Enc.Net.UI
{
    public class PageSizeChangedEventArgs : RoutedEventArgs
    {
        public int PageSize { get; set; }
        public int PageOffset { get; set; }

        public PageSizeChangedEventArgs(int pageOffset, int pageSize)
        {
            PageOffset = pageOffset;
            PageSize = pageSize;
        }
    }
}
