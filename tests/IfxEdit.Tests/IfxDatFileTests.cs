/*
 * Exercises the header and table readers of the dat-file format with xunit facts. Each one builds
 * an IfxDatFileProperties or IfxDatFileTable from tab-separated lines. It then checks the parsed
 * values, the text rebuilt by CombinePropertiesToLines, and the exception types raised on
 * malformed input.
 */
using System;
using System.Collections.Generic;
using IfxEdit.Ifx;
using Xunit;

namespace IfxEdit.Tests
{
    public class IfxDatFileTests
    {
        [Fact]
        public void HeaderIsReadAndWrittenBack()
        {
            var lines = new List<string>
            {
                "SCREWTYPE\t2", "UNIT\tINCH", "LABEL\tHex bolt", "SURFACE\t1\t2", "AXIS\t0\t0\t1", "CBSCR\tDIN74 A"
            };
            // The type number "2" comes back padded as "02". LABEL is read into PInfo and written
            // back under the key INFO. The other keys keep their input order, and each rebuilt
            // line ends in a newline.
            var props = new IfxDatFileProperties(lines, IfxModelType.SCREW);

            Assert.Equal("02", props.ModelTypeNo);
            Assert.Equal("img/screw_02_detail.gif", props.ModelTypeImgSource);
            Assert.Equal("Hex bolt", props.PInfo);
            Assert.Equal(12, props.ModelTypeNos.Count);
            Assert.Equal("SCREWTYPE\t02\nUNIT\tINCH\nINFO\tHex bolt\nSURFACE\t1\t2\nAXIS\t0\t0\t1\nCBSCR\tDIN74 A\n",
                props.CombinePropertiesToLines());
        }

        [Fact]
        public void HeaderReadAgainClearsHelptextButKeepsOtherKeys()
        {
            var props = new IfxDatFileProperties(new List<string> { "NUTTYPE\t20", "HELPTEXT\th", "CBNUT\tROW1" }, IfxModelType.NUT);
            // Reading new lines into the same object resets HELPTEXT to empty but keeps CBNUT from
            // the first read.
            props.ExtractPropertiesFromLines(new List<string> { "NUTTYPE\t21" }, IfxModelType.NUT);

            Assert.Equal("", props.PHelpText);
            Assert.Equal("ROW1", props.PCbnut);
            Assert.Equal("21", props.ModelTypeNo);
        }

        [Fact]
        public void HeaderKeyWithoutTabThrows()
        {
            // A line holding only a key with no tab is expected to fail rather than be skipped.
            Assert.Throws<IndexOutOfRangeException>(() =>
                new IfxDatFileProperties(new List<string> { "PINTYPE\t01", "UNIT" }, IfxModelType.PIN));
        }

        [Fact]
        public void TableIsReadAndWrittenBack()
        {
            var lines = new List<string> { "SYMBOL\tDN\tP", "INSTANCE\tDN\tP", "M6\t6\t1", "M8\t8\t1.25" };
            // The first two lines are header rows whose fields pair up per column, so column 0 is
            // named "SYMBOL\nINSTANCE". The two remaining rows give InstanceCount "2", held as a
            // string.
            var table = new IfxDatFileTable(lines);

            Assert.Equal("2", table.InstanceCount);
            Assert.Equal("SYMBOL\nINSTANCE", table.DatFileTable.Columns[0].ColumnName);
            Assert.Equal(string.Join("\n", lines) + "\n", table.CombinePropertiesToLines());
        }

        [Fact]
        public void TableWithOneHeaderLineThrows()
        {
            // Both header lines are required, so a lone header fails.
            Assert.Throws<ArgumentOutOfRangeException>(() => new IfxDatFileTable(new List<string> { "SYMBOL\tDN" }));
        }

        [Fact]
        public void TableRowWithMoreFieldsThanColumnsThrows()
        {
            // A row with three fields against two header columns fails instead of adding a column.
            Assert.Throws<ArgumentException>(() =>
                new IfxDatFileTable(new List<string> { "SYMBOL\tDN", "INSTANCE\tDN", "M6\t6\t1" }));
        }
    }
}
