using GTUI.UI;
using GTUI.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using MahApps.Metro.Controls.Dialogs;

namespace GTUI.ViewModel
{
    /// <summary>
    /// Defines a locator for view model instances.
    /// </summary>
    internal class GTViewModelLocator
    {
        /// <summary>
        /// Gets a value that retrieve the <see cref="GTButtonPageViewModel"/> instance.
        /// </summary>
        public GTButtonPageViewModel ButtonPageViewModel => Ioc.Default.GetService<GTButtonPageViewModel>();

        /// <summary>
        /// Gets a value that retrieve the <see cref="GTMainViewModel"/> instance.
        /// </summary>
        public GTMainViewModel MainViewModel => Ioc.Default.GetService<GTMainViewModel>();

        /// <summary>
        /// Gets a value that retrieve the <see cref="GTStartPageViewModel"/> instance.
        /// </summary>
        public GTStartPageViewModel StartPageViewModel => Ioc.Default.GetService<GTStartPageViewModel>();

        /// <summary>
        /// Gets a value that retrieve the <see cref="GTStatusBarViewModel"/> instance.
        /// </summary>
        public GTStatusBarViewModel StatusBarViewModel => Ioc.Default.GetService<GTStatusBarViewModel>();

        /// <summary>
        /// Creates the <see cref="GTViewModelLocator"/> instance and registers the view models as singletons in <see cref="Ioc.Default"/>.
        /// </summary>
        public GTViewModelLocator()
        {
            // Each view model is registered as a singleton, so every property of this locator
            // returns the same instance for the life of the provider. IDialogCoordinator is
            // registered first so view models that take it in their constructor can be resolved.
            var services = new ServiceCollection()
                .AddSingleton<IDialogCoordinator, DialogCoordinator>()
                .AddSingleton<GTStatusBarViewModel>()
                .AddSingleton<GTMainViewModel>()
                .AddSingleton<GTStartPageViewModel>()
                .AddSingleton<GTButtonPageViewModel>()
                .BuildServiceProvider();

            // Ioc.Default can be configured only once; constructing a second locator makes this
            // call throw, so exactly one locator instance should exist, typically as an
            // application resource.
            Ioc.Default.ConfigureServices(services);
        }

        /// <summary>
        /// The Cleanup.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
