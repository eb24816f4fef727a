using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace GarbeLio.Wpf
{
    /// <summary>
    /// An observable collection that may be changed from any thread: its change events are raised
    /// on the thread (the UI's) that created it.
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            OnCreatorThread(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            OnCreatorThread(() => base.OnPropertyChanged(e));
        }

        private void OnCreatorThread(Action action)
        {
            if (_context == null || _context == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                _context.Send(_ => action(), null);
            }
        }
    }
}
