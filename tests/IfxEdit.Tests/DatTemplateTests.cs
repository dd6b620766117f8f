/*
 * Reads every template from IfxEdit's resources and parses each one through IfxDatFileProperties
 * and IfxDatFileTable. It checks the model, the type number and the expected table columns against
 * the resource name. A second test checks how CreoFamTabColumnHeader joins its header lines for
 * the grid.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using IfxEdit.Creo;
using IfxEdit.Ifx;
using Xunit;

namespace IfxEdit.Tests
{
    public class DatTemplateTests
    {
        [Fact]
        public void EveryTemplateReadsAsItsModelTypeAndNumber()
        {
            var rm = new ResourceManager("IfxEdit.Properties.Resources", typeof(IfxDatFileProperties).Assembly);
            var templates = rm.GetResourceSet(CultureInfo.InvariantCulture, true, true).Cast<DictionaryEntry>().ToList();
            // The exact template count, so adding or removing a template resource changes this
            // number.
            Assert.Equal(33, templates.Count);

            foreach (var entry in templates)
            {
                var name = (string)entry.Key;
                // Resource names are expected as "<model>_<number>", for example "screw_1" gives
                // model "screw" and number "1". Enum.Parse below ignores case.
                var model = name.Split('_')[0];
                var lines = Encoding.Default.GetString((byte[])rm.GetObject(name))
                    .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Without a SYMBOL line the index is -1, which gives an empty head and the whole
                // file as the table, so the property checks would fail.
                var tablestart = lines.FindIndex(l => l.StartsWith("SYMBOL"));

                var props = new IfxDatFileProperties(lines.Take(tablestart).ToList(),
                    (IfxModelType)Enum.Parse(typeof(IfxModelType), model, true));
                var table = new IfxDatFileTable(lines.Skip(tablestart).ToList());

                Assert.Equal(model, props.Model);
                Assert.Equal(name.Split('_')[1], props.ModelTypeNo);
                Assert.Contains(props.ModelTypeNo, props.ModelTypeNos);
                // Column names join the two header lines with "\n", as in "SYMBOL\nINSTANCE".
                Assert.Equal("SYMBOL\nINSTANCE", table.DatFileTable.Columns[0].ColumnName);
                Assert.True(table.DatFileTable.Columns.Contains("DN\nDN"), name);
                // Only screw, nut and insert templates have a P column, and only screws have a
                // STRING column.
                Assert.Equal(model == "screw" || model == "nut" || model == "insert", table.DatFileTable.Columns.Contains("P\nP"));
                Assert.Equal(model == "screw", table.DatFileTable.Columns.Contains("STRING\nSTRING"));
            }
        }

        [Fact]
        public void FamilyTableHeaderIsJoinedForTheDataGrid()
        {
            var name = new CreoFamTabColumnHeader("Name");
            name.AddColumnLine(" ");
            var key = new CreoFamTabColumnHeader("d[1]");
            key.AddColumnLine("DN");

            // The blank second line adds nothing, and "Name" gets a leading "_". The brackets of
            // "d[1]" are removed, giving "_d1" with "DN" on the next line.
            Assert.Equal("_Name", name.GetColumnLinesForDataGrid());
            Assert.Equal("_d1\nDN", key.GetColumnLinesForDataGrid());
        }
    }
}
