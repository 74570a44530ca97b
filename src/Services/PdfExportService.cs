/*
 * Writes a table as a one-page PDF built by hand. The title, an optional trial watermark line, a
 * header row and one line per data row become plain text with " | " after every value. That text
 * is then laid out as lines of 10-point Courier. The file holds five numbered objects and a
 * cross-reference table, whose byte offsets come from the file position read after each flush.
 */
using System.Data;
using System.IO;
using System.Text;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class PdfExportService
    {
        public void ExportSimpleTable(string title, DataTable table, string path, bool includeTrialWatermark)
        {
            var text = new StringBuilder();
            text.AppendLine(title);
            text.AppendLine();

            if (includeTrialWatermark)
            {
                text.AppendLine(ProductIdentity.TrialWatermark);
                text.AppendLine();
            }

            foreach (DataColumn column in table.Columns)
            {
                text.Append(column.ColumnName);
                text.Append(" | ");
            }
            text.AppendLine();
            text.AppendLine(new string('-', 120));

            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    text.Append(row[column]?.ToString());
                    text.Append(" | ");
                }
                text.AppendLine();
            }

            WriteMinimalPdf(path, text.ToString());
        }

        private static void WriteMinimalPdf(string path, string body)
        {
            // Backslashes are escaped before parentheses, so the backslashes added for parentheses
            // are not doubled. Carriage returns are dropped so each line ends in a lone newline.
            string escaped = body.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", string.Empty);
            // Each newline closes the current string, draws it with Tj and moves down one 12-point
            // line with T*. The first line starts at x 40, y 760 on the 612 by 792 page.
            string stream = "BT\n/F1 10 Tf\n40 760 Td\n12 TL\n(" + escaped.Replace("\n", ") Tj\nT*\n(") + ") Tj\nET";
            // ASCII encoding turns any non-ASCII character into '?', so the byte count matches the
            // character count written as /Length.
            byte[] streamBytes = Encoding.ASCII.GetBytes(stream);

            using var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            using var sw = new StreamWriter(fs, Encoding.ASCII);
            sw.Write("%PDF-1.4\n");
            // Index 0 stays unused because object 0 is the free-list head, written below as the
            // fixed free entry.
            long[] offsets = new long[6];

            // The writer is flushed before each Position read, so offsets count bytes already in
            // the file and not text still buffered in the StreamWriter.
            sw.Flush();
            offsets[1] = fs.Position;
            sw.Write("1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n");
            sw.Flush();
            offsets[2] = fs.Position;
            sw.Write("2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n");
            sw.Flush();
            offsets[3] = fs.Position;
            sw.Write("3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >> endobj\n");
            sw.Flush();
            offsets[4] = fs.Position;
            sw.Write("4 0 obj << /Length " + streamBytes.Length + " >> stream\n");
            sw.Flush();
            // The stream bytes go straight to the FileStream, which is why the writer was flushed
            // just before; otherwise buffered text would land after them.
            fs.Write(streamBytes, 0, streamBytes.Length);
            sw.Write("\nendstream endobj\n");
            sw.Flush();
            offsets[5] = fs.Position;
            sw.Write("5 0 obj << /Type /Font /Subtype /Type1 /BaseFont /Courier >> endobj\n");

            sw.Flush();
            long xrefPos = fs.Position;
            sw.Write("xref\n0 6\n");
            sw.Write("0000000000 65535 f \n");
            for (int i = 1; i < offsets.Length; i++)
            {
                // Each entry is a 10-digit offset, a 5-digit generation and "n", followed by a
                // space and newline to fill the fixed 20 bytes per entry.
                sw.Write(offsets[i].ToString("0000000000") + " 00000 n \n");
            }

            // startxref holds the byte position where "xref" begins, captured after the final
            // flush.
            sw.Write("trailer << /Size 6 /Root 1 0 R >>\nstartxref\n" + xrefPos + "\n%%EOF");
        }
    }
}
