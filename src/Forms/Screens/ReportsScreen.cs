/*
 * Runs the chosen report through the report repository into a DataTable and shows it in a grid,
 * then prints that same table or exports it to CSV or PDF. RefreshData rebuilds the child list and
 * runs the selected report, and the Run button reruns it with the current filters. The last table
 * is kept in a field so that printing and exporting use exactly what was loaded. The print and PDF
 * calls are also told whether the product is unlicensed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Forms.Screens
{
    public sealed class ReportsScreen : UserControl, IRefreshableScreen
    {
        private readonly AppServices _services;
        private readonly ComboBox _reportTypeComboBox;
        private readonly ComboBox _childComboBox;
        private readonly ComboBox _statusComboBox;
        private readonly ComboBox _paymentModeComboBox;
        private readonly DateTimePicker _fromDatePicker;
        private readonly DateTimePicker _toDatePicker;
        private readonly DataGridView _grid;
        /// <summary>
        /// Null until the first report runs, and each run replaces it. The print and export
        /// handlers return early while it is null.
        /// </summary>
        private System.Data.DataTable _dataTable;
        public ReportsScreen(AppServices services)
        {
            _services = services;
            BackColor = DayCareRecordingPelviTor.Utilities.UiPalette.PageBack;
            var filterPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 48, AutoScroll = true };
            _reportTypeComboBox = new ComboBox { Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            // These display strings are also passed as ReportType and used as the print and PDF
            // title, so each must be a type that RunReport knows.
            _reportTypeComboBox.Items.AddRange(new object[] { "Attendance", "DailyReport", "Children", "Invoice", "Payment" });
            // Selecting index 0 up front means the first run asks for Attendance rather than an
            // empty report type.
            _reportTypeComboBox.SelectedIndex = 0;
            _childComboBox = new ComboBox { Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
            _statusComboBox = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
            _statusComboBox.Items.AddRange(new object[] { "All", "Paid", "Unpaid", "Partial", "Waived", "Cancelled" });
            _paymentModeComboBox = new ComboBox { Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            _paymentModeComboBox.Items.AddRange(new object[] { "All", "Cash", "Bank Transfer", "Online" });
            // Unlike the payments screen, the date pickers have no on/off switch, so every request
            // carries both dates.
            _fromDatePicker = new DateTimePicker { Width = 120, Format = DateTimePickerFormat.Short };
            _toDatePicker = new DateTimePicker { Width = 120, Format = DateTimePickerFormat.Short };
            var runButton = new Button { Text = "Run", Width = 90 };
            var printButton = new Button { Text = "Print", Width = 80 };
            var csvButton = new Button { Text = "Export CSV", Width = 100 };
            var pdfButton = new Button { Text = "Export PDF", Width = 100 };
            runButton.Click += RunButton_Click;
            printButton.Click += PrintButton_Click;
            csvButton.Click += CsvButton_Click;
            pdfButton.Click += PdfButton_Click;
            filterPanel.Controls.AddRange(new Control[] { _reportTypeComboBox, _childComboBox, _statusComboBox, _paymentModeComboBox, _fromDatePicker, _toDatePicker, runButton, printButton, csvButton, pdfButton });
            // No columns are defined, so the grid shows the columns of whichever DataTable is
            // bound.
            _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells, ScrollBars = ScrollBars.Both };
            Controls.Add(_grid);
            // The grid is added first and the filter strip last, so the strip docks to the top and
            // the grid fills the space below it.
            Controls.Add(filterPanel);
        }
        public void RefreshData()
        {
            // Unlike the payments screen, the chosen child is not saved before rebinding, so a
            // child picked earlier is not restored here.
            var children = _services.Children.GetLookupChildren(false).ToList();
            children.Insert(0, new ChildRecord { ChildId = 0, FullName = "All Children" });
            _childComboBox.DataSource = children;
            _childComboBox.DisplayMember = nameof(ChildRecord.FullName);
            _childComboBox.ValueMember = nameof(ChildRecord.ChildId);
            RunSelectedReport();
        }
        private void RunSelectedReport()
        {
            // Id 0 is the inserted "All Children" entry and turns into a null child filter; "All"
            // (index 0) and no selection switch the status and mode filters off.
            var childId = Convert.ToInt32(_childComboBox.SelectedValue ?? 0);
            // Both dates are sent with their time part cut off, whatever the report type.
            _dataTable = _services.Reports.RunReport(new ReportRequest
            {
                ReportType = Convert.ToString(_reportTypeComboBox.SelectedItem),
                ChildId = childId == 0 ? (int?)null : childId,
                Status = _statusComboBox.SelectedIndex > 0 ? Convert.ToString(_statusComboBox.SelectedItem) : string.Empty,
                PaymentMode = _paymentModeComboBox.SelectedIndex > 0 ? Convert.ToString(_paymentModeComboBox.SelectedItem) : string.Empty,
                DateFrom = _fromDatePicker.Value.Date,
                DateTo = _toDatePicker.Value.Date
            });
            _grid.DataSource = _dataTable;
        }
        private void PdfButton_Click(object sender, EventArgs e)
        {
            if (_dataTable == null)
            {
                return;
            }

            // The export runs only when OK is chosen. Its last argument is true when GetStatus
            // reports the product as not licensed, and that status is read again on each export.
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = "PDF files (*.pdf)|*.pdf";
                dlg.FileName = "report.pdf";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    _services.PdfExport.ExportSimpleTable(Convert.ToString(_reportTypeComboBox.SelectedItem), _dataTable, dlg.FileName, !_services.Licensing.GetStatus().IsLicensed);
                }
            }
        }
        private void CsvButton_Click(object sender, EventArgs e)
        {
            if (_dataTable == null)
            {
                return;
            }

            // The CSV export takes only the table and the path, with no title and no license flag.
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = "CSV files (*.csv)|*.csv";
                dlg.FileName = "report.csv";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    _services.CsvExport.Export(_dataTable, dlg.FileName);
                }
            }
        }
        private void PrintButton_Click(object sender, EventArgs e)
        {
            if (_dataTable == null)
            {
                return;
            }

            // Printing opens no save dialog here and passes the same title and unlicensed flag as
            // the PDF export.
            _services.Print.PrintTable(Convert.ToString(_reportTypeComboBox.SelectedItem), _dataTable, !_services.Licensing.GetStatus().IsLicensed);
        }
        private void RunButton_Click(object sender, EventArgs e) => RunSelectedReport();
    }
}
