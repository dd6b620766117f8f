/*
 * Displays one Ifx dat file: its header goes into a rich text box and the file itself becomes the
 * DataContext for bindings. For INSERT and PIN models the CBSCR and CBNUT labels, text boxes and
 * value buttons are hidden. Buttons open the table edit window and value pickers, and the pickers
 * write the chosen CBSCR or CBNUT value back into DatFile.DatFileProperties.
 */
using IfxEdit.Creo;
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// Interaktionslogik für IfxDatFileView.xaml
    /// </summary>
    public partial class IfxDatFileView : UserControl
    {
        IfxDatFile datfile = null;
        public IfxDatFile DatFile { get => datfile;  set => datfile = value; }
        public IfxDatFileView()
        {
            InitializeComponent();
        }



        

        public IfxDatFileView(IfxDatFile idatfile)
        {
            InitializeComponent();
            DatFile = idatfile;
            // For a dat file that does not exist, the view returns before setting DataContext, the
            // header or visibility, leaving the controls unfilled.
            if (!DatFile.Exists) return;
            DataContext = DatFile;
            Console.WriteLine("TypeLine::: " + DatFile.Dat_TypeLine);
            ui_rtx_header.Document = idatfile.DocumentHead;
            SetVisibility();
            Console.WriteLine("TypeLine::: " + DatFile.Dat_TypeLine);
        }

        private void SetVisibility()
        {
            // Only INSERT and PIN change anything; every other model type keeps all fields
            // visible.
            IfxModelType idatmodeltype = DatFile.DatFileGroup.ModelType;
            switch (idatmodeltype)
            {
                case IfxModelType.UNKNOWN:
                    break;
                case IfxModelType.SCREW:
                    break;
                case IfxModelType.WASHER:
                    break;
                case IfxModelType.NUT:
                    break;
                case IfxModelType.INSERT:
                    ui_lbl_cbscr.Visibility = Visibility.Hidden;
                    ui_tbx_cbscr.Visibility = Visibility.Hidden;
                    ui_btn_value_cbscr.Visibility = Visibility.Hidden;
                    ui_lbl_cbnut.Visibility = Visibility.Hidden;
                    ui_tbx_cbnut.Visibility = Visibility.Hidden;
                    ui_btn_value_cbnut.Visibility = Visibility.Hidden;
                    break;
                case IfxModelType.PIN:
                    ui_lbl_cbscr.Visibility = Visibility.Hidden;
                    ui_tbx_cbscr.Visibility = Visibility.Hidden;
                    ui_btn_value_cbscr.Visibility = Visibility.Hidden;
                    ui_lbl_cbnut.Visibility = Visibility.Hidden;
                    ui_tbx_cbnut.Visibility = Visibility.Hidden;
                    ui_btn_value_cbnut.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        

        /// <summary>
        /// Opens the table editor modally on the same IfxDatFile. Rows it changes are changed in
        /// that object's table, so they stay whether or not the dialog returns true.
        /// </summary>
        public void EditDatTableDialog()
        {
            IfxDatFileTableEdit editwin = new IfxDatFileTableEdit(DatFile);
            if (editwin.ShowDialog() == true)
            {
                MessageBox.Show("You said: ok"+editwin.ToString());
            }
            else
            {

            }
        }

        private void ui_btn_edit_table_Click(object sender, RoutedEventArgs e)
        {
            EditDatTableDialog();
        }

        private void ui_btn_value_cbscr_Click(object sender, RoutedEventArgs e)
        {
            // The value is written back only when the picker closes with true; cancelling leaves
            // PCbscr unchanged.
            IfxSelectValueDialog selvaldialog = new IfxSelectValueDialog("CBSCR", DatFile.DatFileProperties.PCbscr);
            if (selvaldialog.ShowDialog() == true)
                DatFile.DatFileProperties.PCbscr = selvaldialog.ResultStringValue;
        }

        private void ui_btn_value_cbnut_Click(object sender, RoutedEventArgs e)
        {
            IfxSelectValueDialog selvaldialog = new IfxSelectValueDialog("CBNUT", DatFile.DatFileProperties.PCbnut);
            if (selvaldialog.ShowDialog() == true)
                DatFile.DatFileProperties.PCbnut = selvaldialog.ResultStringValue;
        }
    }
}
