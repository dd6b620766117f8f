/*
 * Demo page view model that cycles one bound button through three commands. Each command sends a
 * GTAskUserMessage over the default WeakReferenceMessenger, and the callback passed with it moves
 * ClickCommand and ClickCommandText on to the next step, so the order runs 1, 2, 3 and back to 1.
 * The switch happens only when a recipient invokes the callback, as GTAbstractMainViewModel does
 * once its dialog closes.
 */
#region ***Using***


using MahApps.Metro.Controls.Dialogs;

using GTUI.Const;
using GTUI.Messages;
using GTUI.Navigation;
using GTUI.Themes;


using CommunityToolkit.Mvvm.Messaging;

#endregion ***Using***

// ReSharper disable once CheckNamespace
namespace GTUI.ViewModel
{
	/// <summary>
	/// Example ViewModel
	/// </summary>
	internal class GTButtonPageViewModel : GTBindableBaseNoValidation
	{
		public GTButtonPageViewModel()
		{
			// The three commands are built once and kept in readonly fields, so cycling reassigns
			// ClickCommand to an existing instance instead of creating a new one.
			_command1 = new GTDelegateCommand(ShowMessage1);
			_command2 = new GTDelegateCommand(ShowMessage2);
			_command3 = new GTDelegateCommand(ShowMessage3);
			ClickCommandText = "Click Command 1"; // No dependency.
			PageName = "GTStartPage - ButtonPageViewModel";
			// Starting at _command1 matches the text set above; the command and its text must
			// always be changed as a pair.
			ClickCommand = _command1;
		}

		public GTDelegateCommand ClickCommand
		{
			get { return _clickCommand; }
			set { SetProperty(ref _clickCommand, value); }
		}

		public string ClickCommandText
		{
			get { return _clickCommandText; }
			set { SetProperty(ref _clickCommandText, value); }
		}

		public bool CommandActivate
		{
			get { return _commandActivate; }
			set { SetProperty(ref _commandActivate, value); }
		}

		public string PageName
		{
			get { return _pageName; }
			set { SetProperty(ref _pageName, value); }
		}

		protected override void ChangeSetting(string propertyName) { }

		/// <summary>
		/// The dialog result is not read, so the step advances whenever the callback runs, whatever
		/// the user answered.
		/// </summary>
		private void ChangeCommand1(MessageDialogResult obj)
		{
			ClickCommand = _command2;
			ClickCommandText = "Click Command 2"; // No dependency.
		}

		private void ChangeCommand2(MessageDialogResult obj)
		{
			ClickCommand = _command3;
			ClickCommandText = "Click Command 3"; // No dependency.
		}

		private void ChangeCommand3(MessageDialogResult obj)
		{
			ClickCommand = _command1;
			ClickCommandText = "Click Command 1"; // No dependency.
		}

		private void ShowMessage1()
		{
			// With the recipient in GTAbstractMainViewModel, Send returns before the dialog
			// closes, because AskUser starts the dialog without awaiting it; the command change
			// comes later in ChangeCommand1.
			WeakReferenceMessenger.Default.Send(new GTAskUserMessage("Command 1", "Ich stamme aus dem ButtonPageViewModel", MessageDialogStyle.Affirmative, ChangeCommand1));
		}

		private void ShowMessage2()
		{
			WeakReferenceMessenger.Default.Send(new GTAskUserMessage("Command 2", "Ich stamme aus dem ButtonPageViewModel", MessageDialogStyle.Affirmative, ChangeCommand2));
		}

		private void ShowMessage3()
		{
			WeakReferenceMessenger.Default.Send(new GTAskUserMessage("Command 3", "Ich stamme aus dem ButtonPageViewModel", MessageDialogStyle.Affirmative, ChangeCommand3));
		}
		private readonly GTDelegateCommand _command1;
		private readonly GTDelegateCommand _command2;
		private readonly GTDelegateCommand _command3;
		private GTDelegateCommand _clickCommand;
		private string _clickCommandText;
		private bool _commandActivate;
		private string _pageName;
	}
}
