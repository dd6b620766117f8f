using System;
using System.Collections.Generic;
using System.Linq;

namespace IfxEdit.Creo
{
    /// <summary>
    /// Stores the column headers of a Creo Famtab.
    /// </summary>
    public class CreoFamTabColumnHeader
    {
        #region Properties

        private List<string> columnlines = new List<string>();

        public List<string> ColumnLines { get => columnlines; set => columnlines = value; }

        #endregion Properties

        #region Constructors

        public CreoFamTabColumnHeader()
        {
        }

        public CreoFamTabColumnHeader(string iname)
        {
            ColumnLines.Add(iname);
        }

        #endregion Constructors

        #region Methods

        public void AddColumnLine(string icline)
        {
            ColumnLines.Add(icline);
        }

        /// <summary>
        /// Remove format, DataGrid cannot show empty lines at the beginning of a string. 
        /// </summary>
        public string GetColumnLinesForDataGrid()
        {
            // WPF hides the first underscore in a header as an access-key marker. This leading one
            // is the underscore consumed, so underscores in the names stay visible.
            string line = "_" + string.Join("\n", ColumnLines.ToArray());
            // A line starting with a space is joined onto the one before. For example, "_Name\n "
            // becomes "_Name".
            line = line.Replace("\n ", "");
            // Names that differ only by brackets end up as the same column name.
            line = line.Replace("[", "");
            line = line.Replace("]", "");
            return line;
        }

        #endregion Methods
    }
}
