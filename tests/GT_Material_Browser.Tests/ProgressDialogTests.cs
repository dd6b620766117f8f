/*
 * Checks that GTAbstractMainViewModel, receiving progress messages through the default
 * WeakReferenceMessenger, opens only one progress dialog for two titled messages of the same id.
 * It does this while the first ShowProgressAsync call is still pending.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using GTUI.Const;
using GTUI.Messages;
using GTUI.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Xunit;

namespace GT_Material_Browser.Tests
{
    public class ProgressDialogTests
    {
        private class MainViewModel : GTAbstractMainViewModel
        {
            public MainViewModel(IDialogCoordinator dialogCoordinator) : base(dialogCoordinator)
            {
            }
        }

        // Dialogs that are still opening, as when the window shows them animated.
        private class OpeningDialogs : IDialogCoordinator
        {
            /// <summary>
            /// Counts the calls to ShowProgressAsync.
            /// </summary>
            public int Opened;

            public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
                MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null) =>
                throw new NotSupportedException();

            public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
                bool isCancelable = false, MetroDialogSettings settings = null)
            {
                Opened++;
                // The source is never completed, so the task stays pending like a dialog that is
                // still animating in.
                return new TaskCompletionSource<ProgressDialogController>().Task;
            }
        }

        [Fact]
        public void TitledMessagesOfOneIdOpenOneDialog()
        {
            var dialogs = new OpeningDialogs();
            var viewModel = new MainViewModel(dialogs);

            WeakReferenceMessenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Default, true, "Load", "a.mtl"));
            // Arrives while the first dialog has not returned a controller, so the view model must
            // count that dialog as open already.
            WeakReferenceMessenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Default, true, "Load", "b.mtl"));

            Assert.Equal(1, dialogs.Opened);
            // The messenger holds recipients only weakly; without this the view model could be
            // collected before the sends, and no dialog would open.
            GC.KeepAlive(viewModel);
        }
    }
}
