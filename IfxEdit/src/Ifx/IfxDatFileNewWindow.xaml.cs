/*
 * Lets the user create a new dat file in a catalog by choosing a model type, a sub-type icon and a
 * group, then writing an embedded template resource into the catalog's data directory. Choosing a
 * model-type image calls SelectForModelType. That method shows only the sub-type icons whose path
 * contains the type word, selects the first of them and rebuilds the group list from the catalog's
 * matching group collection. The create button reads the typed name and both selections, writes
 * the template named after the chosen icon, registers the file with the catalog and saves the
 * catalog.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// Interaction logic for IfxDatFileNewWindow.xaml
    /// </summary>
    public partial class IfxDatFileNewWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The catalog is both the window's DataContext and the source of the group lists, the data
        /// directory, the group lookup and the save call.
        /// </summary>
        public IfxCatalog IfxCatalog { get; set; }

        //List to fill combobox with images for smodeltype
        private ObservableCollection<SubTypeIcon> listsubtype = new ObservableCollection<SubTypeIcon>();
        /// <summary>
        /// Sub-type icons shown in the sub-type combobox. Replacing the whole collection raises
        /// PropertyChanged. Adding or changing items reaches the combobox through the collection's
        /// own notifications.
        /// </summary>
        public ObservableCollection<SubTypeIcon> ListSubType
        {
            get { return listsubtype; }
            set
            {
                listsubtype = value;
                NotifyPropertyChanged();
            }
        }

        //List to fill combobox with group names
        private ObservableCollection<string> listgroup = new ObservableCollection<string>();
        /// <summary>
        /// Group lines for the group combobox. The list is cleared and refilled in place rather
        /// than replaced, so the combobox bound to it in the constructor keeps seeing the current
        /// entries. Its setter raises no notification.
        /// </summary>
        public ObservableCollection<string> ListGroup
        {
            get { return listgroup; }
            set { listgroup = value; }
        }

        public IfxDatFileNewWindow(IfxCatalog icat)
        {
            InitializeComponent();
            IfxCatalog = icat;
            DataContext = icat;
            Title = "Create a new Dat File in Catalog: " + IfxCatalog.Name;
            InitSubModelSelection();
            // The icons are filled before binding. Index 0 selects the first screw icon, which
            // matches the screw group list built next, so the window opens consistent for the
            // screw type.
            ui_cbx_smodeltype.ItemsSource = ListSubType;
            ui_cbx_smodeltype.SelectedIndex = 0;
            BuildGroupListSelection(IfxModelType.SCREW);
            ui_cbx_smodeltypegroup.ItemsSource = ListGroup;
            ui_cbx_smodeltypegroup.SelectedIndex = 0;
        }

        /// <summary>
        /// Replaces the group list with the ModelGroupLine of each group in the catalog collection
        /// for the given type. UNKNOWN or any other unlisted value leaves the list empty. With no
        /// catalog it returns before clearing, so the old entries stay.
        /// </summary>
        private void BuildGroupListSelection(IfxModelType imodeltype)
        {
            if (IfxCatalog == null) return;
            ListGroup.Clear();
            switch (imodeltype)
            {
                case IfxModelType.SCREW:
                    foreach (IfxDatFileGroup s in IfxCatalog.ScrewGroups)
                    {
                        ListGroup.Add(s.ModelGroupLine);
                    }
                    break;
                case IfxModelType.WASHER:
                    foreach (IfxDatFileGroup w in IfxCatalog.WasherGroups)
                    {
                        ListGroup.Add(w.ModelGroupLine);
                    }
                    break;
                case IfxModelType.NUT:
                    foreach (IfxDatFileGroup n in IfxCatalog.NutGroups)
                    {
                        ListGroup.Add(n.ModelGroupLine);
                    }
                    break;
                case IfxModelType.INSERT:
                    foreach (IfxDatFileGroup i in IfxCatalog.InsertGroups)
                    {
                        ListGroup.Add(i.ModelGroupLine);
                    }
                    break;
                case IfxModelType.PIN:
                    foreach (IfxDatFileGroup p in IfxCatalog.PinGroups)
                    {
                        ListGroup.Add(p.ModelGroupLine);
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills a fixed list of 33 sub-type icons, grouped by model type. Only the 12 screw icons
        /// start visible, matching the screw default set in the constructor. Each name ends in
        /// "_detail.gif", which CreateNewDatfile strips to get the template resource key, so a new
        /// entry needs a resource with that stem.
        /// </summary>
        private void InitSubModelSelection()
        {
            ListSubType.Clear();
            ListSubType.Add(new SubTypeIcon("img/screw_01_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_02_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_03_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_20_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_21_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_40_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_41_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_60_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_61_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_81_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_82_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/screw_99_detail.gif", "Visible"));
            ListSubType.Add(new SubTypeIcon("img/washer_01_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/washer_02_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/washer_03_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/washer_04_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/washer_20_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/washer_40_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_01_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_02_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_20_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_21_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_50_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_51_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_52_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_60_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_62_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_80_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/nut_99_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/pin_01_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/pin_02_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/insert_01_detail.gif", "Collapsed"));
            ListSubType.Add(new SubTypeIcon("img/insert_02_detail.gif", "Collapsed"));
        }

        private void SelectForModelType(string itype)
        {
            Console.WriteLine("SelectForModelType:" + itype);
            foreach (SubTypeIcon s in ListSubType)
            {
                // Every icon is collapsed first, so afterwards exactly those whose path contains
                // the type word are visible, e.g. "washer" leaves indices 12 to 17 visible.
                s.Visibility = "Collapsed";
                if (s.ImgSource.Contains(itype)) s.Visibility = "Visible";
            }
            //Select the first Item.
            int c = 0;
            // Counts positions up to the first visible icon and selects it. For "washer", the 12
            // screw icons come first, so c ends at 12.
            foreach (SubTypeIcon s in ListSubType)
            {
                if (s.Visibility == "Visible")
                {
                    Console.WriteLine("ui_cbx_smodeltype == null:1");
                    // If the sub-type combobox does not exist yet, the method returns here, and
                    // the group list below is not rebuilt.
                    if (ui_cbx_smodeltype == null) return;
                    Console.WriteLine("ui_cbx_smodeltype == null:2");
                    ui_cbx_smodeltype.SelectedIndex = c;
                    break;
                }
                c += 1;
            }
            // Maps the type word to the model type whose groups fill the list. A word not listed
            // here leaves the groups unchanged.
            if (itype == "screw") BuildGroupListSelection(IfxModelType.SCREW);
            if (itype == "washer") BuildGroupListSelection(IfxModelType.WASHER);
            if (itype == "nut") BuildGroupListSelection(IfxModelType.NUT);
            if (itype == "pin") BuildGroupListSelection(IfxModelType.PIN);
            if (itype == "insert") BuildGroupListSelection(IfxModelType.INSERT);
            if (ui_cbx_smodeltypegroup != null) ui_cbx_smodeltypegroup.SelectedIndex = 0;
        }



        /// <summary>
        /// Turns the chosen model-type image into a type word by testing its source path for
        /// "screw", "washer", "nut", "pin" and "insert" in that order, so the first word found
        /// wins. A path containing none of them changes nothing.
        /// </summary>
        private void ui_cbx_modeltype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Image img = ui_cbx_modeltype.SelectedItem as Image;
            if (img.Source.ToString().Contains("screw"))
            {
                SelectForModelType("screw");
            }
            else if (img.Source.ToString().Contains("washer"))
            {
                SelectForModelType("washer");
            }
            else if (img.Source.ToString().Contains("nut"))
            {
                SelectForModelType("nut");
            }
            else if (img.Source.ToString().Contains("pin"))
            {
                SelectForModelType("pin");
            }
            else if (img.Source.ToString().Contains("insert"))
            {
                SelectForModelType("insert");
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the caller's member name, which CallerMemberName fills in,
        /// so ListSubType's setter reports "ListSubType".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void CreateNewDatfile()
        {
            //Fullfilename
            string newfilename = ui_tbx_newdatfilename.Text.Replace(".dat", "");
            // Every ".dat" in the typed text is removed and exactly one is appended, so "m8.dat"
            // and "m8" both give "m8.dat". Text that is empty once ".dat" is removed is rejected.
            if (newfilename.Length < 1)
            {
                MessageBox.Show("Enter a new datafile name.");
                return;
            }
            newfilename = newfilename + ".dat";
            // The path is plain concatenation, so DataDir must already end with a separator. An
            // existing file with this name is never overwritten.
            string newfullfilename = IfxCatalog.DataDir + newfilename;
            if (File.Exists(newfullfilename))
            {
                MessageBox.Show("A dat file with the name - " + newfilename + " - already exists!");
                return;
            }

            //SubType
            SubTypeIcon s = ui_cbx_smodeltype.SelectedItem as SubTypeIcon;
            if (s == null)
            {
                MessageBox.Show("img == null");
                return;
            }
            // The template key is the icon's file name without the "_detail.gif" suffix, e.g.
            // "img/nut_50_detail.gif" gives "nut_50". That key is looked up as an embedded
            // resource.
            string stype = s.ImgSource.Substring(s.ImgSource.LastIndexOf("/") + 1);
            stype = stype.Replace("_detail.gif", "");

            // The selected group line is turned back into its group object by the catalog, and the
            // new file is added under that group.
            string ssubtype = ui_cbx_smodeltypegroup.SelectedItem as string;
            IfxDatFileGroup dfg = IfxCatalog.GetDatFileGroup(ssubtype);

            File.WriteAllBytes(newfullfilename, Properties.Resources.ResourceManager.GetObject(stype) as byte[]);
            // The file is registered with the catalog only when it is on disk after the write. The
            // catalog is saved either way.
            if (File.Exists(newfullfilename))
            {
                IfxCatalog.AddDatfile(newfullfilename, dfg);
            }
            IfxCatalog.Save();
        }

        private void ui_btn_createnewdatfile_Click(object sender, RoutedEventArgs e)
        {
            CreateNewDatfile();
        }
    }
}
