/*
 * Loads a Creo family table exported as text into a DataTable for display. ReadFamTabFile clears
 * all shared state and scans the file for a header block that starts at a line opening with "!"
 * and "Name" in quotes. It keeps that block's header lines, then takes the lines of more than
 * eight characters as row lines. It builds the column headers from the first two kept header lines
 * through CreoFamTabColumnHeader. Columns are added to FamTabTable before CreateRows fills it,
 * since each row is cut to the current column count. FamTabTable and InstanceCount raise
 * PropertyChanged when set, so a bound view refreshes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IfxEdit.Creo
{
    public class CreoFamTab : INotifyPropertyChanged
    {
        #region NotifyProperty

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the caller's member name, e.g. "InstanceCount" when called
        /// from that setter; nothing is raised when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion NotifyProperty

        #region Properties

        /// <summary>
        /// Kept header lines of the last read file in file order; entries 0 and 1 feed
        /// CreateColumnHeaders.
        /// </summary>
        private List<string> columnheaderlines = new List<string>();

        public List<string> ColumnHeaderLines { get => columnheaderlines; set => columnheaderlines = value; }

        /// <summary>
        /// Row lines of the last read file with their first four characters already removed.
        /// </summary>
        private List<string> rowlines = new List<string>();

        public List<string> RowLines { get => rowlines; set => rowlines = value; }

        /// <summary>
        /// Element 0 is the fixed Name column added by CreateColumnHeaders, and the rest follow the
        /// key line's order. Clear() in ReadFamTabFile changes the list without raising
        /// PropertyChanged.
        /// </summary>
        private List<CreoFamTabColumnHeader> columnheaders = new List<CreoFamTabColumnHeader>();

        /// <summary>
        /// Holds all ColumnHeaders of the Family Pro/Tab.
        /// </summary>
        public List<CreoFamTabColumnHeader> ColumnHeaders
        {
            get { return columnheaders; }
            set
            {
                columnheaders = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Null until the first ReadFamTabFile call, which replaces it with a fresh table on every
        /// call.
        /// </summary>
        private DataTable famtabtable = null;

        public DataTable FamTabTable
        {
            get { return famtabtable; }
            set
            {
                famtabtable = value;
                NotifyPropertyChanged();
            }
        }

        private string instancecount = "";

        public string InstanceCount
        {
            get { return instancecount; }
            set
            {
                instancecount = value;
                NotifyPropertyChanged();
            }
        }

        #endregion Properties

        #region Constructors

        public CreoFamTab()
        {
        }

        public CreoFamTab(string ifullfilename)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Reads the file in one pass with a small state machine: flag is 0 before the marker, 1
        /// while collecting header lines and 2 for rows. headerlines counts the block's lines from
        /// 1 at the marker. Lines counted 1, 2 and 4 are kept and count 3 is skipped, so each block
        /// adds three header lines.
        /// </summary>
        public void ReadFamTabFile(string ifullfilename)
        {
            string line;
            int flag = 0;
            int headerlines = 0;
            // Resetting everything first keeps a second call from mixing in the previous file's
            // headers and rows.
            FamTabTable = new DataTable();
            ColumnHeaderLines.Clear();
            RowLines.Clear();
            ColumnHeaders.Clear();

            using (System.IO.StreamReader file = new System.IO.StreamReader(ifullfilename))
            {
                while ((line = file.ReadLine()) != null)
                {
                    // Trimming lets the marker test match indented lines and makes the length and
                    // offset checks count from the first non-blank character.
                    line = line.Trim();

                    // Seeing the marker again restarts header collection, so a later block adds
                    // three more header lines.
                    if (line.StartsWith("\"!\" \"Name\""))
                    {
                        flag = 1;   // the start line
                        headerlines = 1;
                    }

                    if (flag == 1 && headerlines < 5)
                    {
                        if (headerlines != 3)
                        {
                            ColumnHeaderLines.Add(line);
                        }
                        headerlines++;
                        if (headerlines == 5) flag = 2;
                    }

                    if (flag == 2)
                    {
                        // Lines of eight characters or fewer are not taken as rows; longer ones
                        // lose their first four characters.
                        if (line.Length > 8) RowLines.Add(line.Substring(4));
                    }
                }

                // Without a marker no header lines exist, so the new table keeps no columns and
                // InstanceCount is left unchanged.
                if (ColumnHeaderLines.Count < 1)
                {
                    MessageBox.Show("Not a Family Table Pro/Table format\n" + ifullfilename);
                    return;
                }
                CreateColumnHeaders(ColumnHeaderLines);
                // Each caption becomes a DataTable column name, and DataTable throws on two
                // columns with the same name, so captions must differ.
                foreach (CreoFamTabColumnHeader cfth in ColumnHeaders)
                {
                    FamTabTable.Columns.Add(cfth.GetColumnLinesForDataGrid());
                }
                // Rows must follow the columns, as CreateRows uses the column count to cut each
                // row.
                CreateRows(RowLines);
                // Dont show the last empty row?
                InstanceCount = (FamTabTable.Rows.Count - 1).ToString();
            }
        }

        /// <summary>
        /// Builds the Name column first, then one header for each key found in ilist[0], then
        /// attaches the matching ilist[1] entry by position. Both lines lose their first 11 and 8
        /// characters and every backslash. The regex then captures the text between a doubled quote
        /// and the next quote: "\"d1\"" "\"d2\"" becomes ""d1"" ""d2"", which yields d1 and d2.
        /// </summary>
        private void CreateColumnHeaders(List<string> ilist)
        {
            // GetColumnLinesForDataGrid removes the newline and this blank again, so the caption
            // of this column is _Name.
            CreoFamTabColumnHeader header = new CreoFamTabColumnHeader("Name");
            header.AddColumnLine(" ");
            ColumnHeaders.Add(header);

            // ConfigKEY line
            string line = ilist[0];
            line = line.Substring(11);
            line = line.Replace("\\", "");
            Match m = Regex.Match(line, "\"\"(.*?)\"");
            while (m.Success)
            {
                ColumnHeaders.Add(new CreoFamTabColumnHeader(m.Groups[1].Value));
                m = m.NextMatch();
            }

            // Descrition line Line 
            List<string> clines = new List<string>();
            line = ilist[1];
            line = line.Substring(8);
            line = line.Replace("\\", "");
            m = Regex.Match(line, "\"\"(.*?)\"");
            while (m.Success)
            {
                clines.Add(m.Groups[1].Value);
                m = m.NextMatch();
            }
            // Starts at 1 because index 0 is the Name column; description i-1 belongs to key i.
            for (int i = 1; i < ColumnHeaders.Count; i++)
            {
                // A key without a value in the description line keeps only its key line.
                if (i - 1 < clines.Count)
                    ColumnHeaders[i].AddColumnLine(clines[i - 1]);
            }
        }

        /// <summary>
        /// Turns each row line into tab-separated fields. Quoted values are padded so that runs of
        /// two or more blanks become tabs, empty quotes become a single space, and then all quotes
        /// are dropped. For "a" "b" the steps give "a"   "b", then "a"&lt;tab&gt;"b", then a and b.
        /// The line and each step are written to the console.
        /// </summary>
        private void CreateRows(List<string> ilist)
        {
            string line_w = "";


            // Create full row lines
            foreach (string s in ilist)
            {
                Console.WriteLine("l0:" + s);
                line_w = s.Replace("\"\\\"", "  \"");
                Console.WriteLine("l1:" + line_w);
                line_w = line_w.Replace("\" ", "\"   ");
                Console.WriteLine("l2:" + line_w);
                // The pattern needs a blank followed by at least one more whitespace character, so
                // single spaces inside a value survive.
                line_w = Regex.Replace(line_w, " \\s+", "\t");
                Console.WriteLine("l3:" + line_w);
                // This runs after the tab step, so an empty value "" ends up as a one-space field
                // instead of vanishing.
                line_w = line_w.Replace("\"\"", "\" \"");
                Console.WriteLine("l4:" + line_w);
                line_w = line_w.Replace("\"", "");
                Console.WriteLine("l5:" + line_w);
                // Fields beyond the table's columns are dropped. Missing fields are left empty.
                FamTabTable.Rows.Add(line_w.Split('\t').Take(FamTabTable.Columns.Count).ToArray());
            }
        }

        #endregion Methods
    }
}
