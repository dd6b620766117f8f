using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using GTUI.Messages;
using GTUI.Navigation;
using GTUI.ViewModel;

namespace GTUI.UI
{
    /// <summary>
    /// The main window: the menu of the main view model, the settings menu, the frame with the
    /// pages, the flyout area for the dialogs and the status bar.
    /// </summary>
    public partial class GTMainWindow
    {
        private readonly Dictionary<string, object> pages = new Dictionary<string, object>();

        public GTMainWindow()
        {
            InitializeComponent();
            var main = ((GTViewModelLocator)FindResource("Locator")).MainViewModel;
            DataContext = main;

            // The pages subscribe to the frame's navigation in their constructors, so the frame is
            // known before the first page is created.
            GTNavigation.Frame = MainFrame;
            WeakReferenceMessenger.Default.Register<GTShowFlyout>(this, ShowFlyout);
            WeakReferenceMessenger.Default.Register<GTShutdownMessage>(this, (recipient, message) => Close());
            Navigate(main.Menu.First());
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new GTPreShutdownMessage());
            base.OnClosing(e);
        }

        /// <summary>
        /// The destinations are relative to the application's root; the menu item goes along as
        /// extra data. Each destination's page is created once and shown again on later clicks,
        /// since the pages subscribe to the shared view models and never let go.
        /// </summary>
        private void Navigate(GTMenuItem item)
        {
            var destination = item.NavigationDestination.OriginalString;
            if (!pages.TryGetValue(destination, out var page))
                pages[destination] = page = Application.LoadComponent(new Uri("/" + destination, UriKind.Relative));
            MainFrame.Navigate(page, item);
        }

        private void Navigation_Click(object sender, RoutedEventArgs e)
        {
            Navigate((GTMenuItem)((FrameworkElement)sender).DataContext);
        }

        /// <summary>
        /// Shows the control of the message above the page, or hides the flyout. A modal flyout
        /// disables the menu and the page while it is shown.
        /// </summary>
        private void ShowFlyout(object recipient, GTShowFlyout message)
        {
            FlyoutContent.Content = message.Show ? message.Content : null;
            Flyout.Visibility = message.Show ? Visibility.Visible : Visibility.Collapsed;
            HeaderBar.IsEnabled = MainFrame.IsEnabled = !(message.Show && message.Modal);
        }
    }
}
