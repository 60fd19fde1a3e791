/*
 * Reads one comma-separated section of a text file into a DataTable of string columns. Parse finds
 * the first line equal to StartLine, ignoring case, and uses the next line as column headers. Each
 * later line becomes a row, up to a line equal to EndLine or the end of the file. Table stays null
 * unless StartLine is found with a line after it, and StartLine and EndLine must be set before
 * Parse runs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace LorneDex.Windows.Factory
{
    public class DataParser
    {
        private DataTable _table;
        private string _fileName;
        private static char[] _separators = new char[] {','};
        private static char[] _quotes = new char[] {'"'};

        /// <summary>
        /// string to start from.
        /// </summary>
        public string StartLine { get; set; }

        /// <summary>
        /// string to end at.
        /// </summary>
        public string EndLine { get; set; }

        /// <summary>
        /// DataTable containing after Parse().
        /// </summary>
        public DataTable Table {
            get { return this._table; }
        }
        public DataParser(string filename)
        {
            this._fileName = filename;
        }

        public void Parse()
        {
            // Disposed when Parse returns or throws.
            using var reader = File.OpenText(this._fileName);

            // Lines before StartLine are skipped, and the inner loop then reads the section from
            // the same reader.
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                // Search StartLine.
                if (line.ToLower() == StartLine.ToLower())
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.ToLower() == EndLine.ToLower())
                        {
                            break;
                        }
                        // Double quotes are removed from both ends of each field only, so "A","B"
                        // gives A and B.
                        string[] data = line.Split(_separators).Select(s => s.Trim(_quotes)).ToArray();
                        // The first line after StartLine creates the table, with one string column
                        // for each field.
                        if (this._table == null)
                        {
                            this._table = new DataTable();
                            foreach (var header in data)
                            {
                                DataColumn column = new DataColumn();
                                column.DataType = typeof (string);
                                column.ColumnName = header;
                                this._table.Columns.Add(column);
                            }
                            this._table.BeginLoadData();
                        }
                        else
                        {
                            // Rows whose fields are all empty or whitespace are skipped.
                            if (!data.All(x => String.IsNullOrWhiteSpace(x)))
                                this._table.LoadDataRow(data.ToArray(), true);
                        }
                    }
                    // Only the first StartLine section is read.
                    break;
                }
            }
            // This closes the BeginLoadData bracket, which was only opened if a header line
            // created the table.
            if (this._table != null)
            {
                this._table.EndLoadData();
            }
        }
    }
}
