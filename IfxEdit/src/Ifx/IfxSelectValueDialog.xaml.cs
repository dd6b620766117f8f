/*
 * Dialog that lets the user pick one counterbore preselection value from a fixed list. The
 * constructor names the window after ivaluetypes, fills ListValues for "CBSCR" or "CBNUT" and
 * selects the old value. OK copies the selection into ResultStringValue and closes with true,
 * while Cancel closes with false. ResultStringValue is the dialog's only output.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// Interaction logic for IfxSelectValueDialog.xaml
    /// </summary>
    public partial class IfxSelectValueDialog : Window, INotifyPropertyChanged
    {

        #region Properties

        private ObservableCollection<string> listvalues = new ObservableCollection<string>();

        /// <summary>
        /// The setter raises PropertyChanged so that a binding follows a replaced collection; the
        /// fill methods change the existing collection in place instead.
        /// </summary>
        public ObservableCollection<string> ListValues
        {
            get { return listvalues; }
            set
            {
                listvalues = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Starts empty and is not set from ioldvalue; it changes only through OK or from outside.
        /// </summary>
        private string resultstringvalue = "";

        /// <summary>
        /// Hold the result value.
        /// </summary>
        public string ResultStringValue { get => resultstringvalue; set => resultstringvalue = value; }

        #endregion Properties

        #region NotifyProperty

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the calling member, e.g. ListValues from its setter.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion NotifyProperty

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public IfxSelectValueDialog(string ivaluetypes,string ioldvalue)
        {
            InitializeComponent();
            Title = "Select a value for: " + ivaluetypes;
            // Bindings in the window resolve against this dialog instance.
            DataContext = this;

            // Any other ivaluetypes leaves the list empty, and the title label and info text are
            // not set here.
            if (ivaluetypes == "CBSCR") FillValuesCBSCR();
            if (ivaluetypes == "CBNUT") FillValuesCBNUT();

            // Selects the old value only when the list holds an equal string; otherwise nothing is
            // selected.
            ui_lbx_values.SelectedItem = ioldvalue;
        }

        /// <summary>
        /// Add values in listview.
        /// </summary>
        private void FillValuesCBSCR()
        {
            // Clearing first keeps the list to this one set of values.
            ListValues.Clear();
            ListValues.Add("DIN74 A");
            ListValues.Add("DIN74 F");
            ListValues.Add("DIN974-1 R1");
            ListValues.Add("DIN974-1 R2");
            ListValues.Add("DIN974-1 R3");
            ListValues.Add("DIN974-1 R4");
            ListValues.Add("DIN974-1 R5");
            ListValues.Add("DIN974-1 R6");
            ListValues.Add("DIN974-2 R1");
            ListValues.Add("DIN974-2 R2");
            ListValues.Add("DIN974-2 R3");
            ListValues.Add("ISO 15065");
            ListValues.Add("CYLHEAD");
            ListValues.Add("HEXAGON");

            ui_lbl_title.Content = "Counterbore Preselection";
            ui_tbx_value_info.Text = "Optional value. The name of the column from the ifx_screw_data.cfg file. This counterbore diameter is preselected for Side 1 – Counterbore in the Screw Fastener Definition dialog box, if the fastener is selected.";
        }

        private void FillValuesCBNUT()
        {
            // Same as FillValuesCBSCR, but with the Side 2 values and text.
            ListValues.Clear();
            ListValues.Add("DIN974-2 R1");
            ListValues.Add("DIN974-2 R2");
            ListValues.Add("DIN974-2 R3");
            ListValues.Add("ROW1");

            ui_lbl_title.Content = "Counterbore Preselection";
            ui_tbx_value_info.Text = "Optional value. The name of the column from the ifx_screw_data.cfg file. This counterbore diameter is preselected for Side 2 – Counterbore in the Screw Fastener Definition dialog box, if the fastener is selected.";
        }

        #endregion Constructors

        #region Event handler

        private void ui_btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // With no selection, the ?? keeps the current ResultStringValue, and the dialog still
            // closes with true.
            ResultStringValue = ui_lbx_values.SelectedItem?.ToString() ?? ResultStringValue;
            DialogResult = true;
        }

        private void ui_btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion Event handler

    }
}
