using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GTUI.ViewModel
{
    /// <summary>
    /// Base of the view models and data objects: change notification and validation through
    /// <see cref="IDataErrorInfo"/>.
    /// </summary>
    public abstract class GTBindableBase : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the error of the whole object.
        /// </summary>
        public abstract string Error { get; }

        /// <summary>
        /// Gets the error of one property, or null.
        /// </summary>
        public abstract string this[string columnName] { get; }

        /// <summary>
        /// Called after a property changed through <see cref="SetProperty{T}"/>.
        /// </summary>
        protected abstract void ChangeSetting(string propertyName);

        /// <summary>
        /// Sets the field and notifies; returns false when the value was already set.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            ChangeSetting(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A <see cref="GTBindableBase"/> that never reports an error.
    /// </summary>
    public abstract class GTBindableBaseNoValidation : GTBindableBase
    {
        public override string Error => string.Empty;

        public override string this[string columnName] => null;
    }

    /// <summary>
    /// A view model with a navigation menu and an options menu.
    /// </summary>
    public abstract class GTMenuViewModelBase : GTBindableBase
    {
        public ObservableCollection<GTMenuItem> Menu { get; } = new ObservableCollection<GTMenuItem>();

        public ObservableCollection<GTMenuItem> OptionsMenu { get; } = new ObservableCollection<GTMenuItem>();
    }
}
