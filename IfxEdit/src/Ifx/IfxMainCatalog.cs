/*
 * Loads a main catalog file and builds the catalog lists from it. InitMainCatalog first derives
 * the catalog and data directories from the file path, then reads the file line by line. Lines
 * with "#screws" or "#pins" set the model type for the lines after them, and every other non-blank
 * line names a catalog "<name>.txt" in the catalog directory. Each such line adds an IfxCatalog to
 * CatalogList and an IfxCatalogListView, labelled by model type, to CatalogListView.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;

namespace IfxEdit.Ifx
{
    public class IfxMainCatalog
    {
        private string catalogDir = "";
        public string CatalogDir { get => catalogDir;  set => catalogDir = value; }

        private string dataDir = "";
        public string DataDir { get => dataDir;  set => dataDir = value; }

        private ObservableCollection<IfxCatalog> cataloglist = new ObservableCollection<IfxCatalog>();
        public ObservableCollection<IfxCatalog> CatalogList { get => cataloglist; set => cataloglist = value; }

        private string currentifxmaincatalogfile = "";
        public string CurrentIfxMainCatalogFile { get => currentifxmaincatalogfile; set => currentifxmaincatalogfile = value; }

        private ObservableCollection<IfxCatalogListView> cataloglistview = new ObservableCollection<IfxCatalogListView>();
        public ObservableCollection<IfxCatalogListView> CatalogListView { get => cataloglistview; set => cataloglistview = value; }


        public IfxMainCatalog()
        {
        }

        public IfxMainCatalog(String ifullfilename)
        {
            InitMainCatalog(ifullfilename);
        }

        public void InitMainCatalog(String ifullfilename)
        {
            CurrentIfxMainCatalogFile = ifullfilename;
            CatalogDir = Path.GetDirectoryName(ifullfilename);
            // DataDir is the "ifx_fastener_data" folder beside the catalog folder: for a catalog
            // file in root\catalogs it becomes root\ifx_fastener_data\. Both directory strings end
            // with a backslash so file names can be appended directly. If the folder is absent,
            // the user is told and DataDir is left empty.
            DataDir = CatalogDir.Substring(0, CatalogDir.LastIndexOf('\\')) + "\\ifx_fastener_data\\";
            CatalogDir += "\\";
            if (!Directory.Exists(DataDir))
            {
                MessageBox.Show("Missing Directory:\n" + DataDir);
                DataDir = "";
            }
      
            Console.WriteLine("Catalogdir: " + CatalogDir);
            Console.WriteLine("Datadir: " + DataDir);
            // Lines before any "#screws" or "#pins" line count as UNKNOWN catalogs. Headers match
            // anywhere in the trimmed line through Contains. The lists are not cleared, so a
            // second call appends to them.
            IfxModelType modeltype = IfxModelType.UNKNOWN;
                String sLine;
                StreamReader sr = new StreamReader(ifullfilename);
                while ((sLine = sr.ReadLine()) != null)
                {
                    sLine = sLine.Trim();
                    if (sLine.Contains("#screws"))
                        modeltype = IfxModelType.SCREW;
                    else if (sLine.Contains("#pins"))
                        modeltype = IfxModelType.PIN;
                    else if (sLine.Length > 0)
                    {
                        AddCatalog(CatalogDir + sLine + ".txt", modeltype);
                        // CatalogList.Last() is the entry AddCatalog has just appended, so each
                        // list view item pairs with its own line.
                        CatalogListView.Add(new IfxCatalogListView(CatalogList.Last(), modeltype));
                    }
                }
                sr.Close();
    
        }

        /// <summary>
        /// A path already in CatalogList gets its existing IfxCatalog appended again rather than a
        /// new one, so both entries share one object; the repeat's model type then only affects the
        /// list view label.
        /// </summary>
        private void AddCatalog(string ifullpath, IfxModelType icatmodeltype)
        {
            IfxCatalog ifxcat = GetCatalogByFullPath(ifullpath);
            if (ifxcat == null)
                CatalogList.Add(new IfxCatalog(ifullpath, DataDir, icatmodeltype));
            else CatalogList.Add(ifxcat);
        }

        private IfxCatalog GetCatalogByFullPath(string ifullpath)
        {
            foreach (IfxCatalog ic in CatalogList)
            {
                if (ic.FullFileName == ifullpath) return ic;
            }
            return null;
        }
    }


    /// <summary>
    /// Display item pairing a catalog with its name and a group label for its model type; a value
    /// outside the listed cases keeps an empty label.
    /// </summary>
    public class IfxCatalogListView
    {
        private IfxCatalog ifxcat = null;
        public IfxCatalog IfxCat { get => ifxcat;  set => ifxcat = value; }

        private string name = "";
        public string Name { get => name;  set => name = value; }

        private string catalogtype = "";
        public string CatalogType { get => catalogtype;  set => catalogtype = value; }

        public IfxCatalogListView()
        {
        }

        public IfxCatalogListView(IfxCatalog icat, IfxModelType imodeltype)
        {
            IfxCat = icat;
            Name = icat.Name;
            switch (imodeltype)
            {
                case IfxModelType.UNKNOWN:
                    CatalogType = "Unknown Catalogs";
                    break;
                case IfxModelType.SCREW:
                    CatalogType = "Screw Catalogs";
                    break;
                case IfxModelType.WASHER:
                    CatalogType = "Washer Catalogs";
                    break;
                case IfxModelType.NUT:
                    CatalogType = "Nut Catalogs";
                    break;
                case IfxModelType.INSERT:
                    CatalogType = "Insert Catalogs";
                    break;
                case IfxModelType.PIN:
                    CatalogType = "Pin Catalogs";
                    break;
                default:
                    break;
            }
        }
        
    }


   
}
