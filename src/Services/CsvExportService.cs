/*
 * Writes a DataTable to a UTF-8 CSV file: one header line of column names, then one line per row,
 * with every field quoted.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class CsvExportService
    {
        public void Export(DataTable table, string path)
        {
            var builder = new StringBuilder();
            builder.AppendLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Escape(c.ColumnName))));
            foreach (DataRow row in table.Rows)
            {
                builder.AppendLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Escape(row[c]?.ToString()))));
            }

            File.WriteAllText(path, builder.ToString(), Encoding.UTF8);
        }

        private static string Escape(string? value)
        {
            // Wrapping every field in double quotes and doubling inner quotes keeps commas and
            // line breaks inside the field. Null becomes an empty quoted field.
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
