/*
 * Loads a catalog text file into a list of groups and one flat collection of DAT file entries,
 * each entry holding a reference to its group, and writes them back in group order. The
 * constructor first adds a group with an empty line, typed by the passed default. Each "#" line
 * then opens a new group whose type comes from keywords in that line, or from the same default.
 * The per-type group lists are filtered from the groups on each read. StatusLine changes only when
 * BuildStatusLine runs, and it raises PropertyChanged so a bound view follows; AddDatfile and
 * RemoveDatfile do not call it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// One catalog file "&lt;name&gt;.txt": a line starting with "#" starts a group, every other
    /// non-empty line names the DAT file "&lt;DataDir&gt;&lt;name&gt;.dat" of the group above it.
    /// Names before the first group line belong to a group with an empty line, which Save writes
    /// without a group line.
    /// </summary>
    public class IfxCatalog : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string name = "";
        public string Name { get => name; set => name = value; }

        private string fullfilename = "";
        public string FullFileName { get => fullfilename; set => fullfilename = value; }

        /// <summary>
        /// Joined to each name by plain string concatenation in the constructor, so it needs its
        /// trailing directory separator: "dat\" and "m6" give "dat\m6.dat", while "dat" would give
        /// "datm6.dat".
        /// </summary>
        private string datadir = "";
        public string DataDir { get => datadir; }

        private ObservableCollection<IfxDatFile> datfiles = new ObservableCollection<IfxDatFile>();
        public ObservableCollection<IfxDatFile> DatFiles { get => datfiles; set => datfiles = value; }

        // All groups in file order, the group without a line first.
        private List<IfxDatFileGroup> groups = new List<IfxDatFileGroup>();

        /// <summary>
        /// Each of these builds a new list on every read. The first group, whose line is empty, is
        /// left out even when its type matches.
        /// </summary>
        public List<IfxDatFileGroup> ScrewGroups => GroupsOfType(IfxModelType.SCREW);
        public List<IfxDatFileGroup> WasherGroups => GroupsOfType(IfxModelType.WASHER);
        public List<IfxDatFileGroup> NutGroups => GroupsOfType(IfxModelType.NUT);
        public List<IfxDatFileGroup> InsertGroups => GroupsOfType(IfxModelType.INSERT);
        public List<IfxDatFileGroup> PinGroups => GroupsOfType(IfxModelType.PIN);

        private string statusline = "";
        public string StatusLine
        {
            get { return statusline; }
            set
            {
                statusline = value;
                NotifyPropertyChanged();
            }
        }

        public IfxCatalog(string ifullfilename, string idatadir, IfxModelType itype)
        {
            FullFileName = ifullfilename;
            Name = Path.GetFileNameWithoutExtension(ifullfilename);
            datadir = idatadir;
            // Holds the names that come before any '#' line. It stays at index 0, which is what
            // GetDatFileGroup falls back to.
            IfxDatFileGroup group = new IfxDatFileGroup("", itype);
            groups.Add(group);
            // A file that does not exist gives a catalog with only the unnamed group and no DAT
            // files.
            if (File.Exists(ifullfilename))
            {
                foreach (string l in File.ReadAllLines(ifullfilename))
                {
                    string line = l.Trim();
                    if (line.StartsWith("#"))
                    {
                        // The trimmed line is kept with its '#', so Save writes it back the way it
                        // was read apart from surrounding spaces.
                        group = new IfxDatFileGroup(line, GetModelTypeFromGroupLine(line, itype));
                        groups.Add(group);
                    }
                    else if (line.Length > 0)
                        AddDatfile(datadir + line + ".dat", group);
                }
            }
            BuildStatusLine();
        }

        private static IfxModelType GetModelTypeFromGroupLine(string iline, IfxModelType idefault)
        {
            // These are case-insensitive substring checks taken in a fixed order. "# Nut and
            // washer" gives WASHER because washer is tested before nut, and a line with none of
            // the words keeps idefault.
            string line = iline.ToLower();
            if (line.Contains("screw")) return IfxModelType.SCREW;
            if (line.Contains("washer")) return IfxModelType.WASHER;
            if (line.Contains("nut")) return IfxModelType.NUT;
            if (line.Contains("insert")) return IfxModelType.INSERT;
            if (line.Contains("pin")) return IfxModelType.PIN;
            return idefault;
        }

        private List<IfxDatFileGroup> GroupsOfType(IfxModelType itype)
        {
            return groups.Where(g => g.ModelGroupLine != "" && g.ModelType == itype).ToList();
        }

        /// <summary>
        /// The group with this line, or the group without a line when none has it.
        /// </summary>
        public IfxDatFileGroup GetDatFileGroup(string imodelgroupline)
        {
            // Matches the exact stored text, including the '#'. An empty line or a line that no
            // group has gives groups[0].
            return groups.FirstOrDefault(g => g.ModelGroupLine == imodelgroupline) ?? groups[0];
        }

        public void AddDatfile(string ifullfilename, IfxDatFileGroup igroup)
        {
            DatFiles.Add(new IfxDatFile(ifullfilename, igroup));
        }

        public void RemoveDatfile(IfxDatFile idatfile)
        {
            DatFiles.Remove(idatfile);
        }

        /// <summary>
        /// Writes every group line followed by the names of the DAT files of that group.
        /// </summary>
        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (IfxDatFileGroup g in groups)
            {
                if (g.ModelGroupLine != "") lines.Add(g.ModelGroupLine);
                // Within a group, files keep their order in DatFiles. Groups are compared by
                // reference, so an entry whose group is not in this catalog's list is not written.
                lines.AddRange(DatFiles.Where(d => d.DatFileGroup == g).Select(d => d.Name));
            }
            // Replaces the whole file with the rebuilt lines.
            File.WriteAllLines(FullFileName, lines);
        }

        public void BuildStatusLine()
        {
            // Exists asks the disk on every call, so the count reflects the files as they are now:
            // 12 entries with 2 absent give "12 DAT-Files, 2 missing".
            int missing = DatFiles.Count(d => !d.Exists);
            StatusLine = DatFiles.Count + " DAT-Files, " + missing + " missing";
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
