/*
 * Loads one page of items at a time from a data provider into a shared AsyncObservableCollection
 * shown through a ListCollectionView, and exposes the counts and paging settings as bindable
 * properties. Load and the change handlers for PageOffset, PageSize and CurrentPage each derive a
 * new PageRequest from the last completed one, cancel the previous token source and start
 * LoadPages. LoadPages counts and queries, then refills the list under its lock on a worker
 * thread; only an uncancelled finish becomes the new baseline.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

using CommunityToolkit.Mvvm.ComponentModel;

namespace ElviLor.Enc.Net.UI.Models
{
    public partial class CollectionLoader<TItem> : ObservableObject, IPaginationSource
        where TItem : class
    {
        private TItem Source { get; }
        private AsyncObservableCollection<TItem> Items { get; set; }
        private IDataProvider<TItem> DataProvider { get; }

        private const int defaultPageSize = 100;

        /// <summary>
        /// LoadPages always invokes it with false on exit, including on the duplicate-criteria
        /// return, which never sent true.
        /// </summary>
        public Action<bool> IsLoading;

        #region ObservableProperty
        [ObservableProperty]
        ICollectionView _collection;

        [ObservableProperty]
        int _maxPageNumber;

        [ObservableProperty]
        int _totalCount;

        [ObservableProperty]
        int _dataCount;

        [ObservableProperty]
        int _pageOffset;

        [ObservableProperty]
        int _pageSize = defaultPageSize;

        [ObservableProperty]
        int _currentPage;

        [ObservableProperty]
        int _pageCount;

        [ObservableProperty]
        bool _isDataLoading;
        #endregion

        string lastCriteria = "";
        bool isRequestDone;
        /// <summary>
        /// Shared by Load and the change handlers, each of which cancels and replaces it before
        /// starting, so a LoadPages still running on an older token stops at its next check.
        /// </summary>
        CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <summary>
        /// Replaced only when a load finishes uncancelled, so neither a cancelled request nor an
        /// empty one ever becomes the baseline.
        /// </summary>
        PageRequest<TItem> _request;

        public CollectionLoader(TItem source, AsyncObservableCollection<TItem> items, IDataProvider<TItem> dataProvider)
        {
            Source = source;
            Collection = new ListCollectionView(items);
            Items = items;
            DataProvider = dataProvider;
            _request = new PageRequest<TItem>(0, 0, _pageSize, Source, false, null);
        }

        public async Task Load(CancellationToken token = default)
        {
            await Load(null, token);
        }

        public async Task LoadPages(PageRequest<TItem> request, CancellationToken token = default)
        {
            try
            {
                // A non-empty criteria identical to the last completed load, for the same page, is
                // skipped so repeated filter requests do not re-query.
                if (request.Filter is ICriteriaFilter criteriaFilter && !string.IsNullOrEmpty(criteriaFilter.Criteria) && criteriaFilter.Criteria == lastCriteria && request == _request)
                    return;

                isRequestDone = false;
                IsDataLoading = true;
                IsLoading?.Invoke(true);

                // Offset and length both zero load nothing and leave Items as they are; the
                // finally block still clears the loading flags.
                if (request.Offset == 0 && request.Length == 0)
                {
                    return;
                }
                TotalCount = DataProvider.Count(request);
                // Rounded up: 250 items at page size 100 gives 3, counting the partial last page.
                PageCount = (TotalCount + PageSize - 1) / PageSize;
                var page = await DataProvider.Query(request);
                // A newer request cancelled this one while the query ran, so its page is dropped
                // before Items is touched, though TotalCount and PageCount were already set from
                // it.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // The list is filled on a worker thread with notifications off, so the view sees a
                // single Reset at the end. The fill holds the lock that bound views read under, and
                // one whose request was cancelled while it waited leaves the newer list alone.
                await Task.Run(() =>
                {
                    lock (Items.SyncLock)
                    {
                        if (token.IsCancellationRequested)
                            return;
                        Items.SupressNotification = true;
                        Items.Clear();
                        for (var i = 0; i < page.Data.Count; i++)
                        {
                            // On cancellation mid-fill the loop stops, notifications come back on
                            // with a partial list, and the check after the task returns without
                            // recording this request.
                            if (token.IsCancellationRequested)
                                break;
                            Items.SupressNotification = true;
                            Items.Add(page.Data[i]);
                            DataCount = i + 1;
                        }
                        Items.SupressNotification = false;
                    }
                }).ConfigureAwait(true);
                if (token.IsCancellationRequested)
                {
                    return;
                }

                isRequestDone = true;
                _request = request;
                // A filter that is not an ICriteriaFilter, or has no criteria, stores "", which
                // the duplicate check never matches because that check needs non-empty criteria.
                lastCriteria = (request.Filter as ICriteriaFilter)?.Criteria ?? "";
            }
            finally
            {
                IsDataLoading = false;
                IsLoading?.Invoke(false);
            }
        }

        public async Task Load(IDataFilter<TItem>? filter, CancellationToken token = default)
        {
            var request = _request.UpdateFilter(filter);
            if (cancellation != null)
            {
                cancellation.Cancel();
                cancellation = new CancellationTokenSource();
            }
            await LoadPages(request, cancellation.Token);
        }


        partial void OnPageOffsetChanged(int value)
        {
            ChangeOffset(value);
        }

        partial void OnPageSizeChanged(int value)
        {
            ChangePage(value);
        }

        partial void OnCurrentPageChanged(int value)
        {
            // CurrentPage is passed on one lower: setting it to 3 calls UpdatePage(2).
            ChangeCurrentPage(value - 1);
        }

        /// <summary>
        /// The partial change handler calls it without awaiting; as async void, an exception from
        /// LoadPages is raised on the synchronization context, not to whoever set the property.
        /// </summary>
        private async void ChangeOffset(int offset)
        {
            var request = _request.UpdateOffset(offset);
            if (cancellation != null)
            {
                cancellation.Cancel();
                cancellation = new CancellationTokenSource();
            }
            await LoadPages(request, cancellation.Token);
        }

        private async void ChangePage(int length)
        {
            var request = _request.UpdateLength(length);
            if (cancellation != null)
            {
                cancellation.Cancel();
                cancellation = new CancellationTokenSource();
            }
            await LoadPages(request, cancellation.Token);
        }

        private async void ChangeCurrentPage(int index)
        {
            var request = _request.UpdatePage(index);
            if (cancellation != null)
            {
                cancellation.Cancel();
                cancellation = new CancellationTokenSource();
            }
            await LoadPages(request, cancellation.Token);
        }


    }
}
