/*
 * Dialog that adds one existing .dat file from the catalog's data folder to the current catalog.
 * The Open button runs OpenDatFile, which checks the chosen file's folder and rejects names
 * already in the catalog. It then reads the model type and fills the group combo box through
 * ListGroup, leaving the file name in ui_txt_file. Accept runs AddSelectedDatfile, which rebuilds
 * the full path from that text and DataDir, adds an IfxDatFile with the selected group and saves
 * the catalog. DataDir comes from MainWindow.MainCatalog, while files are added to
 * MainWindow.CurrentCatalog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// Interaction logic for IfxSelectDatFileDialog.xaml
    /// </summary>
    public partial class IfxSelectDatFileDialog : Window
    {

        #region Properties

        private ObservableCollection<string> listgroup = new ObservableCollection<string>();

        public ObservableCollection<string> ListGroup { get => listgroup; set => listgroup = value; }

        #endregion Properties

        #region Constructors

        public IfxSelectDatFileDialog()
        {
            InitializeComponent();
            // The binding is set once to the current collection, so BuildGroupListSelection
            // refills it in place; a collection assigned later through ListGroup would not reach
            // the combo box.
            ui_cbx_smodeltypegroup.ItemsSource = ListGroup;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Each failed check shows a message and returns before the type, group list and file text
        /// are touched, so a later Accept still uses the earlier selection, if there is one.
        /// </summary>
        public void OpenDatFile()
        {
            var openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            openFileDialog1.Filter = "IFX DatFile" + "|*.dat";
            openFileDialog1.InitialDirectory = MainWindow.MainCatalog.DataDir;
            if (openFileDialog1.ShowDialog() == true)
            {
                // File names are appended straight onto DataDir elsewhere, so DataDir ends in a
                // separator. A trailing backslash is added here so the test compares like with
                // like. Files in subfolders of DataDir do not pass, as the catalog names files
                // directly in DataDir.
                string filepath = System.IO.Path.GetDirectoryName(openFileDialog1.FileName) + @"\";
                if (!filepath.Equals(MainWindow.MainCatalog.DataDir, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageBox.Show("You should only select a DatFile from the folder: " + MainWindow.MainCatalog.DataDir);
                    return;
                }
                // The file name without extension. The duplicate check below uses ==, so it is
                // case-sensitive.
                string name = System.IO.Path.GetFileNameWithoutExtension(openFileDialog1.FileName);
                foreach (IfxDatFile df in MainWindow.CurrentCatalog.DatFiles)
                {
                    if (name == df.Name)
                    {
                        MessageBox.Show("The selected DatFile: " + name + " is already in the catalog!");
                        return;
                    }
                }
                IfxModelType im;
                // The model type decides which catalog group list is offered.
                im = GetModelTypeFromFile(openFileDialog1.FileName);
                if(im == IfxModelType.UNKNOWN)
                {
                    MessageBox.Show("The model type cannot be determined!");
                    return;
                }
                // BuildGroupListSelection must run before the index is set, as it clears and
                // refills the combo box items.
                ui_tbx_modeltype.Text = im.ToString();
                BuildGroupListSelection(im);
                ui_cbx_smodeltypegroup.SelectedIndex = 0;
                // Shows the name with its extension; AddSelectedDatfile strips the extension and
                // appends .dat again.
                ui_txt_file.Text = System.IO.Path.GetFileName(openFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Returns false with a message and adds nothing when no file is named or the file is not
        /// found in DataDir. On success, the catalog is saved right after the new entry is added.
        /// </summary>
        private bool AddSelectedDatfile()
        {
            // The extension is removed in any case, as the open filter matches it. Empty text
            // means no file was chosen.
            string filename = System.IO.Path.GetFileNameWithoutExtension(ui_txt_file.Text);
            if (filename.Length < 1)
            {
                MessageBox.Show("Select a DatFile.");
                return false;
            }
            string ifullname = MainWindow.MainCatalog.DataDir + filename + ".dat";
            if(!File.Exists(ifullname))
            {
                MessageBox.Show("Missing  DatFile : " + ifullname);
                return false;
            }

            // Items are ModelGroupLine strings from ListGroup; the as-cast gives null when nothing
            // is selected.
            string group = ui_cbx_smodeltypegroup.SelectedItem as string;
            IfxDatFileGroup dfg = MainWindow.CurrentCatalog.GetDatFileGroup(group);
            MainWindow.CurrentCatalog.DatFiles.Add(new IfxDatFile(ifullname, dfg));
            MainWindow.CurrentCatalog.Save();
            return true;
        }

        /// <summary>
        /// Streams the lines through File.ReadLines and leaves the parsing to
        /// IfxDatFile.GetModelTypeFromLines, passing UNKNOWN as its second argument.
        /// </summary>
        private IfxModelType GetModelTypeFromFile(string ifullname)
        {
            return IfxDatFile.GetModelTypeFromLines(File.ReadLines(ifullname), IfxModelType.UNKNOWN);
        }

        /// <summary>
        /// Fills ListGroup with the ModelGroupLine of each catalog group of the given type. UNKNOWN
        /// has no case and leaves the list empty, but OpenDatFile returns before calling this with
        /// UNKNOWN.
        /// </summary>
        private void BuildGroupListSelection(IfxModelType imodeltype)
        {
            IfxCatalog cat = MainWindow.CurrentCatalog;
            ListGroup.Clear();
            switch (imodeltype)
            {
                case IfxModelType.SCREW:
                    foreach (IfxDatFileGroup df in cat.ScrewGroups)
                    {
                        ListGroup.Add(df.ModelGroupLine);
                    }
                    break;
                case IfxModelType.WASHER:
                    foreach (IfxDatFileGroup df in cat.WasherGroups)
                    {
                        ListGroup.Add(df.ModelGroupLine);
                    }
                    break;
                case IfxModelType.NUT:
                    foreach (IfxDatFileGroup df in cat.NutGroups)
                    {
                        ListGroup.Add(df.ModelGroupLine);
                    }
                    break;
                case IfxModelType.INSERT:
                    foreach (IfxDatFileGroup df in cat.InsertGroups)
                    {
                        ListGroup.Add(df.ModelGroupLine);
                    }
                    break;
                case IfxModelType.PIN:
                    foreach (IfxDatFileGroup df in cat.PinGroups)
                    {
                        ListGroup.Add(df.ModelGroupLine);
                    }
                    break;
            }
        }
        #endregion Methods

        #region Event handler

        private void ui_btn_file_open_Click(object sender, RoutedEventArgs e)
        {
            OpenDatFile();
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it; false reports that
        /// nothing was added.
        /// </summary>
        private void ui_btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ui_btn_accept_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open when nothing was added.
            if (AddSelectedDatfile())
                DialogResult = true;
        }

        #endregion Event handler

    }
}
