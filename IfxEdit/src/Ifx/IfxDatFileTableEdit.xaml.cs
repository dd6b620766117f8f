/*
 * Fills an Ifx dat file's data table from a Creo family table (.ptd). The window shows the dat
 * table and loads a family table chosen by dialog or by drop. It keeps one ColumnMapping per dat
 * column, and each mapping's FamColumn is picked from FamColumns: the family table's column names
 * plus AutoString and AutoPitch pseudo entries. CreateNewDatLines resolves each mapping to a
 * family column index, rebuilds all dat rows from the family rows, then fills pitch and string
 * values computed from the DN column. Mappings can be saved to a .mapp file next to the dat file
 * and reloaded from it by position.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using IfxEdit.Creo;
using Microsoft.Win32;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// The Edit-Dialog for an Ifx-Datfile Data-Table
    /// Imports a family table of a creo tool set and synchronize to dat table data
    /// </summary>
    public partial class IfxDatFileTableEdit : Window , INotifyPropertyChanged
    {
        //Properties------------------------------------------------
        private CreoFamTab famtab = new CreoFamTab();
        /// <summary>
        /// Reader for the .ptd file; LoadFamTabFile refills its FamTabTable, which feeds the family
        /// grid and row creation.
        /// </summary>
        public CreoFamTab FamTab { get => famtab; set => famtab = value; }

        private IfxDatFile datfile = null;
        /// <summary>
        /// Edited in place: its DatFileTable.DatFileTable is the same table object the caller
        /// holds, so row changes made here reach the caller's IfxDatFile directly.
        /// </summary>
        public IfxDatFile DatFile { get => datfile; set => datfile = value; }

        /// <summary>
        /// Receives two columns in InitMappingTable; the mappings themselves are held in
        /// ColumnsMapping.
        /// </summary>
        private DataTable maptable = new DataTable();
        public DataTable MapTable {
            get => maptable;
            set => maptable = value;
        }
        /// <summary>
        /// One entry per dat table column, in column order. Row creation fills the column of entry
        /// 0 from the family row's first cell rather than from the mapping.
        /// </summary>
        private ObservableCollection<ColumnMapping> columnsmapping = new ObservableCollection<ColumnMapping>();
        public ObservableCollection<ColumnMapping> ColumnsMapping
        {
            get => columnsmapping;
            set
            {
                columnsmapping = value;
                NotifyPropertyChanged(nameof(ColumnsMapping));
            }
        }

        /// <summary>
        /// Choices for FamColumn: the family table's column names followed by pseudo entries such
        /// as "AutoPitch\nMetricStd". The part after the newline selects which generator fills the
        /// column.
        /// </summary>
        private ObservableCollection<string> famcolumns = new ObservableCollection<string>();
        public ObservableCollection<string> FamColumns
        {
            get => famcolumns;
            set
            {
                famcolumns = value;
                NotifyPropertyChanged(nameof(FamColumns));
            }
        }

        //-----------METRIC------------------------------------------//
        public Dictionary<String, String> PitchMetricStd = new Dictionary<string, string>()
        {
            { "1", "0.25"},{"1.1", "0.25"},{"1.2", "0.25"},{"1.4", "0.3"},{"1.6", "0.35"},{"1.8", "0.35"},
            { "2", "0.4"},{"2.2", "0.45"},{"2.5", "0.45"},{"3", "0.5"},{"3.5", "0.6"},{"4", "0.7"},
            { "4.5", "0.75"},{"5", "0.8"},{"6", "1"},{"7", "1"},{"8", "1.25"},{"9", "1.25"},
            { "10", "1.5"},{"11", "1.5"},{"12", "1.75"},{"14", "2"},{"16", "2"},{"18", "2.5"},
            { "20", "2.5"},{"22", "2.5"},{"24", "3"},{"27", "3"},{"30", "3.5"},{"33", "3.5"},
            { "36", "4"},{"39", "4"},{"42", "4.5"},{"45", "4.5"},{"48", "5"},{"52", "5"},
            { "56", "5.5"},{"60", "5.5"},{"64", "6"},{"68", "6"},{"70",  "6"},{"72", "6"},
            { "75", "6"},{"76",  "6"},{"78", "6"},{"80",  "6"},{ "82", "6"},{"85", "6"},
            { "90", "6"},{"95", "6"},{"100","6"},{"105", "6"},{"110","6"},{"115", "6"},
            { "120","6"},{"125", "8"},{"130","8"},{"135", "8"},{"140","8"},{"145", "8"},
            { "150","8"},{"155", "8"},{"160","8"},{"165", "8"},{"170","8"},{"175", "8"},
            { "180","8"},{"185", "8"},{"190","8"},{"195", "8"},{"200","8"},
            { "205","8"},{"210", "8"},{"215","8"},{"220", "8"},{"225","8"},{"230", "8"},
            { "235","8"},{"240", "8"},{"245","8"},{"250", "8"},{"255","8"},{"260", "8"},
            { "265","8"},{"270", "8"},{"275","8"},{"280", "8"},{"285","8"},
            { "290","8"},{"295", "8"},{"300","8" }
        };
        //-----------INCH------------------------------------------//
        public Dictionary<String, String> PitchInchUnc = new Dictionary<string, string>()
        {
            { "0.073", "64"},{"0.086", "56"},{"0.099", "48"},{"0.112", "40"},{"0.125", "40"},{"0.138", "32"},{"0.164", "32"},
            { "0.19", "24"},{"0.216", "24"},{"0.25", "20"},{"0.3125", "18"},{"0.375", "16"},{"0.4375", "14"},{"0.5", "13"},{"0.5625", "12"},{"0.625", "11"},{"0.75", "10"},
            { "0.875", "9"},{"1", "8"},{"1.125", "7"},{"1.25", "7"},{"1.5", "6"}
        };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only builds the UI; DatFile stays null, so the mapping and table features need the other
        /// constructor.
        /// </summary>
        public IfxDatFileTableEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor IfxDatFileTableEdit
        /// </summary>
        public IfxDatFileTableEdit(IfxDatFile idatfile)
        {
            InitializeComponent();
            // The window is its own DataContext so XAML bindings to ColumnsMapping and FamColumns
            // resolve against these properties.
            this.DataContext = this;
            DatFile = idatfile;
            // The grid shows the live dat table, so rows rebuilt by CreateNewDatLines or cleared
            // by the delete button appear without rebinding.
            ui_dgr_dattable.ItemsSource = DatFile.DatFileTable.DatFileTable.DefaultView;
            InitMappingTable(); 
            Console.WriteLine("DataContext: " + this.DataContext);
            Console.WriteLine("IfxDatFileTableEdit Init Ready");
            // The combo box column is given FamColumns itself; since it is an
            // ObservableCollection, the later Clear and Add calls in LoadFamTabFile show up in the
            // choices.
            ui_dgr_cbx.ItemsSource = FamColumns;   
        }

        private void InitMappingTable()
        {
            MapTable.Columns.Add("DatTableColumns");
            MapTable.Columns.Add("FamTableColumns");
            int i = 0;
            // Dat column names hold a newline between two parts, shown here as " | ". For example
            // "P\nP" becomes "P | P", the form CreateNewDatLines compares against. The counter
            // stores each column's position as DId.
            foreach (DataColumn col in DatFile.DatFileTable.DatFileTable.Columns)
            {
                ColumnsMapping.Add(new ColumnMapping(col.ColumnName.Replace("\n", " | "), i));
                i++;
            }
        }

        /// <summary>
        /// Loads a Creo Family-Tab-Table-file from filesystem
        /// </summary>
        private void OpenFamTabFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Creo Family Table|*.ptd"
            };
            // ShowDialog returns a nullable bool; only an explicit true loads the file.
            if (openFileDialog.ShowDialog() == true)
            {
                ui_txt_file1.Text = openFileDialog.FileName;
                LoadFamTabFile(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Loads a family table file into the family grid and the mapping choices. Open and View both
        /// come here.
        /// </summary>
        private void LoadFamTabFile(string ifullfilename)
        {
            // Cleared first so a reload does not keep the previous table's names; the FamColumn
            // text already chosen in each mapping is not reset.
            FamColumns.Clear();
            FamTab.ReadFamTabFile(ifullfilename);
            foreach (DataColumn col in FamTab.FamTabTable.Columns)
            {
                FamColumns.Add(col.ColumnName);
            }

            //Add AutoStrings::-------------------------
            string modeltype = DatFile.DatFileProperties.Model;
            // The text after the newline in a pseudo entry is read back by CreateNewDatLines
            // through Split('\n')[1], so it must match the values SetStringValues and
            // SetPitchValues test. AutoString is offered only for screws in MM units.
            if (modeltype == "screw")
            {
                Console.WriteLine("Add AutoStrings");
                if (DatFile.DatFileProperties.PUnit == "MM")
                {
                    FamColumns.Add("AutoString\nM<DN>");
                    FamColumns.Add("AutoString\nM<DN>x<P>");
                }   
            }

            //Add AutoPitch-Column::-------------------------
            Console.WriteLine("Check for Autopitch: " + modeltype);
            // AutoPitch is offered for screw, nut and insert models; MM selects the metric table
            // and any other PUnit value selects the inch table.
            if ((modeltype == "screw")||(modeltype == "nut")||(modeltype == "insert"))
            {
                Console.WriteLine("Add Autopitch");
                if (DatFile.DatFileProperties.PUnit == "MM")
                    FamColumns.Add("AutoPitch\nMetricStd");
                else
                    FamColumns.Add("AutoPitch\nInchUnc");
            }
            ui_dgr_famtable.ItemsSource = FamTab.FamTabTable.DefaultView;
            Console.WriteLine("OpenFamTabFile Ready");

            //PreselectMapTable---------------
            PreselectMapTable();
        }

        /// <summary>
        /// Defaults the first mapping to the first family column; needs at least one entry in both
        /// collections.
        /// </summary>
        private void PreselectMapTable()
        {
            ColumnsMapping[0].FamColumn = FamColumns[0];
        }

        /// <summary>
        /// Open Family-Tab-File Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_btn_file1_open_Click(object sender, RoutedEventArgs e)
        {
            OpenFamTabFile();
        }

        /// <summary>
        /// Text changed in Family-Datafile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_txt_file1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows the View button once the box holds a path, whether it was chosen or dropped;
            // View then loads that path through LoadFamTabFile.
            ui_btn_file1_view.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Drag Over for file drop in Family-Datafile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_txt_file1_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Marking the drag-over as handled stops the TextBox from rejecting the file drag
            // itself, so file drops reach ui_txt_file1_Drop.
            e.Handled = true;
        }

        /// <summary>
        /// File Drop for Family-Datafile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_txt_file1_Drop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is used. Setting Text raises TextChanged, which shows
            // the View button, but the file is not loaded until View is clicked.
            var filenames = e.Data.GetData(DataFormats.FileDrop);
            var item = sender as TextBox;
            if (item != null)
            {
                item.Text = string.Format("{0}", ((string[])filenames)[0]);
            }
        }

        /// <summary>
        /// Clears Ifx-Dat-Data-Table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_btn_delete_table_lines_Click(object sender, RoutedEventArgs e)
        {
            // Removes every row of the shared dat table; InstanceCount is not changed here.
            DatFile.DatFileTable.DatFileTable.Rows.Clear();
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed; the callers in
        /// this class pass nameof explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Creates the data-dat-lines corresponding with fam-tab maps
        /// </summary>
        private void CreateNewDatLines()
        {
            //Prerequesste Checkups------------------------------
            foreach (ColumnMapping cm in ColumnsMapping)
            {
                // An empty mapping aborts before the dat table is touched, so the existing rows
                // survive a refused attempt.
                if (cm.FamColumn == "")
                {
                    MessageBox.Show("Not all family table columns are assigned");
                    return;
                }
            }

            //Find and set column ids
            SetMappingIds();

            //Set _Name for instance to index 0----------------
            foreach (ColumnMapping cm in ColumnsMapping)
            {
                // If any dat column is named "SYMBOL | INSTANCE", the first mapping is set to the
                // family column "_Name" at index 0, whichever mapping matched.
                if (cm.DatColumn == "SYMBOL | INSTANCE")
                {
                    ColumnsMapping[0].FamColumn = "_Name";
                    ColumnsMapping[0].FId = 0;
                }
            }

            //------------------------------------------
            //Core Part --> Add rows etc.::::::::::::::
            //------------------------------------------
            DatFile.DatFileTable.DatFileTable.Rows.Clear();
            // Each output row is built as one tab-joined string and split again for Rows.Add, one
            // field per mapping.
            string insline = "";
            string insitem = "";
            int hcount = 0;
            bool autopitch = false;
            bool autostring = false;
            string pitchtype = "";
            string stringtype = "";

            foreach (DataRow frow in FamTab.FamTabTable.Rows)
            {
                Console.WriteLine("Check for Autopitch in Maptable ");
                // The flags depend only on ColumnsMapping, so they come out the same for every
                // row. If several mappings hold the same kind of pseudo entry, the last one
                // decides the type.
                foreach (ColumnMapping cm in ColumnsMapping)
                {
                    if (cm.FamColumn.Contains("AutoPitch"))
                    {
                        autopitch = true;
                        pitchtype = cm.FamColumn.Split('\n')[1];
                    }
                    if (cm.FamColumn.Contains("AutoString"))
                    {
                        autostring = true;
                        stringtype = cm.FamColumn.Split('\n')[1];
                    }
                        

                }
                Console.WriteLine("Autopitch: " + autopitch.ToString());

                // hcount is zero only for the first family row, which is skipped as the header;
                // each later row becomes one dat row.
                if (hcount == 0) //don`t add first row from fam table --> its the header row
                    hcount++;
                else
                {
                    // The first family cell always fills the first dat column, which is why
                    // mapping 0 is skipped below.
                    insline = frow.ItemArray[0].ToString();

                    foreach (ColumnMapping cm in ColumnsMapping.Skip(1))
                    {
                        // P and STRING columns get the placeholder -1 when the matching auto entry
                        // is mapped; SetPitchValues and SetStringValues overwrite it after all
                        // rows exist.
                        if ((cm.DatColumn == "P | P")&&autopitch)
                        {
                            insitem = "-1"; 
                        }
                        else
                        {
                            if ((cm.DatColumn == "STRING | STRING")&&(autostring))
                            {
                                insitem = "-1";
                            }
                            else
                            {
                                // Trailing zeros are removed in two steps. "6.000" loses ".000"
                                // through the regex and becomes "6". "12.500" does not match,
                                // because non-zero digits follow the dot, so the TrimEnd below
                                // makes it "12.5". A value without a dot, such as "10", keeps its
                                // zeros because IndexOf returns -1.
                                insitem = Regex.Replace(frow.ItemArray[cm.FId].ToString(), "[.]0+$", "");
                            }

                        }
                        if (insitem.IndexOf(".") > 0)
                            insitem = insitem.TrimEnd('0');
                        insline += "\t" + insitem;
                    }
                    DatFile.DatFileTable.DatFileTable.Rows.Add(insline.Split('\t'));
                    hcount++;
                }
            }


            //Special: -------------------------------
            //Check On Autopitch::::::::::::::::::::::: 
            //-------------------------------
            if (autopitch) SetPitchValues(pitchtype);
            // Strings are built after pitches so the M<DN>x<P> form reads the filled pitch. For DN
            // 8 with MetricStd, P becomes 1.25 and STRING becomes "M8x1.25".
            if (autostring) SetStringValues(stringtype);

            //-------------------------------
            DatFile.DatFileTable.InstanceCount = DatFile.DatFileTable.DatFileTable.Rows.Count.ToString();
        }

        /// <summary>
        /// Builds STRING from the row's DN and, for any type other than "M&lt;DN&gt;", its P. DN 6
        /// gives "M6", or "M6x1" when P is 1. Column names here use the raw newline form, not the "
        /// | " display form.
        /// </summary>
        private void SetStringValues(string istringtype)
        {
            if (istringtype == "M<DN>")
            {
                foreach (DataRow cr in DatFile.DatFileTable.DatFileTable.Rows)
                {
                    cr["STRING\nSTRING"] = "M" + cr["DN\nDN"]?.ToString();
                }

            }
            else
            {
                foreach (DataRow cr in DatFile.DatFileTable.DatFileTable.Rows)
                {
                    cr["STRING\nSTRING"] = "M" + cr["DN\nDN"]?.ToString()+"x"+ cr["P\nP"]?.ToString();
                }

            }
        }

        /// <summary>
        /// Looks up each row's DN text as an exact dictionary key and writes the pitch into P; with
        /// InchUnc, DN "0.5" gives "13". Rows whose DN is not a key keep the -1 placeholder.
        /// </summary>
        private void SetPitchValues(string ipitchtype)
        {
            Dictionary<string, string> pitchset = null;
            if (ipitchtype == "MetricStd")
            {
                pitchset = PitchMetricStd;
            }
            if (ipitchtype == "InchUnc")
            {
                pitchset = PitchInchUnc;
            }

            foreach (DataRow cr in DatFile.DatFileTable.DatFileTable.Rows)
            {
                if (pitchset.TryGetValue(cr["DN\nDN"].ToString(), out string pitchval))
                    cr["P\nP"] = pitchval;
            }

        }

        /// <summary>
        /// Resolves each FamColumn name to its index in FamTabTable. Pseudo entries are not real
        /// columns, so their FId becomes -1; for the P and STRING columns, CreateNewDatLines then
        /// writes placeholders instead of reading that index.
        /// </summary>
        private void SetMappingIds()
        {
            foreach (ColumnMapping cm in ColumnsMapping)
            {
                cm.FId = FamTab.FamTabTable.Columns.IndexOf(cm.FamColumn);
                Console.WriteLine("SetMappingIds:" + cm.FamColumn + "|" + cm.FId);
            }
            NotifyPropertyChanged(nameof(SetMappingIds));
        }

        /// <summary>
        /// Writes one "DatColumn,FamColumn" line per mapping, with newlines stored as ';', for
        /// example "P | P,AutoPitch;MetricStd". Nothing is written if any mapping is empty.
        /// </summary>
        private void SaveMappingTable()
        {
            List<string> line = new List<string>();
            string mappingfilename = DatFile.FullFileName;
            // The extension of the file name becomes ".mapp", for example "m6.dat" becomes
            // "m6.mapp".
            mappingfilename = Path.ChangeExtension(mappingfilename, ".mapp");

            foreach (ColumnMapping cm in ColumnsMapping)
            {
                if (cm.FamColumn == "")
                {
                    MessageBox.Show("Not all family table columns are assigned");
                    return;
                }
            }
            foreach (ColumnMapping cm in ColumnsMapping)
            {
                line.Add(cm.DatColumn + "," + cm.FamColumn.Replace("\n", ";"));
            }

            File.WriteAllLines(mappingfilename, line.ToArray());
        }

        /// <summary>
        /// Restores FamColumn values by position: line i goes to mapping i, and the text before the
        /// comma is ignored. Surplus lines are dropped, and missing lines leave later mappings as
        /// they were. ';' turns back into the newline so pseudo entries match FamColumns again.
        /// </summary>
        private void OpenMappingTable()
        {

            string mappingfilename = DatFile.FullFileName;
            mappingfilename = Path.ChangeExtension(mappingfilename, ".mapp");

            if (!File.Exists(mappingfilename))
            {
                MessageBox.Show("No Mapping File exists:\n" + mappingfilename);
                return;
            }

            // A family table must be loaded first so the restored names are among the FamColumns
            // choices.
            if (FamColumns.Count == 0)
            {
                MessageBox.Show("No Family Table loaded!");
                return;
            }

            string[] lines = File.ReadAllLines(mappingfilename);
            int i = 0;
            foreach(ColumnMapping cm in ColumnsMapping)
            {
                if (i >= lines.Count()) break;
                cm.FamColumn = lines[i].Split(',')[1].Replace(";","\n");
                i++;
            }
            Console.WriteLine("ready");



        }


        /// <summary>
        /// Create Line From Fam-Table Mapping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_btn_create_table_lines_Click(object sender, RoutedEventArgs e)
        {
            CreateNewDatLines();
        }

        private void ui_btn_file1_view_Click(object sender, RoutedEventArgs e)
        {
            LoadFamTabFile(ui_txt_file1.Text);
        }

        /// <summary>
        /// Save Mapping File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_btn_mapping_save_Click(object sender, RoutedEventArgs e)
        {
            SaveMappingTable();
        }

        /// <summary>
        /// Open Mapping File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ui_btn_mapping_open_Click(object sender, RoutedEventArgs e)
        {
            OpenMappingTable();
        }
    }

    /// <summary>
    /// Binding row for one dat column. DatColumn is its display name, DId its position, FamColumn
    /// the chosen family column, and FId that column's index once SetMappingIds runs. DatColumn,
    /// FamColumn and FId raise PropertyChanged so the grid updates; DId does not.
    /// </summary>
    public class ColumnMapping :INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string datcol = "";
        public string DatColumn { get => datcol;
            set {
                datcol = value; NotifyPropertyChanged(nameof(DatColumn));
            }
        }
        private string famcol = "";
        public string FamColumn
        {
            get => famcol;
            set
            {
                famcol = value; NotifyPropertyChanged(nameof(FamColumn));
            }
        }

        private int did = 0;
        public int DId { get => did; set => did = value; }
        private int fid = 0;
        public int FId
        {
            get => fid;
            set
            {
                fid = value; NotifyPropertyChanged(nameof(FId));
            }
        }

        public ColumnMapping(string idatcol, int iid)
        {
            DatColumn = idatcol;
            DId = iid;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



    }
}
