using System;
using System.Diagnostics.CodeAnalysis;
using GTUI;
using GTUI.i18n;
using GTUI.Messages;
using GTUI.ViewModel;
using CommunityToolkit.Mvvm.Messaging;

namespace GTUI.ViewModel
{
    /// <summary>
    /// Defines the menu.
    /// </summary>
    public class GTMenuItem : GTBindableBaseNoValidation
    {
        /// <summary>
        /// Defines the command.
        /// </summary>
        private GTDelegateCommand _command;

        /// <summary>
        /// Defines the icon.
        /// </summary>
        private object _icon;

        /// <summary>
        /// Defines the _isEnabled.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Defines the navigationDestination.
        /// </summary>
        private Uri _navigationDestination;

        /// <summary>
        /// Defines the text.
        /// </summary>
        private string _text;

        /// <summary>
        /// Defines the tooltip.
        /// </summary>
        private string _tooltip;

        /// <summary>
        /// Initializes a new instance of the <see cref="GTMenuItem"/> class.
        /// </summary>
        public GTMenuItem()
        {
            // The guard keeps one registration per item. The weak messenger does not keep the item
            // alive, so menu items that are no longer referenced can be collected without
            // unregistering.
            if (!WeakReferenceMessenger.Default.IsRegistered<GTLangChangedMessage>(this))
                WeakReferenceMessenger.Default.Register <GTLangChangedMessage>(this, LangChanged);
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        public GTDelegateCommand Command
        {
            get => _command;

            set => SetProperty(ref _command, value);
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        public object Icon
        {
            get => _icon;

            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsEnabled.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;

            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// Gets a value indicating whether IsNavigation.
        /// </summary>
        public bool IsNavigation => _navigationDestination != null;

        /// <summary>
        /// Gets or sets the NavigationDestination.
        /// </summary>
        public Uri NavigationDestination
        {
            // When no destination is set, a root-relative Uri is returned instead of null; use
            // IsNavigation, not a null check on this property, to tell navigation items apart.
            get => _navigationDestination ?? new Uri("/", UriKind.RelativeOrAbsolute);

            set => SetProperty(ref _navigationDestination, value);
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            // The stored value is a translation key and is translated on every read, so after a
            // language switch only a PropertyChanged notification is needed. A null key reaches
            // GetTranslation unchanged.
            get => _text.GetTranslation();

            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        public string Tooltip
        {
            get => _tooltip.GetTranslation();

            set => SetProperty(ref _tooltip, value);
        }

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "RedundantOverriddenMember")]
        protected override void ChangeSetting(string propertyName)
        {
        }

        /// <summary>
        /// The LangChanged.
        /// </summary>
        /// <param name="recipient">The recipient<see cref="object"/>.</param>
        /// <param name="obj">The obj<see cref="GTLangChangedMessage"/>.</param>
        private void LangChanged(object recipient, GTLangChangedMessage obj)
        {
            // Raising change notifications for both translated properties makes bindings read them
            // again and pick up the new language; the stored keys themselves stay the same.
            OnPropertyChanged(nameof(Text));
            OnPropertyChanged(nameof(Tooltip));
        }
    }
}
