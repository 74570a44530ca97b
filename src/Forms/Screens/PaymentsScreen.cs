/*
 * Lists invoice payment history filtered by child, status, payment mode and an optional date
 * range. It totals the listed rows and lets a dialog change the payment on the selected invoice.
 * RefreshData is the one path that rebuilds the child list, queries the invoice repository and
 * rebinds the grid; both the Search button and a successful update go through it. Updates are
 * refused while the licensing service reports read-only mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens
{
    public sealed class PaymentsScreen : UserControl, IRefreshableScreen
    {
        private readonly AppServices _services;
        /// <summary>
        /// Host callback, invoked at the start of every RefreshData so the banner is refreshed
        /// along with the list.
        /// </summary>
        private readonly Action _refreshBanner;
        private readonly ComboBox _childComboBox;
        private readonly ComboBox _statusComboBox;
        private readonly ComboBox _modeComboBox;
        private readonly CheckBox _dateCheckBox;
        private readonly DateTimePicker _fromPicker;
        private readonly DateTimePicker _toPicker;
        private readonly DataGridView _grid;
        private readonly Label _summaryLabel;
        public PaymentsScreen(AppServices services, Action refreshBanner)
        {
            _services = services;
            _refreshBanner = refreshBanner;
            BackColor = UiPalette.PageBack;
            var filterPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 54, AutoScroll = true, WrapContents = true, Padding = new Padding(0, 0, 0, 8) };
            _childComboBox = new ComboBox { Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
            _statusComboBox = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
            // The texts after "All" are passed to GetPaymentHistory exactly as written here.
            _statusComboBox.Items.AddRange(new object[] { "All", "Paid", "Unpaid", "Partial", "Waived", "Cancelled" });
            _modeComboBox = new ComboBox { Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            _modeComboBox.Items.AddRange(new object[] { "All", "Cash", "Bank Transfer", "Online" });
            _dateCheckBox = new CheckBox { Text = "Use Date", Width = 110 };
            _fromPicker = new DateTimePicker { Width = 120, Format = DateTimePickerFormat.Short };
            _toPicker = new DateTimePicker { Width = 120, Format = DateTimePickerFormat.Short };
            var searchButton = new Button { Text = "Search", Width = 90 };
            var updateButton = new Button { Text = "Update Selected Payment", Width = 120 };
            searchButton.Click += SearchButton_Click;
            updateButton.Click += UpdateButton_Click;
            filterPanel.Controls.Add(new Label { Text = "Child", Width = 40, Padding = new Padding(0, 8, 0, 0) });
            filterPanel.Controls.Add(_childComboBox);
            filterPanel.Controls.Add(_statusComboBox);
            filterPanel.Controls.Add(_modeComboBox);
            filterPanel.Controls.Add(_dateCheckBox);
            filterPanel.Controls.Add(_fromPicker);
            filterPanel.Controls.Add(_toPicker);
            filterPanel.Controls.Add(searchButton);
            filterPanel.Controls.Add(updateButton);
            // AutoGenerateColumns is off, so only the six columns below appear, each bound by
            // DataPropertyName. InvoiceId and TotalAmount are read in code but not shown as
            // columns.
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AutoGenerateColumns = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ScrollBars = ScrollBars.Both
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Invoice", DataPropertyName = nameof(PaymentHistoryItem.InvoiceNumber) });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Child", DataPropertyName = nameof(PaymentHistoryItem.ChildName) });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Parent", DataPropertyName = nameof(PaymentHistoryItem.ParentName) });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Status", DataPropertyName = nameof(PaymentHistoryItem.PaymentStatus) });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Mode", DataPropertyName = nameof(PaymentHistoryItem.PaymentMode) });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Payment Date", DataPropertyName = nameof(PaymentHistoryItem.PaymentDate) });
            _summaryLabel = new Label { Dock = DockStyle.Bottom, Height = 34, Padding = new Padding(8), BackColor = System.Drawing.Color.White };
            // WinForms docks controls in reverse order of adding, so the filter strip takes the
            // top, the summary label takes the bottom, and the grid fills what is left.
            Controls.Add(_grid);
            Controls.Add(_summaryLabel);
            Controls.Add(filterPanel);
        }
        public void RefreshData()
        {
            _refreshBanner();
            // The chosen child is kept before DataSource is replaced and restored by value
            // afterwards. On the first call nothing is bound yet, so there is nothing to restore.
            var selectedChildId = _childComboBox.SelectedValue;
            var lookup = _services.Children.GetLookupChildren(false).ToList();
            lookup.Insert(0, new Models.ChildRecord { ChildId = 0, FullName = "All Children" });
            _childComboBox.DataSource = lookup;
            _childComboBox.DisplayMember = nameof(Models.ChildRecord.FullName);
            _childComboBox.ValueMember = nameof(Models.ChildRecord.ChildId);
            if (selectedChildId != null)
            {
                _childComboBox.SelectedValue = selectedChildId;
            }

            // With no selection, 0 is used, which means all children. "All" (index 0) and no
            // selection switch the status and mode filters off.
            var childId = Convert.ToInt32(_childComboBox.SelectedValue ?? 0);
            // Dates count only when Use Date is checked, and both are cut to midnight with .Date.
            // The child and the dates are sent as null when not filtering, while mode and status
            // are sent as empty strings.
            var rows = _services.Invoices.GetPaymentHistory(
                childId == 0 ? (int?)null : childId,
                _modeComboBox.SelectedIndex > 0 ? Convert.ToString(_modeComboBox.SelectedItem) : string.Empty,
                _statusComboBox.SelectedIndex > 0 ? Convert.ToString(_statusComboBox.SelectedItem) : string.Empty,
                _dateCheckBox.Checked ? _fromPicker.Value.Date : (DateTime?)null,
                _dateCheckBox.Checked ? _toPicker.Value.Date : (DateTime?)null);
            // The footer sums TotalAmount over the same rows the grid shows. For example, 120.00
            // and 45.5 give "Total: $165.50" in a culture that uses a period as the decimal point.
            _grid.DataSource = new System.ComponentModel.BindingList<Models.PaymentHistoryItem>(rows);
            _summaryLabel.Text = "Total: $" + rows.Sum(x => x.TotalAmount).ToString("0.00");
        }
        private void UpdateButton_Click(object sender, EventArgs e)
        {
            // The read-only check comes first, so no dialog opens in that mode.
            if (_services.Licensing.IsReadOnly())
            {
                MessageBox.Show(this, "Activation required. Editing is disabled in read-only mode.", "Payment", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // With no current row, or a row not bound to a PaymentHistoryItem, the click does
            // nothing.
            var row = _grid.CurrentRow?.DataBoundItem as PaymentHistoryItem;
            if (row == null)
            {
                return;
            }

            // The dialog opens with the row's current status, mode and date. Only OK writes the
            // edited values for that InvoiceId and reloads the list. Note that UpdatePayment takes
            // status, date and mode, in that order.
            using (var form = new PaymentUpdateForm(row.PaymentStatus, row.PaymentMode, row.PaymentDate))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    _services.Invoices.UpdatePayment(row.InvoiceId, form.PaymentStatus, form.PaymentDate, form.PaymentMode);
                    RefreshData();
                }
            }
        }
        /// <summary>
        /// Search just reruns RefreshData, which also rebuilds the child list and refreshes the
        /// banner.
        /// </summary>
        private void SearchButton_Click(object sender, EventArgs e) => RefreshData();
    }
}
