using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using GTUI.Messages;
using GTUI.i18n;
using GTUI.ViewModel;
using CommunityToolkit.Mvvm.Messaging;

namespace GTUI.UI
{
    /// <summary>
    /// Define the <see cref="GTSettingsMenu" />.
    /// </summary>
    public partial class GTSettingsMenu
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GTSettingsMenu"/> class.
        /// </summary>
        public GTSettingsMenu()
        {
            InitializeComponent();
            // Both states are read from the saved configuration so the check marks match the
            // settings already in effect when the menu opens.
            SetLangStates(GTGlobals.Config.Get(GTAppConsts.LangConfigKey));
            SetThemeStates(GTGlobals.Config.Get(GTAppConsts.ThemeConfigKey));
        }

        /// <summary>
        /// The Settings_Click.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Settings item opens its own context menu on a left click; without this it
                // would show only on right click.
                FrameworkElement d = (FrameworkElement) sender;
                if (d.ContextMenu == null)
                {
                    return;
                }

                // Placement is set after opening. The empty catch swallows any failure, including
                // a sender that is not a FrameworkElement.
                d.ContextMenu.IsOpen = true;
                d.ContextMenu.PlacementTarget = d;
                d.ContextMenu.Placement = PlacementMode.Bottom;
                d.ContextMenu.HorizontalOffset = 0d;
                d.ContextMenu.VerticalOffset = 2d;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The ChangeLang.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void ChangeLang(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked item's x:Name ("De" or "En") is passed as the language identifier.
                // The message is sent only after a successful switch, so that menu items re-read
                // their translated text.
                GTLangUtil.SwitchLanguage(((MenuItem) e.OriginalSource).Name);
                SetLangStates(((MenuItem) e.OriginalSource).Name);
                WeakReferenceMessenger.Default.Send(new GTLangChangedMessage());
            }
            catch
            {
            }
        }

        /// <summary>
        /// The ChangeTheme.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void ChangeTheme(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem m = (MenuItem) e.OriginalSource;
                // The item's x:Name doubles as the theme name, so the names BlueTheme, LightTheme
                // and DarkTheme must match the names ChangeTheme accepts. Failures are swallowed
                // and the check marks stay unchanged.
                GTAbstractMainViewModel.ChangeTheme(m.Name);
                SetThemeStates(m.Name);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The Close.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void Close(object sender, RoutedEventArgs e)
        {
            // Shutdown is left to whichever recipient handles the message; if no recipient is
            // registered, nothing happens.
            WeakReferenceMessenger.Default.Send(new GTShutdownMessage());
        }

        /// <summary>
        /// The Help_Click.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            GTHelp.StartHelp();
        }

        /// <summary>
        /// The SetLangStates.
        /// </summary>
        /// <param name="value">The value<see cref="string"/>.</param>
        private void SetLangStates(string value)
        {
            // Only the first two characters are compared, so "en", "en-US" or "EN-gb" all check
            // English and any other value checks Deutsch. A value shorter than two characters, or
            // null, throws here and fails the constructor.
            if (string.Equals(value.Substring(0, 2), "en", StringComparison.OrdinalIgnoreCase))
            {
                De.IsChecked = false;
                En.IsChecked = true;
            }
            else
            {
                En.IsChecked = false;
                De.IsChecked = true;
            }
        }

        /// <summary>
        /// The SetThemeStates.
        /// </summary>
        /// <param name="value">The value<see cref="string"/>.</param>
        private void SetThemeStates(string value)
        {
            // Exactly one item stays checked. The comparison is case-sensitive, and any unknown or
            // missing value falls back to DarkTheme.
            switch (value)
            {
                case GTAppConsts.BlueTheme:
                    LightTheme.IsChecked = false;
                    DarkTheme.IsChecked = false;
                    BlueTheme.IsChecked = true;
                    break;
                case GTAppConsts.LightTheme:
                    BlueTheme.IsChecked = false;
                    DarkTheme.IsChecked = false;
                    LightTheme.IsChecked = true;
                    break;
                default:
                    LightTheme.IsChecked = false;
                    DarkTheme.IsChecked = true;
                    BlueTheme.IsChecked = false;
                    break;
            }
        }
    }
}
