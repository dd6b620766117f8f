/*
 * Keeps one DAT file's text and its parsed form in step. ReadDatFile loads the file into Document
 * and splits the lines at the first line starting with "SYMBOL". It then creates DatFileProperties
 * from the head and fills DatFileTable from the rest. It has to run before the other members that
 * use Document or DatFileProperties, because the constructor leaves both null.
 * BuildFormsDataFromDocument parses edited text back into the existing objects,
 * BuildDocumentFromFormsData rebuilds the text from them, and SaveDatFile writes whatever Document
 * holds. The model type is taken from a "...TYPE" marker in the head, or else from the group's
 * type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace IfxEdit.Ifx
{
    /// <summary>
    /// One DAT file of a catalog. Section 1 (the "KEY\tvalue" lines) goes to DatFileProperties,
    /// section 2 (from the first line starting with "SYMBOL") to DatFileTable. Document holds the
    /// whole text, one paragraph a line; DocumentHead holds section 1.
    /// </summary>
    public class IfxDatFile
    {
        private string name = "";
        public string Name { get => name; set => name = value; }

        private string fullfilename = "";
        public string FullFileName { get => fullfilename; set => fullfilename = value; }

        public bool Exists => File.Exists(FullFileName);

        private IfxDatFileGroup datfilegroup = null;
        public IfxDatFileGroup DatFileGroup { get => datfilegroup; set => datfilegroup = value; }

        private IfxDatFileProperties datfileproperties = null;
        public IfxDatFileProperties DatFileProperties { get => datfileproperties; set => datfileproperties = value; }

        private IfxDatFileTable datfiletable = new IfxDatFileTable();
        public IfxDatFileTable DatFileTable { get => datfiletable; set => datfiletable = value; }

        private string dat_typeline = "";
        public string Dat_TypeLine { get => dat_typeline; set => dat_typeline = value; }

        private IfxDatFileView datfileview = null;
        public IfxDatFileView DatFileView { get => datfileview; set => datfileview = value; }

        private FlowDocument document = null;
        public FlowDocument Document { get => document; set => document = value; }

        private FlowDocument documenthead = null;
        public FlowDocument DocumentHead { get => documenthead; set => documenthead = value; }

        /// <summary>
        /// Does not touch the file; Document, DocumentHead and DatFileProperties stay null until
        /// ReadDatFile.
        /// </summary>
        public IfxDatFile(string ifullfilename, IfxDatFileGroup igroup)
        {
            FullFileName = ifullfilename;
            Name = Path.GetFileNameWithoutExtension(ifullfilename);
            DatFileGroup = igroup;
        }

        public void ReadDatFile()
        {
            // SaveDatFile writes with the same Encoding.Default, so reading and writing use one
            // encoding.
            List<string> lines = File.ReadAllLines(FullFileName, Encoding.Default).ToList();
            Document = new FlowDocument();
            DocumentHead = new FlowDocument();
            SetLines(Document, lines);
            SplitSections(lines, out List<string> head, out List<string> table);
            DatFileProperties = new IfxDatFileProperties(head, GetModelTypeFromLines(head, DatFileGroup.ModelType));
            BuildFormsData(head, table);
        }

        /// <summary>
        /// Parses the current text into the same property and table objects the form is bound to.
        /// </summary>
        public void BuildFormsDataFromDocument()
        {
            SplitSections(GetLines(Document), out List<string> head, out List<string> table);
            // Updates the existing properties object instead of replacing it, so controls bound to
            // it keep working.
            DatFileProperties.ExtractPropertiesFromLines(head, GetModelTypeFromLines(head, DatFileGroup.ModelType));
            BuildFormsData(head, table);
        }

        public void BuildDocumentFromFormsData()
        {
            string text = DatFileProperties.CombinePropertiesToLines();
            // With no columns, no table was ever read, so only the property lines are written.
            if (DatFileTable.DatFileTable.Columns.Count > 0)
                text += DatFileTable.CombinePropertiesToLines();
            // TrimEnd drops every trailing newline, so "A\tx\nB\ty\n" becomes two paragraphs
            // instead of two plus an empty one.
            SetLines(Document, text.TrimEnd('\n').Split('\n').ToList());
        }

        public void SaveDatFile()
        {
            File.WriteAllLines(FullFileName, GetLines(Document), Encoding.Default);
        }

        /// <summary>
        /// The first line holding any type marker decides the type. Within one line the order is
        /// SCREW, WASHER, NUT, PIN, INSERT. Returns idefault when no line has one.
        /// </summary>
        public static IfxModelType GetModelTypeFromLines(IEnumerable<string> ilines, IfxModelType idefault)
        {
            foreach (string line in ilines)
            {
                if (line.Contains("SCREWTYPE")) return IfxModelType.SCREW;
                if (line.Contains("WASHERTYPE")) return IfxModelType.WASHER;
                if (line.Contains("NUTTYPE")) return IfxModelType.NUT;
                if (line.Contains("PINTYPE")) return IfxModelType.PIN;
                if (line.Contains("INSERTTYPE")) return IfxModelType.INSERT;
            }
            return idefault;
        }

        private void BuildFormsData(List<string> ihead, List<string> itable)
        {
            // Takes the first head line that starts with the properties' ModelType text, or ""
            // when there is none.
            Dat_TypeLine = ihead.FirstOrDefault(l => l.StartsWith(DatFileProperties.ModelType)) ?? "";
            SetLines(DocumentHead, ihead);
            // When there are no table lines, DatFileTable is left as it was before this call.
            if (itable.Count > 0)
                DatFileTable.ExtractTableFromLines(itable);
        }

        private static void SplitSections(List<string> ilines, out List<string> ohead, out List<string> otable)
        {
            // The match is case-sensitive and applies to untrimmed lines. For ["A\t1", "SYMBOL
            // ...", "row"] the index is 1, so the head is one line and the table is two lines,
            // header included. Without a SYMBOL line, every line goes to the head.
            int tablestart = ilines.FindIndex(l => l.StartsWith("SYMBOL"));
            if (tablestart < 0) tablestart = ilines.Count;
            ohead = ilines.Take(tablestart).ToList();
            otable = ilines.Skip(tablestart).ToList();
        }

        // Rewrites the blocks of the given document, so a RichTextBox showing it keeps it.
        private static void SetLines(FlowDocument idoc, List<string> ilines)
        {
            idoc.Blocks.Clear();
            foreach (string l in ilines)
                idoc.Blocks.Add(new Paragraph(new Run(l)) { Margin = new Thickness(0) });
        }

        private static List<string> GetLines(FlowDocument idoc)
        {
            string text = new TextRange(idoc.ContentStart, idoc.ContentEnd).Text;
            // A closing line break is dropped so that it does not turn into an empty last line.
            if (text.EndsWith("\r\n")) text = text.Substring(0, text.Length - 2);
            // Splitting on '\n' and then trimming '\r' handles both "\r\n" and "\n" breaks.
            return text.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
        }
    }
}
