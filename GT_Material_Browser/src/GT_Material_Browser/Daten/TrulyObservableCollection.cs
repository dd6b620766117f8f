/*
 * Forwards property changes of the items to one event by hooking each item as it enters and
 * unhooking it as it is replaced, removed or cleared.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// An <see cref="ObservableCollection{T}"/> that also raises <see cref="ItemPropertyChanged"/>
    /// when a property of one of its items changes.
    /// </summary>
    public class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.PropertyChanged += OnItemPropertyChanged;
        }

        protected override void SetItem(int index, T item)
        {
            // The outgoing item is unhooked before the swap, so it stops reporting once it has
            // left.
            this[index].PropertyChanged -= OnItemPropertyChanged;
            base.SetItem(index, item);
            item.PropertyChanged += OnItemPropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanged -= OnItemPropertyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Every item is unhooked before the base clear, after which the items can no longer be
            // reached.
            foreach (var item in this)
                item.PropertyChanged -= OnItemPropertyChanged;
            base.ClearItems();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The changed item is passed as sender, so listeners can tell which item changed.
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
