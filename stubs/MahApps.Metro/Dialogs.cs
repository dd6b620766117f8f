// Stand-in for MahApps.Metro's dialogs (the library is not served by the package registry): plain
// WPF message boxes and a small progress window, with only the members the Material Browser calls.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme,
        Accented
    }

    public class MetroDialogSettings
    {
        public bool AnimateShow { get; set; }
        public bool AnimateHide { get; set; }
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public interface IDialogCoordinator
    {
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null);
    }

    /// <summary>
    /// Shows the dialogs over the application's main window; the context only names the caller.
    /// </summary>
    public class DialogCoordinator : IDialogCoordinator
    {
        /// <summary>
        /// Unlike MahApps, which shows an in-window dialog on the window registered for the context
        /// and completes the task when a button is pressed, this stub ignores context and settings.
        /// It blocks in a modal MessageBox and returns an already finished task.
        /// </summary>
        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            var owner = Application.Current?.MainWindow;
            var pressed = owner != null && owner.IsVisible
                ? MessageBox.Show(owner, message, title, buttons)
                : MessageBox.Show(message, title, buttons);
            return Task.FromResult(pressed == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }

        /// <summary>
        /// isCancelable and settings are ignored, and the window opens at once without animation.
        /// </summary>
        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return Task.FromResult(new ProgressDialogController(title, message));
        }
    }

    /// <summary>
    /// A small window with a message and a progress bar from 0 to 1.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly Window _window;
        private readonly TextBlock _message = new TextBlock { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
        private readonly ProgressBar _progress = new ProgressBar { Height = 16, Margin = new Thickness(10), Maximum = 1 };

        internal ProgressDialogController(string title, string message)
        {
            _message.Text = message;
            var panel = new StackPanel();
            panel.Children.Add(_message);
            panel.Children.Add(_progress);
            _window = new Window
            {
                Title = title,
                Content = panel,
                Width = 400,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current?.MainWindow
            };
            _window.Show();
        }

        public void SetMessage(string message) => _message.Text = message;

        public void SetProgress(double value)
        {
            _progress.IsIndeterminate = false;
            _progress.Value = value;
        }

        public void SetIndeterminate() => _progress.IsIndeterminate = true;

        public Task CloseAsync()
        {
            _window.Close();
            return Task.CompletedTask;
        }
    }
}
