/*
 * Tests pin down the rules of the shared services: computer code format, unpadded Base32 output,
 * phone validation, and the exact CSV and PDF text written for one small table. SampleTable feeds
 * both export tests two rows with a comma, double quotes, parentheses and a line break, one for
 * each escaping rule.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using DayCareRecordingPelviTor.Services;
using DayCareRecordingPelviTor.Utilities;
using Xunit;

namespace DayCareRecordingPelviTor.Tests
{
    public class ServiceRuleTests
    {
        [Fact]
        public void ComputerCode_is_five_groups_of_five_and_empty_for_no_fingerprint()
        {
            // The pattern demands five hyphen-joined groups of five Base32 characters (A to Z, 2
            // to 7), 29 characters in all.
            Assert.Matches("^[A-Z2-7]{5}(-[A-Z2-7]{5}){4}$", ComputerCodeService.CreateFromFingerprint("ABC123XYZ"));
            Assert.Equal(ComputerCodeService.CreateFromFingerprint("ABC123XYZ"), ComputerCodeService.CreateFromFingerprint("ABC123XYZ"));
            // A whitespace-only fingerprint yields an empty string instead of a code.
            Assert.Equal(string.Empty, ComputerCodeService.CreateFromFingerprint("  "));
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("f", "MY")]
        [InlineData("fo", "MZXQ")]
        [InlineData("foo", "MZXW6")]
        [InlineData("foob", "MZXW6YQ")]
        [InlineData("fooba", "MZXW6YTB")]
        [InlineData("foobar", "MZXW6YTBOI")]
        public void Base32_matches_the_RFC_4648_vectors_without_padding(string text, string expected)
        {
            // Output length is the bit count divided by five, rounded up, with no padding: "f" is
            // 8 bits, so it gives two characters.
            Assert.Equal(expected, Base32Encoding.Encode(Encoding.ASCII.GetBytes(text)));
        }

        [Theory]
        [InlineData("+63 (2) 555-0101", true)]
        [InlineData("555-O101", false)]
        [InlineData(" ", false)]
        [InlineData(null, false)]
        public void IsPhoneLike_accepts_only_phone_characters(string value, bool expected)
        {
            // The second case has the letter O in place of zero, so a single non-phone character
            // rejects the value.
            Assert.Equal(expected, InputValidator.IsPhoneLike(value));
        }

        private static DataTable SampleTable()
        {
            var table = new DataTable();
            table.Columns.Add("Child");
            table.Columns.Add("Note");
            table.Rows.Add("Reyes, Ava", "said \"hi\"");
            table.Rows.Add("Ben (Cruz)", "line1\nline2");
            return table;
        }

        [Fact]
        public void Csv_export_quotes_commas_quotes_and_line_breaks()
        {
            var path = Path.GetTempFileName();

            new CsvExportService().Export(SampleTable(), path);

            var nl = Environment.NewLine;
            // Every field is quoted, inner quotes are doubled, and the embedded "\n" stays inside
            // its quotes, while each row, the last included, ends with Environment.NewLine.
            Assert.Equal("\"Child\",\"Note\"" + nl + "\"Reyes, Ava\",\"said \"\"hi\"\"\"" + nl + "\"Ben (Cruz)\",\"line1\nline2\"" + nl, File.ReadAllText(path));
        }

        [Fact]
        public void Pdf_export_writes_the_title_rows_and_trial_mark_only_when_asked()
        {
            var marked = Path.GetTempFileName();
            var plain = Path.GetTempFileName();

            new PdfExportService().ExportSimpleTable("Invoice Report", SampleTable(), marked, true);
            new PdfExportService().ExportSimpleTable("Invoice Report", SampleTable(), plain, false);

            var text = File.ReadAllText(marked, Encoding.ASCII);
            Assert.StartsWith("%PDF-1.4", text);
            Assert.Contains("(Invoice Report) Tj", text);
            Assert.Contains("(TRIAL VERSION) Tj", text);
            // Double quotes pass into the PDF string unchanged, and each cell here is followed by
            // the " | " separator.
            Assert.Contains("(Reyes, Ava | said \"hi\" | ) Tj", text);
            // Parentheses are escaped with backslashes, and the row's line break ends this text
            // line right after "line1".
            Assert.Contains("(Ben \\(Cruz\\) | line1) Tj", text);
            Assert.EndsWith("%%EOF", text);
            // The first Td position must lie within the MediaBox width and at least 10 units below
            // its height.
            var start = System.Text.RegularExpressions.Regex.Match(text, @"(\d+) (\d+) Td");
            var box = System.Text.RegularExpressions.Regex.Match(text, @"/MediaBox \[0 0 (\d+) (\d+)\]");
            Assert.InRange(int.Parse(start.Groups[1].Value), 0, int.Parse(box.Groups[1].Value));
            Assert.InRange(int.Parse(start.Groups[2].Value), 0, int.Parse(box.Groups[2].Value) - 10);
            Assert.DoesNotContain("TRIAL VERSION", File.ReadAllText(plain, Encoding.ASCII));
        }
    }
}
