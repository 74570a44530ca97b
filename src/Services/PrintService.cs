/*
 * Shows a print preview of a DataTable as plain text lines: a bold title, an optional trial
 * watermark, a header of column names, and one line per row, with values joined by " | ".
 * PrintTable only attaches a PrintPage handler and opens the modal preview, which calls that
 * handler when it renders. All drawing happens in the handler, which creates and disposes its
 * fonts on every call.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class PrintService
    {
        public void PrintTable(string title, DataTable table, bool includeTrialWatermark)
        {
            var document = new PrintDocument();
            document.PrintPage += (sender, e) =>
            {
                // Vertical position: the title is at 40, and the next line is at 75; with the
                // watermark, the header moves to 110 and the first row to 132, otherwise they are
                // at 75 and 97.
                var yPosition = 40f;
                using (var titleFont = new Font(BrandingCatalog.ProductHeadingFontName, 14, FontStyle.Bold))
                using (var headerFont = new Font(BrandingCatalog.ProductHeadingFontName, 9))
                using (var watermarkFont = new Font(BrandingCatalog.ProductHeadingFontName, 16, FontStyle.Bold))
                {
                    e.Graphics.DrawString(title, titleFont, Brushes.Black, 40, yPosition);
                    yPosition += 35;

                    if (includeTrialWatermark)
                    {
                        e.Graphics.DrawString(ProductIdentity.TrialWatermark, watermarkFont, Brushes.SteelBlue, 40, yPosition);
                        yPosition += 35;
                    }

                    // Column names are drawn in table order, and each row below uses the same
                    // order, so values line up by position only.
                    e.Graphics.DrawString(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(column => column.ColumnName)), headerFont, Brushes.Black, 40, yPosition);
                    yPosition += 22;
                    foreach (DataRow row in table.Rows)
                    {
                        // Convert.ToString renders each cell; DBNull becomes an empty string, so
                        // missing values leave adjacent separators.
                        e.Graphics.DrawString(
                            string.Join(" | ", table.Columns.Cast<DataColumn>().Select(column => Convert.ToString(row[column]))),
                            headerFont,
                            Brushes.Black,
                            40,
                            yPosition);
                        yPosition += 18;
                        // Drawing stops once the next row would start within 30 units of the
                        // bottom margin. HasMorePages is never set, so the preview shows a single
                        // page.
                        if (yPosition > e.MarginBounds.Bottom - 30)
                        {
                            break;
                        }
                    }
                }
            };

            using (var previewDialog = new PrintPreviewDialog())
            {
                previewDialog.Document = document;
                previewDialog.Width = 1100;
                previewDialog.Height = 800;
                // Blocks until the user closes the preview; the using block then disposes the
                // dialog.
                previewDialog.ShowDialog();
            }
        }
    }
}
