#region ***Using***

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using MahApps.Metro.Controls.Dialogs;

using GTUI.Const;
using GTUI.Messages;
using GTUI.Themes;

#endregion ***Using***

namespace GTUI.ViewModel
{
	/// <summary>
	/// Main view model for the application. Chooses between the View and Preview view model as well as switching themes
	/// </summary>
	public abstract class GTAbstractMainViewModel : GTMenuViewModelBase
	{
		#region ***Internal Methods***

		/// <summary>
		/// Theme changer
		/// </summary>
		/// <param name="name">new theme name</param>
		internal static void ChangeTheme(string name)
		{
			OnTheme(name);
		}

		#endregion ***Internal Methods***

		#region ***Private Methods***

		/// <summary>
		/// Answer user message, if the user need to answer.
		/// </summary>
		/// <param name="recipient">Message recipient</param>
		/// <param name="obj">GTAskUserMessage</param>
		private void AskUser(object recipient, GTAskUserMessage obj)
		{
			// The returned task is not awaited, so the messenger handler returns before the dialog
			// closes and exceptions in the task go unobserved here.
			AskUserAsync(obj).ConfigureAwait(true);
		}

		/// <summary>
		/// Ask the user about a messages settings.
		/// </summary>
		/// <param name="obj">GTAskUserMessage</param>
		/// <returns></returns>
		private async Task AskUserAsync(GTAskUserMessage obj)
		{
			// Defaults for every question dialog: animated show and hide with the accent color
			// scheme; caller settings override them afterwards.
			MetroDialogSettings d = new MetroDialogSettings
			{
				AnimateHide = true,
				AnimateShow = true,
				ColorScheme = MetroDialogColorScheme.Accented
			};

			if (obj.DialogSettings != null)
			{
				CopyValues(d, obj.DialogSettings);
			}

			var result = await _dialogCoordinator.ShowMessageAsync(this, obj.Title, obj.Message, obj.ButtonStyle, d).ConfigureAwait(true);
			// The callback receives the button the user pressed; without a callback the answer is
			// dropped.
			obj.Callback?.Invoke(result);
		}

		/// <summary>
		/// Close the Progress Dialog
		/// </summary>
		private void CloseProgress()
		{
			// CloseAsync is not awaited; the field is cleared at once so the next show message
			// opens a new dialog.
			_pdc?.CloseAsync();
			_pdc = null;
		}

		/// <summary>
		/// Copy values with the help of Reflection.
		/// </summary>
		/// <typeparam name="T">Type</typeparam>
		/// <param name="target">Type</param>
		/// <param name="source">Type</param>
		private static void CopyValues<T>(T target, T source)
		{
			var unset = Activator.CreateInstance<T>();
			foreach (var prop in typeof(T).GetProperties().Where(prop => prop.CanRead && prop.CanWrite))
			{
				var value = prop.GetValue(source, null);
				// Source values that are null or equal to those of new settings are skipped, so a
				// property left unset in the caller's settings keeps the default chosen in
				// AskUserAsync.
				if (value is not null && !value.Equals(prop.GetValue(unset, null)))
				{
					prop.SetValue(target, value, null);
				}
			}
		}

		/// <summary>
		/// Perform progress.
		/// </summary>
		/// <param name="obj">GTShowProgressDialogMessage</param>
		private async Task DoShowProgress(GTShowProgressDialogMessage obj)
		{
			// Only one progress dialog is shown at a time; messages for the owning id update it,
			// messages for any other id are queued under their id.
			if (_currentOpenDialog == GTShowMessageConst.None ||
				_currentOpenDialog == obj.Id)
			{
				_currentOpenDialog = obj.Id;

				if (_pdc != null)
				{
					SetProgressMessage(obj.Detail);
					// A progress of -1 means "leave the value unchanged", so only the message text
					// is updated.
					if (Math.Abs(obj.Progress - -1) > 0)
						SetProgressValue(obj.Progress);
				}
				else
				{
					// A dialog is opened only when the first message carries a title; an untitled
					// update arriving first changes nothing on screen.
					if (obj.Title != null)
						await ShowProgressCoordinatorAsync(obj).ConfigureAwait(true);
				}
			}
			else
			{
				if (!_msgWaiting.ContainsKey(obj.Id))
				{
					// A hide request for an id with no queue is dropped instead of creating an
					// empty queue.
					if (!obj.Show)
						return;

					_msgWaiting.Add(obj.Id, new Queue<GTShowProgressDialogMessage>());
				}

				_msgWaiting[obj.Id].Enqueue(obj);
			}

			// The callback runs whether the message was applied or queued.
			obj.DoCallback();
		}

		/// <summary>
		/// Fill the language dictionary with values.
		/// </summary>
		private void FillLang()
		{
			// Maps a language resource file name to its culture code.
			Lang.Add("lang.de.xaml", "de");
			Lang.Add("lang.en.xaml", "en");
		}

		/// <summary>
		/// Set the progress message inside the Progress Dialog.
		/// </summary>
		/// <param name="message">New message as string</param>
		private void SetProgressMessage(string message)
		{
			_pdc?.SetMessage(message);
		}

		/// <summary>
		/// Set the progress value inside the Progress Dialog.
		/// </summary>
		/// <param name="progress">Progress value as double</param>
		private void SetProgressValue(double progress)
		{
			_pdc?.SetProgress(progress);
		}

		/// <summary>
		/// Called on theme switch.
		/// </summary>
		/// <param name="name">Theme name</param>
		private static bool OnTheme(string name)
		{
			switch (name)
			{
				// Unknown names fall through to the blue theme, so OnTheme always switches to some
				// theme.
				case GTAppConsts.BlueTheme:
				default:
					return GTThemeSwitcher.BlueTheme();
				case GTAppConsts.LightTheme:
					return GTThemeSwitcher.LightTheme();
				case GTAppConsts.DarkTheme:
					return GTThemeSwitcher.DarkTheme();
			}
		}

		/// <summary>
		/// Show the progress.
		/// </summary>
		/// <param name="recipient">Message recipient</param>
		/// <param name="obj">GTShowProgressDialogMessage</param>
		private void ShowProgress(object recipient, GTShowProgressDialogMessage obj)
		{
			// Each message is handled after the one before it has finished, so a dialog that is
			// still opening is neither opened twice nor missed by its hide message.
			_progressQueue = ShowProgressAfterAsync(_progressQueue, recipient, obj);
		}

		/// <summary>
		/// Shows the progress once the previous message is done, whether it failed or not.
		/// </summary>
		private async Task ShowProgressAfterAsync(Task previous, object recipient, GTShowProgressDialogMessage obj)
		{
			await previous.ContinueWith(t => { }, TaskContinuationOptions.ExecuteSynchronously).ConfigureAwait(true);
			await ShowProgressAsync(recipient, obj).ConfigureAwait(true);
		}

		/// <summary>
		/// Shows the progress.
		/// </summary>
		/// <param name="recipient">Message recipient</param>
		/// <param name="obj">GTShowProgressDialogMessage</param>
		/// <returns></returns>
		private async Task ShowProgressAsync(object recipient, GTShowProgressDialogMessage obj)
		{
			if (!obj.Show)
			{
				if (_currentOpenDialog == obj.Id)
				{
					CloseProgress();
					_currentOpenDialog = GTShowMessageConst.None;
				}
				else
				{
					// Hiding a dialog that is not the open one discards everything queued for that
					// id, and no queued dialog is started.
					_msgWaiting.Remove(obj.Id);
					return;
				}

				if (_msgWaiting.Count > 0)
				{
					// The next queued id takes over; its messages are replayed one after another in
					// arrival order, so a queued hide message closes it again at once.
					KeyValuePair<GTShowMessageConst, Queue<GTShowProgressDialogMessage>> kvp = _msgWaiting.First();
					_currentOpenDialog = kvp.Key;
					_msgWaiting.Remove(kvp.Key);

					while (kvp.Value.Count > 0)
					{
						await ShowProgressAsync(recipient, kvp.Value.Dequeue()).ConfigureAwait(true);
					}

					// After the replay the owner is cleared only when nothing else waits and no
					// replayed dialog is open, so a still-open dialog stays owned by its id.
					if (_msgWaiting.Count == 0 && _pdc == null)
						_currentOpenDialog = GTShowMessageConst.None;
				}
				else
				{
					_currentOpenDialog = GTShowMessageConst.None;
				}
			}
			else
			{
				await DoShowProgress(obj).ConfigureAwait(true);
			}
		}

		/// <summary>
		/// Shows the progress coordinator.
		/// </summary>
		/// <param name="obj">GTShowProgressDialogMessage</param>
		/// <param name="closeable">The closeable.</param>
		/// <param name="settings">The settings.</param>
		/// <returns></returns>
		private async Task ShowProgressCoordinatorAsync(GTShowProgressDialogMessage obj, bool closeable = false, MetroDialogSettings settings = null)
		{
			_pdc = await _dialogCoordinator.ShowProgressAsync(this, obj.Title, obj.Detail, closeable, settings).ConfigureAwait(true);
			// A new dialog starts indeterminate until a later message for the same id supplies a
			// value other than -1.
			_pdc.SetIndeterminate();
		}

		#endregion ***Private Methods***
		readonly Dictionary<GTShowMessageConst, Queue<GTShowProgressDialogMessage>> _msgWaiting = new();
		private Task _progressQueue = Task.CompletedTask;
		private readonly IDialogCoordinator _dialogCoordinator;
		private GTShowMessageConst _currentOpenDialog = GTShowMessageConst.None;

		private string _dialogResult;
		private bool _isSettingsOpen = false;
		private ProgressDialogController _pdc;

		#region ***Constructors***

		/// <summary>
		/// Initializes a new instance of the <see cref="GTAbstractMainViewModel"/> class.
		/// </summary>
		protected GTAbstractMainViewModel(IDialogCoordinator dialogCoordinator)
		{
			_dialogCoordinator = dialogCoordinator;

			// The registration checks keep a second registration for the same recipient from being
			// attempted.
			if (!WeakReferenceMessenger.Default.IsRegistered<GTShowProgressDialogMessage>(this))
			{
				WeakReferenceMessenger.Default.Register<GTShowProgressDialogMessage>(this, ShowProgress);
			}
			if (!WeakReferenceMessenger.Default.IsRegistered<GTAskUserMessage>(this))
			{
				WeakReferenceMessenger.Default.Register<GTAskUserMessage>(this, AskUser);
			}

			// All three entries point to the same handler, which picks the theme by the name it is
			// given.
			Themes = new Dictionary<string, Func<string, bool>> {
				{ GTAppConsts.BlueTheme, OnTheme },
				{ GTAppConsts.LightTheme, OnTheme },
				{ GTAppConsts.DarkTheme, OnTheme }
			};

			Lang = new Dictionary<string, string>();
			FillLang();
		}

		#endregion ***Constructors***

		/// <summary>
		/// Gets or sets the Dialogresult
		/// </summary>
		public string DialogResult
		{
			get { return _dialogResult; }
			set
			{
				if (_dialogResult == value)
				{
					return;
				}

				_dialogResult = value;
				OnPropertyChanged(nameof(DialogResult));
			}
		}

		/// <summary>
		/// Overrides Error (<see cref="GTMenuViewModelBase.Error"/>)
		/// </summary>
		public override string Error
		{
			get { return string.Empty; }
		}

		public bool IsSettingsOpen
		{
			get { return _isSettingsOpen; }
			set
			{
				if (_isSettingsOpen == value)
					return;

				_isSettingsOpen = value;
				OnPropertyChanged(nameof(IsSettingsOpen));
			}
		}

		/// <summary>
		/// Gets or sets the language dictionary.
		/// </summary>
		/// <value>
		/// The lang.
		/// </value>
		public Dictionary<string, string> Lang { get; }

		/// <summary>
		/// Overrides this[string columnName] (<see cref="GTMenuViewModelBase.this"/>)
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public override string this[string columnName]
		{
			get { return null; }
		}

		/// <summary>
		/// Gets or sets the theme dictionary.
		/// </summary>
		/// <value>
		/// The theme dictionary.
		/// </value>
		public Dictionary<string, Func<string, bool>> Themes { get; }

		/// <summary>
		/// Gets or sets the strings for title headers.
		/// </summary>
		/// <value>
		/// The window title.
		/// </value>
		public string WindowTitle { get; protected set; }

		/// <summary>
		/// Nimm Einstellungen vor.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected override void ChangeSetting(string propertyName) { }

		/// <summary>
		/// Sucht das Element zum angeforderten Pfad bzw. <see langword="null"/>, falls dieses noch nicht regestriert ist.
		/// </summary>
		/// <param name="uri">angeforderter Pfad</param>
		/// <returns>gefundene GTMenuItem oder <see langword="null"/></returns>
		public object GetItem(object uri)
		{
			// A null uri returns null; otherwise the first menu item whose destination equals the
			// uri, or null if there is none.
			return uri == null ? null : Menu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));
		}

		public object GetOptionsItem(object uri)
		{
			return uri == null ? null : OptionsMenu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));
		}

	}
}
