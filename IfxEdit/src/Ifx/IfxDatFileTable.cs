/*
 * Holds the data part of a dat file as a DataTable whose columns come from two header lines, and
 * turns it back into text. Each column name joins its two header tokens with a newline, which
 * CombinePropertiesToLines splits again to restore both lines. InstanceCount mirrors the row count
 * as text for binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IfxEdit.Ifx
{
    public class IfxDatFileTable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        //Data
        private DataTable datfiletable = new DataTable();
        /// <summary>
        /// Assigning a new table also refreshes InstanceCount, so the assigned value must not be
        /// null.
        /// </summary>
        public DataTable DatFileTable
        {
            get { return datfiletable; }
            set
            {
                datfiletable = value;
                InstanceCount = value.Rows.Count.ToString();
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

        //Constructors
        public IfxDatFileTable()
        {
        }

        public IfxDatFileTable(List<string> iplist)
        {
            ExtractTableFromLines(iplist);
        }

        /// <summary>
        /// Each column name must contain a newline, as ExtractTableFromLines builds it. For
        /// example, columns "D\nmm" and "L\nmm" give the lines "D\tL" and "mm\tmm", followed by one
        /// tab-joined line per row.
        /// </summary>
        public string CombinePropertiesToLines()
        {
            string s = "";
            string s1 = DatFileTable.Columns[0].ColumnName.Split('\n')[0];
            string s2 = DatFileTable.Columns[0].ColumnName.Split('\n')[1];
            for (int i = 1; i < DatFileTable.Columns.Count; i++)
            {
                s1 += "\t" + DatFileTable.Columns[i].ColumnName.Split('\n')[0];
                s2 += "\t" + DatFileTable.Columns[i].ColumnName.Split('\n')[1];
            }
            s += s1 + '\n';
            s += s2 + '\n';
            foreach (DataRow r in DatFileTable.Rows)
            {
                IEnumerable<string> fields = r.ItemArray.Select(field => field.ToString());
                s += string.Join("\t", fields) + "\n";
            }
            return s;
        }

        /// <summary>
        /// Needs at least two lines, and the second must have at least as many tab fields as the
        /// first. Tokens are trimmed for column names but row fields are not. Clearing rather than
        /// replacing keeps the same DataTable object.
        /// </summary>
        public void ExtractTableFromLines(List<string> iplist)
        {
            DatFileTable.Rows.Clear();
            DatFileTable.Columns.Clear();
            string[] col1tokens = iplist[0].Split('\t');
            string[] col2tokens = iplist[1].Split('\t');
            for (int i = 0; i < col1tokens.Length; i++)
            {
                DatFileTable.Columns.Add(col1tokens[i].Trim() + "\n" + col2tokens[i].Trim());
            }
            foreach (string s in iplist.Skip(2))
            {
                DatFileTable.Rows.Add(s.Split('\t'));
            }
            InstanceCount = DatFileTable.Rows.Count.ToString();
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
