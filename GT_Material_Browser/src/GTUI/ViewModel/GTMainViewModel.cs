/*
 * Concrete main view model that fills the menus provided by its base class and sets the window
 * title. The base constructor runs first, so the messenger handlers and the theme and language
 * dictionaries already exist when the menu items are added. Navigation entries carry a destination
 * URI, option entries a command.
 */
#region ***Using***

using System;
using System.Diagnostics;

using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;


using GTUI.Messages;
using GTUI.Themes;

using CommunityToolkit.Mvvm.Messaging;

#endregion ***Using***

namespace GTUI.ViewModel
{
	/// <summary>
    /// Main view model for the application. Chooses between the View and Preview view model as well as switching themes
    /// </summary>
    internal class GTMainViewModel : GTAbstractMainViewModel
    {
		#region ***Private Methods***

		/// <summary>
		/// Open Help.
		/// </summary>
		private static void OnOpenHelp()
		{
			GTHelp.StartHelp();
		}

		/// <summary>
		/// Open Support.
		/// </summary>
		private static void OnOpenSupport()
		{
			Process.Start(@"https://support.example/de/services/technischer-support/themenuebersicht.html");
		}

		#endregion ***Private Methods***

		#region ***Constructors***

		/// <summary>
		/// Initializes a new instance of the <see cref="GTMainViewModel"/> class.
		/// </summary>
		public GTMainViewModel(IDialogCoordinator dialogCoordinator) : base(dialogCoordinator)
		{
			// GetItem finds these entries by comparing its argument with NavigationDestination
			// through Equals, so a lookup must pass an equal Uri, relative as given here.
			Menu.Add(new GTMenuItem
			{
				Icon = new PackIconMaterial { Kind = PackIconMaterialKind.HomeOutline },
				Text = "Menu_Home",
				Tooltip = "Menu_Home_Tooltip",
				NavigationDestination = new Uri(@"UI/GTStartPage.xaml", UriKind.RelativeOrAbsolute)
			});
			Menu.Add(new GTMenuItem
			{
				Icon = new PackIconMaterial { Kind = PackIconMaterialKind.FileTree },
				Text = "Menu_ReferencePage",
				Tooltip = "Menu_ReferencePage_Tooltip",
				NavigationDestination = new Uri(@"UI/GTReferencePage.xaml", UriKind.RelativeOrAbsolute)
			});

			// Option entries run a command instead of navigating; both handlers are static and use
			// no view model state.
			OptionsMenu.Add(new GTMenuItem
			{
				Icon = new PackIconMaterial { Kind = PackIconMaterialKind.HelpCircle },
				Text = "Menu_OpenHelp",
				Tooltip = "Menu_OpenHelp_Tooltip",
				Command = new GTDelegateCommand(OnOpenHelp)
			});

			OptionsMenu.Add(new GTMenuItem
			{
				Icon = new PackIconMaterial { Kind = PackIconMaterialKind.Lifebuoy },
				Text = "Menu_OpenSupport",
				Tooltip = "Menu_OpenSupport_Tooltip",
				Command = new GTDelegateCommand(OnOpenSupport)
			});

			// The title is the application title and the assembly version joined by one space,
			// read once here; the protected setter lets only this class hierarchy change it later.
			WindowTitle = $"{GTAppConsts.AppTitle} {typeof(GTMainViewModel).Assembly.GetName().Version}";
		}

		#endregion ***Constructors***
	}
}
