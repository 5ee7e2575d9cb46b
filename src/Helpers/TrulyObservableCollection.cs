/*
 * Extends ObservableCollection so that a property change on any element is raised as a Replace
 * notification for that element. The constructor subscribes to the collection's own
 * CollectionChanged, which hooks added items and unhooks removed ones. ClearItems unhooks all
 * items before clearing.
 */
namespace eCard.Helpers
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.ComponentModel;

    public sealed class TrulyObservableCollection<T> : ObservableCollection<T>
                                                  where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
            : base()
        {
            CollectionChanged += TrulyObservableCollectionCollectionChanged;
        }

        public TrulyObservableCollection(IEnumerable<T> pItems)
            : this()
        {
            foreach (var item in pItems)
            {
                this.Add(item);
            }
        }

        private void TrulyObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move events, including those raised by ItemPropertyChanged, list the
            // same item as both new and old. It is hooked and then unhooked, so it keeps exactly
            // one subscription.
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                }
            }
            // Unsubscribing removed items stops them from raising events for this collection. A
            // Reset (Clear) supplies no OldItems, so ClearItems unsubscribes cleared items.
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is passed as both the new and the old item at its current position.
            // IndexOf returns the first match, so a duplicated item reports its first index.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender)));
        }
    }
}
