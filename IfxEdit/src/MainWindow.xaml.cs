/*
 * Main editor window for IFX catalogs. On startup it loads ifx_catalogs.txt from the working
 * directory if present; a menu item can load another one. The catalog list is grouped by
 * CatalogType. Selecting a catalog fills the DAT file list, grouped by model group line, and
 * selecting a DAT file reads it lazily into a text document and a form view. Switching tabs
 * converts between the form data and the text document. The static MainCatalog and CurrentCatalog
 * hold the loaded state shared by the handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;
using IfxEdit.Ifx;
using Microsoft.Win32;

namespace IfxEdit
{
    public partial class MainWindow : Window
    {
        // Versionsinformation
        public static string Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Built once at type initialization; the loaded catalog file path is appended to it for
        /// the title.
        /// </summary>
        public static string IfxTitle = "IFX Editor " + Version + "    ";
        public static IfxMainCatalog MainCatalog = null;
        public static IfxCatalog CurrentCatalog = null;

        public MainWindow()
        {
            InitializeComponent();
            // Starts the background update check; the instance itself is not kept.
            new GTupdater();
            Title = IfxTitle;
            // Main-Catalog laden, im direkten Arbeitsverzeichnis suchen
            var catalogfile = Directory.GetCurrentDirectory() + "\\" + "ifx_catalogs.txt";
            if (File.Exists(catalogfile))
                InitWithCatalogfile(catalogfile);
        }

        // Main-Catalog mit einer Katalog-datei laden und initialisieren
        public void InitWithCatalogfile(string ifullfilename)
        {
            // ItemsSource is reset to null before Items.Clear, because WPF does not allow clearing
            // Items while an ItemsSource is set.
            ui_lbx_catalog.ItemsSource = null;
            ui_lbx_catalog.Items.Clear();
            // A fresh main catalog replaces the old one before it reads the file, so nothing from
            // the previous load survives.
            MainCatalog = new IfxMainCatalog();
            Title = IfxTitle + ifullfilename;
            MainCatalog.InitMainCatalog(ifullfilename);
            ICollectionView cvs = CollectionViewSource.GetDefaultView(MainCatalog.CatalogListView);
            cvs.GroupDescriptions.Add(new PropertyGroupDescription("CatalogType"));
            ui_lbx_cataloglist.ItemsSource = cvs;
            // Selecting index 0 raises SelectionChanged, which opens the first catalog through
            // SelectCatalog.
            ui_lbx_cataloglist.SelectedIndex = 0;
            ui_btn_opendir_cat.ToolTip = "Open " + MainCatalog.CatalogDir;
            ui_btn_opendir_dat.ToolTip = "Open " + MainCatalog.DataDir;
        }

        // Menu-Item Load Main-Catalog
        private void mnu_loadmaincatalog_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "IFX Main catalog|ifx_catalogs.txt";
            if (openFileDialog.ShowDialog() == true)
            {
                InitWithCatalogfile(openFileDialog.FileName);
            }
        }

        // Katalog auswählen, ListView mit den Datfiles aktualisieren
        private void SelectCatalog(IfxCatalog icatalog)
        {
            // A null catalog only resets the label and leaves the current lists and CurrentCatalog
            // as they were.
            if (icatalog != null)
                ui_lbl_catalog.Content = "Catalog: " + icatalog.Name;
            else
            {
                ui_lbl_catalog.Content = "Catalog";
                return;
            }
            CurrentCatalog = icatalog;
            ICollectionView cvDat = CollectionViewSource.GetDefaultView(icatalog.DatFiles);
            // GetDefaultView returns the same view each time for the same collection, so without
            // this Clear a catalog selected again would gain duplicate grouping.
            cvDat.GroupDescriptions.Clear();
            cvDat.GroupDescriptions.Add(new PropertyGroupDescription("DatFileGroup.ModelGroupLine"));
            ui_lbx_catalog.ItemsSource = cvDat;
            // The status label follows the catalog's StatusLine through a binding instead of a
            // copied value.
            ui_lbl_catalogstatus.DataContext = CurrentCatalog;
            ui_lbl_catalogstatus.SetBinding(ContentControl.ContentProperty, "StatusLine");
            // The text and form are blanked first, so no stale DAT file stays visible if the new
            // catalog has none.
            ui_rtx_datfiletext.Document = new FlowDocument();
            ui_tab_datform.Content = null;
            ui_lbx_catalog.SelectedIndex = 0;
        }

        // DatFile auswählen
        private void SelectDatFile(IfxDatFile idatfile)
        {
            // Null arrives when the DAT list is cleared or reset, and nothing changes then.
            if (idatfile == null) return;
            // falls Datei nicht existiert abbrechen
            if (!idatfile.Exists)
            {
                MessageBox.Show("File not exists!\n" + idatfile.Name + ".dat");
                return;
            }
            // Bezeichnung anzeigen
            ui_lbl_datfile.Content = "DAT-File: " + idatfile.Name;
            // Falls noch kein Dokument in der Datei, jetzt lesen
            if (idatfile.Document == null)
                idatfile.ReadDatFile();
            // falls DatFileView für datei noch nicht da, erstellen
            if (idatfile.DatFileView == null)
                idatfile.DatFileView = new IfxDatFileView(idatfile);
            // Dokument und Datfileview des Tabs setzen
            ui_rtx_datfiletext.DataContext = idatfile;
            ui_rtx_datfiletext.Document = idatfile.Document;
            ui_tab_datform.Content = idatfile.DatFileView;
        }

        // Listbox-Ereignise
        private void ui_lbx_cataloglist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A reset of the list raises this with no selected item, and that case is ignored.
            IfxCatalogListView select = (sender as ListBox).SelectedItem as IfxCatalogListView;
            if (select == null) return;
            SelectCatalog(select.IfxCat);
        }

        private void ui_lbx_catalog_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IfxDatFile select = (sender as ListBox).SelectedItem as IfxDatFile;
            SelectDatFile(select);
        }

        // Refresh Main-Catalog
        private void mnu_refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        private void RefreshAll()
        {
            if (MainCatalog == null) return;
            // The text is emptied before the reload, which then shows the first DAT file again.
            ui_rtx_datfiletext.Document = new FlowDocument();
            InitWithCatalogfile(MainCatalog.CurrentIfxMainCatalogFile);
        }

        private void ui_btn_datfile_save_Click(object sender, RoutedEventArgs e)
        {
            // Saves whichever DAT file is selected in the list; with no selection nothing happens.
            IfxDatFile select = ui_lbx_catalog.SelectedItem as IfxDatFile;
            if (select != null)
                select.SaveDatFile();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Console.WriteLine("TabControl_SelectionChanged");
            Console.WriteLine(sender.ToString());
            Console.WriteLine(e.Source.ToString()) ;

            // SelectionChanged also bubbles up from lists and controls inside the tabs, so only
            // events raised by a TabControl itself are handled.
            if (e.Source.GetType() != typeof(TabControl)) return;

            // erforderliche Objekte holen
            TabControl tabControl = sender as TabControl;
            if (tabControl != null)
            {
                TabItem tabI = tabControl.SelectedItem as TabItem;
                // A tab with no content means no DAT file has been opened yet.
                if (tabI.Content == null)
                    return;
                // This relies on the first tab holding the RichTextBox whose DataContext
                // SelectDatFile set.
                TabItem textTab = tabControl.Items[0] as TabItem;
                RichTextBox rtb = textTab.Content as RichTextBox;
                if (rtb.DataContext == null) return;
                IfxDatFile datFile = rtb.DataContext as IfxDatFile;
                // je nach Tab das Dokument aufbauen bzw. die Formulardaten ziehen 
                if (tabI.Header.ToString() == "DAT-File Text")
                {
                    // kurz warten, stimmt mit der eingabe nicht ganz
                    try
                    {
                        // Invoking an empty action at Background priority first lets queued
                        // dispatcher work of higher priority run, such as pending input in the
                        // form, before the document is rebuilt.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    }
                    catch(Exception) { }
                    // Saving writes the text document, so the save button is shown only while the
                    // text tab is active.
                    datFile.BuildDocumentFromFormsData();
                    ui_btn_datfile_save.Visibility = System.Windows.Visibility.Visible;
                    Console.WriteLine("Baue Dokument from Dat");
                }
                else
                {
                    // On leaving the text tab, the form view is refreshed from the document, so
                    // edits made in the text appear in the form.
                    datFile.BuildFormsDataFromDocument();
                    ui_btn_datfile_save.Visibility = System.Windows.Visibility.Collapsed;
                    Console.WriteLine("Baue Dat from Dokument");
                }
            }
        }
        
        // neue Datei zum Katalog
        private void CreateNewDatFile(IfxCatalog icat)
        {
            IfxDatFileNewWindow newwindow = new IfxDatFileNewWindow(icat);
            // The dialog result is ignored; in both cases the list moves to the catalog's last DAT
            // file, or to null if it has none.
            if (newwindow.ShowDialog() == true)
            {
            }
            Console.WriteLine("icat.BuildStatusLine()");
            ui_lbx_catalog.SelectedItem = icat.DatFiles.LastOrDefault();
            icat.BuildStatusLine();
            Console.WriteLine("After icat.BuildStatusLine()");
        }

        // Datei aus Katalog entfernen
        private void RemoveDatFileFromCatalog(IfxCatalog icat, IfxDatFile idatfile)
        {
            MessageBoxResult result = MessageBox.Show("Remove DatFile " + idatfile.Name + " from Catalog?", "Remove from Catalog ", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
                return;
            // The path is captured before the file is removed from the catalog.
            string filename = idatfile.FullFileName;
            icat.RemoveDatfile(idatfile);
            if (icat.DatFiles.Count != 0)
                ui_lbx_catalog.SelectedIndex = 0;
            else
            {
                ui_rtx_datfiletext.Document = new FlowDocument();
                ui_tab_datform.Content = null;
            }
            // The catalog is saved before the second prompt, so declining the file deletion still
            // leaves the entry removed from the catalog.
            icat.Save();
            icat.BuildStatusLine();

            result = MessageBox.Show("Delete DatFile " + idatfile.Name + ".dat from Filesystem?", "Delete from Filesystem ", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
                return;
            try
            {
                // A missing file is skipped quietly; failures such as a locked file only show a
                // message.
                if (File.Exists(filename))
                    File.Delete(filename);
            }
            catch (Exception) {
                MessageBox.Show("Can not delete DatFile " + idatfile.Name + ".dat from Filesystem?");
            }
        }

        private void StartExplorerWithPath(string path)
        {
            if (!Directory.Exists(path))
            {
                MessageBox.Show("Directory: " + path + " not exists!");
                return;
            }
            var proc = new Process();
            // Quoting keeps a path with spaces as one argument.
            proc.StartInfo.Arguments = "\"" + path + "\"";
            proc.StartInfo.FileName = "explorer.exe";
            proc.Start();
            // Dispose releases only the Process object; the started Explorer keeps running.
            proc.Dispose();
        }

        private void OpenFileWithNotepad(string fullpath)
        {
            if (!File.Exists(fullpath))
            {
                MessageBox.Show("File: " + fullpath + " not exists!");
                return;
            }
            var proc = new Process();
            // Quoted like the Explorer path, so paths with spaces open as one file.
            proc.StartInfo.Arguments = "\"" + fullpath + "\"";
            proc.StartInfo.FileName = "notepad.exe";
            proc.Start();
            proc.Dispose();
        }

        // Hyperlink klicken
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
        }

        private void ui_btn_add_catfile_Click(object sender, RoutedEventArgs e)
        {
            // Erst Schauen, ob ein Katalog ausgewählt ist.
            IfxCatalogListView catalog = ui_lbx_cataloglist.SelectedItem as IfxCatalogListView;
            if (catalog == null)
            {
                MessageBox.Show("First choose a catalog!");
                return;
            }
            CreateNewDatFile(catalog.IfxCat);
        }

        private void ui_btn_remove_catfile_Click(object sender, RoutedEventArgs e)
        {
            // Erst Schauen, ob ein Katalog ausgewählt ist.
            IfxDatFile select = ui_lbx_catalog.SelectedItem as IfxDatFile;
            // A selected DAT file is required; the catalog is taken from the catalog list's
            // current selection.
            IfxCatalogListView catalog = ui_lbx_cataloglist.SelectedItem as IfxCatalogListView;

            if (select == null)
            {
                MessageBox.Show("First choose a Dat-File!");
                return;
            }
            RemoveDatFileFromCatalog(catalog.IfxCat, select);
        }

        // Close Programm
        private void mnu_exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // About Dialog
        private void mnu_about_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            // The dialog result is not used.
            if (aboutWindow.ShowDialog() == true)
            {
            }
        }

        private void ui_btn_select_catfile_Click(object sender, RoutedEventArgs e)
        {
            IfxSelectDatFileDialog selectdialog = new IfxSelectDatFileDialog();
            if (selectdialog.ShowDialog() == true)
            {

            }
        }

        private void ui_btn_opendir_cat_Click(object sender, RoutedEventArgs e)
        {
            // Both directory buttons do nothing until a main catalog has been loaded.
            if (MainCatalog == null) return;
            StartExplorerWithPath(MainCatalog.CatalogDir);
        }

        private void ui_btn_opendir_dat_Click(object sender, RoutedEventArgs e)
        {
            if (MainCatalog == null) return;
            StartExplorerWithPath(MainCatalog.DataDir);
        }

        private void ui_btn_edit_catfile_Click(object sender, RoutedEventArgs e)
        {
            // CurrentCatalog is set only once a catalog has been selected, so before that the
            // button does nothing.
            if (CurrentCatalog == null) return;
            OpenFileWithNotepad(CurrentCatalog.FullFileName);
        }

    }
}
