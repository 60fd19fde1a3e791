/*
 * Checks the shipped BMA360 beam definition file by parsing it twice, each time between a
 * different pair of start and end marker lines, and then cross-checks the size-and-pattern table
 * against the beam config table. A start marker that is absent must leave the parser's Table null,
 * not an empty table.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LorneDex.Windows.Factory;
using Xunit;

namespace LorneDex.Tests
{
    public class CatalogueTests
    {
        private static readonly string SourceFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataSource", "BMA360BeamDefinition.txt");

        private static DataTable Parse(string file, string startLine, string endLine)
        {
            var parser = new DataParser(file) { StartLine = startLine, EndLine = endLine };
            parser.Parse();
            return parser.Table;
        }

        [Fact]
        public void ShippedFileHoldsBothTablesWithEveryPatternSized()
        {
            var sizes = Parse(SourceFile, "SIZE AND PATTERN TABLE - START", "SIZE AND PATTERN TABLE - END").Rows.Cast<DataRow>().ToList();
            var beams = Parse(SourceFile, "BEAM CONFIG TABLE - START", "BEAM CONFIG TABLE - END").Rows.Cast<DataRow>().ToList();

            // Distinct keeps the order in which values first appear, so this passes only if the
            // patterns first show up in the file as Full, then Rectangle, then Half.
            Assert.Equal(new[] { "Full", "Rectangle", "Half" }, sizes.Select(r => r[1].ToString()).Distinct());
            Assert.All(beams, b => Assert.Contains(sizes, s => s[0].ToString() == b[0].ToString()));
            Assert.All(sizes, s => Assert.Contains(beams, b => b[0].ToString() == s[0].ToString()));
            Assert.All(sizes, s => Assert.Equal(10, s[7].ToInt()));
        }

        [Fact]
        public void FileWithoutStartMarkerLeavesTableNull()
        {
            Assert.Null(Parse(SourceFile, "NO SUCH TABLE - START", "NO SUCH TABLE - END"));
        }
    }
}
