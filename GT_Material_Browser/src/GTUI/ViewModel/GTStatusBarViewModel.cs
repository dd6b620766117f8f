using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GTUI.ViewModel
{
    /// <summary>
    /// Defines the <see cref="GTAbstractStatusBarViewModel" />.
    /// </summary>
    public abstract class GTAbstractStatusBarViewModel : GTBindableBase
    {
        /// <summary>
        /// Defines the _infoMessage.
        /// </summary>
        private string _infoMessage;

        /// <summary>
        /// Gets the Error.
        /// </summary>
        public override string Error => string.Empty;

        /// <summary>
        /// Gets or sets the InfoMessage.
        /// </summary>
        public string InfoMessage
        {
            // The status bar shows only this message, so it reports no validation errors: Error is
            // always empty and the indexer always returns null.
            get => _infoMessage;

            [SuppressMessage("ReSharper", "RedundantOverridenMember")]
            set => SetProperty(ref _infoMessage, value);
        }

        /// <summary>
        /// Gets the <see cref="string"/> with the specified column name.
        /// </summary>
        public override string this[string columnName] => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="GTAbstractStatusBarViewModel"/> class.
        /// </summary>
        protected GTAbstractStatusBarViewModel()
        {
        }

        /// <inheritdoc />
        protected override void ChangeSetting(string propertyName)
        {
        }
    }

    /// <summary>
    /// Defines the <see cref="GTStatusBarViewModel" />.
    /// </summary>
    public class GTStatusBarViewModel : GTAbstractStatusBarViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GTStatusBarViewModel"/> class.
        /// </summary>
        public GTStatusBarViewModel()
        {
        }
    }
}
