/*
 * Holds a list whose collection-changed events can be switched off during bulk edits and that
 * bound WPF views may read from other threads. While SupressNotification is true, every
 * collection-changed event is dropped; setting it to false, even when it already was, raises one
 * Reset so views re-read the whole list. The constructor registers the lock exposed as SyncLock
 * with BindingOperations, so any writer off the UI thread must hold SyncLock.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;

#pragma warning disable SYSLIB1054

namespace ElviLor.Enc.Net.UI.Models
{
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private bool _supressNotification;

        public bool SupressNotification
        {
            get => _supressNotification;
            set
            {
                _supressNotification = value;

                if (!_supressNotification)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        readonly object _lock = new object();

        /// <summary>
        /// The lock that bound views read the collection under; a worker thread that changes it
        /// takes the same lock.
        /// </summary>
        public object SyncLock => _lock;

        public AsyncObservableCollection()
        {
            _supressNotification = false;

            BindingOperations.EnableCollectionSynchronization(this, _lock);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_supressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
