/*
 * Shows a modal dialog that edits one InvoiceRecord in place. The constructor lays out labelled
 * controls in a two-column table, attaches the recalculation handlers, and then calls LoadData to
 * copy the record into the controls, using today's date, the supplied next invoice number and the
 * first status and mode entries where the record is blank. Edits to line items, the discount box
 * and the late-fee box call RecalculateTotals, which refreshes the subtotal and total labels.
 * SaveAndClose writes every control back into the same record object, rebuilds its Items and
 * totals, and sets DialogResult.OK. Text that does not parse as a number counts as zero
 * everywhere.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Forms
{
    public sealed class InvoiceEditForm : Form
    {
        private readonly ComboBox childCombo;
        private readonly DateTimePicker fromPicker;
        private readonly DateTimePicker toPicker;
        private readonly DataGridView itemsGrid;
        private readonly TextBox discountBox;
        private readonly TextBox lateFeeBox;
        private readonly ComboBox statusCombo;
        private readonly DateTimePicker paymentDatePicker;
        private readonly ComboBox paymentModeCombo;
        private readonly TextBox notesBox;
        private readonly Label invoiceNumberLabel;
        private readonly Label subtotalLabel;
        private readonly Label totalLabel;
        private readonly ChildRecord[] children;
        /// <summary>
        /// The record under edit. When the caller passes null, a new one is created here.
        /// SaveAndClose mutates this instance rather than a copy, so the caller reads the result
        /// through Invoice.
        /// </summary>
        private readonly InvoiceRecord invoice;

        /// <summary>
        /// nextInvoiceNumber is used only when the record has no invoice number of its own.
        /// children must not be null, because OrderBy runs on it directly.
        /// </summary>
        public InvoiceEditForm(InvoiceRecord invoice, ChildRecord[] children, string nextInvoiceNumber)
        {
            this.invoice = invoice ?? new InvoiceRecord();
            this.children = children;
            // An InvoiceId of zero selects the first title, which marks a record that has not been
            // saved yet.
            Text = this.invoice.InvoiceId == 0 ? a.j.엄얖() : a.j.엄엄();
            StartPosition = FormStartPosition.CenterParent;
            Width = 900;
            Height = 720;

            var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            // The first column is fixed at 180 pixels and the second takes the rest of the width.
            // AutoSize lets the table grow with the rows AddRow adds, and the outer panel scrolls
            // when they overflow.
            var grid = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(12), ColumnCount = 2 };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            invoiceNumberLabel = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            AddRow(grid, a.j.엄엔(), invoiceNumberLabel, 0);
            childCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            // The combo binds to a sorted copy of the children. SaveAndClose converts
            // SelectedValue with Convert.ToInt32, so the ValueMember property must hold an
            // integer-convertible child id.
            childCombo.DataSource = children.OrderBy(c => c.FullName).ToList();
            childCombo.DisplayMember = a.j.엄얻();
            childCombo.ValueMember = a.j.엄옅();
            AddRow(grid, a.j.엄얤(), childCombo, 1);
            fromPicker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };
            toPicker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };
            AddRow(grid, a.j.엄옃(), fromPicker, 2); AddRow(grid, a.j.엄얬(), toPicker, 3);
            // AllowUserToAddRows keeps a trailing placeholder row, which every loop over Rows
            // skips through IsNewRow. Column 0 holds the description and column 1 holds the
            // amount.
            itemsGrid = new DataGridView { Dock = DockStyle.Fill, Height = 220, AllowUserToAddRows = true, AllowUserToDeleteRows = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, ScrollBars = ScrollBars.Both };
            itemsGrid.Columns.Add(a.j.엄엇(), a.j.엄엇());
            itemsGrid.Columns.Add(a.j.엄엠(), a.j.엄엠());
            // Totals update when a cell edit is committed or a row is removed, not on every
            // keystroke within a cell.
            itemsGrid.CellEndEdit += (sender, e) => RecalculateTotals(); itemsGrid.RowsRemoved += (sender, e) => RecalculateTotals();
            AddRow(grid, a.j.엄엵(), itemsGrid, 4, 220);
            // Both boxes start with the same a.j.엄얹() value, which LoadData replaces with the
            // record's formatted amounts.
            discountBox = new TextBox { Dock = DockStyle.Fill, Text = a.j.엄얹() }; lateFeeBox = new TextBox { Dock = DockStyle.Fill, Text = a.j.엄얹() };
            // TextChanged fires on every keystroke, unlike the grid. While the text does not
            // parse, it counts as zero in the shown total.
            discountBox.TextChanged += (sender, e) => RecalculateTotals(); lateFeeBox.TextChanged += (sender, e) => RecalculateTotals();
            AddRow(grid, a.j.엄얠(), discountBox, 5); AddRow(grid, a.j.엄엕(), lateFeeBox, 6);
            subtotalLabel = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            totalLabel = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            AddRow(grid, a.j.엄었(), subtotalLabel, 7); AddRow(grid, a.j.엄엘(), totalLabel, 8);
            statusCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            // The first entry is also the fallback status in LoadData and SaveAndClose when none
            // is set.
            statusCombo.Items.AddRange(new object[] { a.j.엜(), a.j.엄엢(), a.j.엄엗() });
            AddRow(grid, a.j.엄엓(), statusCombo, 9);
            // ShowCheckBox lets the payment date stay unset. Its Checked state decides whether
            // PaymentDate has a value.
            paymentDatePicker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            AddRow(grid, a.j.엄엨(), paymentDatePicker, 10);
            paymentModeCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            paymentModeCombo.Items.AddRange(new object[] { a.j.엤(), a.j.엄엻(), a.j.엄얟(), a.j.엄엊(), a.j.엄엡() });
            AddRow(grid, a.j.엄옎(), paymentModeCombo, 11);
            notesBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 100, ScrollBars = ScrollBars.Vertical };
            AddRow(grid, a.j.엄얲(), notesBox, 12, 100);
            panel.Controls.Add(grid);

            // With right-to-left flow, save is added first and sits at the right edge, with cancel
            // to its left.
            var footer = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 52, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(12) };
            var save = new Button { Text = a.j.옐(), Width = 100 }; var cancel = new Button { Text = a.j.옆(), Width = 100 };
            // Cancel only sets DialogResult, which closes the modal dialog without touching the
            // record. Save closes the dialog only if SaveAndClose passes its child check.
            save.Click += (sender, e) => SaveAndClose(); cancel.Click += (sender, e) => { DialogResult = DialogResult.Cancel; };
            footer.Controls.Add(save); footer.Controls.Add(cancel);
            // Docking processes the last-added control first, so the footer claims the bottom
            // strip and the fill panel takes the remaining space.
            Controls.Add(panel); Controls.Add(footer);
            // LoadData runs after all handlers are attached, so its text assignments already
            // trigger recalculation before its final explicit call.
            LoadData(nextInvoiceNumber);
        }

        public ChildRecord[] Children { get { return children; } }
        public InvoiceRecord Invoice { get { return invoice; } }

        /// <summary>
        /// Copies the record into the controls, substituting defaults for unset fields, and
        /// finishes by computing the totals once.
        /// </summary>
        private void LoadData(string nextInvoiceNumber)
        {
            invoiceNumberLabel.Text = string.IsNullOrWhiteSpace(invoice.InvoiceNumber) ? nextInvoiceNumber : invoice.InvoiceNumber;
            // default(DateTime) marks a period that was never set, and today's date replaces it.
            // The same applies to the end date on the next line.
            fromPicker.Value = invoice.BillingPeriodFrom == default(DateTime) ? DateTime.Today : invoice.BillingPeriodFrom;
            toPicker.Value = invoice.BillingPeriodTo == default(DateTime) ? DateTime.Today : invoice.BillingPeriodTo;
            // The amounts are formatted with the same a.j.엄얹() argument that RecalculateTotals
            // uses for the labels.
            discountBox.Text = invoice.DiscountAmount.ToString(a.j.엄얹()); lateFeeBox.Text = invoice.LateFee.ToString(a.j.엄얹());
            statusCombo.SelectedItem = string.IsNullOrWhiteSpace(invoice.PaymentStatus) ? a.j.엜() : invoice.PaymentStatus;
            paymentModeCombo.SelectedItem = string.IsNullOrWhiteSpace(invoice.PaymentMode) ? a.j.엤() : invoice.PaymentMode;
            paymentDatePicker.Checked = invoice.PaymentDate.HasValue; paymentDatePicker.Value = invoice.PaymentDate ?? DateTime.Today;
            notesBox.Text = invoice.Notes ?? string.Empty;
            // The combo keeps the binding's default selection unless the record already names a
            // child.
            if (invoice.ChildId != 0) childCombo.SelectedValue = invoice.ChildId;
            // Each stored item becomes one row. An invoice with no items gets a single blank row
            // instead, so there is a row ready to type into.
            foreach (var item in invoice.Items) itemsGrid.Rows.Add(item.Description, item.Amount.ToString(a.j.엄얹()));
            if (invoice.Items.Count == 0) itemsGrid.Rows.Add();
            RecalculateTotals();
        }

        /// <summary>
        /// Requires a selected child. Without one, it shows a warning and returns, leaving the
        /// dialog open and the record unchanged.
        /// </summary>
        private void SaveAndClose()
        {
            if (childCombo.SelectedValue == null) { MessageBox.Show(this, a.j.엄엮(), a.j.얺(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return; }
            // The saved number is whatever the label shows, so a new invoice takes
            // nextInvoiceNumber.
            invoice.InvoiceNumber = invoiceNumberLabel.Text; invoice.ChildId = Convert.ToInt32(childCombo.SelectedValue);
            invoice.BillingPeriodFrom = fromPicker.Value.Date; invoice.BillingPeriodTo = toPicker.Value.Date;
            invoice.DiscountAmount = ParseDecimal(discountBox.Text); invoice.LateFee = ParseDecimal(lateFeeBox.Text);
            invoice.PaymentStatus = Convert.ToString(statusCombo.SelectedItem ?? a.j.엜()); invoice.PaymentDate = paymentDatePicker.Checked ? (DateTime?)paymentDatePicker.Value.Date : null;
            invoice.PaymentMode = Convert.ToString(paymentModeCombo.SelectedItem ?? string.Empty); invoice.Notes = notesBox.Text.Trim();
            // CreatedOn is set only the first time an invoice is saved, and later edits keep it.
            invoice.CreatedOn = invoice.CreatedOn == default(DateTime) ? DateTime.Now : invoice.CreatedOn;
            // Items is rebuilt from the grid rather than merged, so rows deleted in the grid
            // disappear from the record.
            invoice.Items.Clear();
            foreach (DataGridViewRow row in itemsGrid.Rows)
            {
                if (row.IsNewRow) continue; var description = Convert.ToString(row.Cells[0].Value); var amount = Convert.ToString(row.Cells[1].Value);
                // Only rows with neither a description nor an amount are dropped, so the saved
                // subtotal matches the one shown.
                if (string.IsNullOrWhiteSpace(description) && string.IsNullOrWhiteSpace(amount)) continue; invoice.Items.Add(new InvoiceItemRecord { Description = description.Trim(), Amount = ParseDecimal(amount) });
            }
            // Example: amounts 100 and 50 with discount 20 and late fee 5 give a subtotal of 150
            // and a total of 150 - 20 + 5 = 135. Nothing here bounds the total below zero.
            invoice.Subtotal = invoice.Items.Sum(i => i.Amount); invoice.TotalAmount = invoice.Subtotal - invoice.DiscountAmount + invoice.LateFee; DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Uses the same formula as SaveAndClose, but reads the grid directly instead of Items, so
        /// it can run before anything is saved.
        /// </summary>
        private void RecalculateTotals()
        {
            // Like the save, this counts every committed row, including ones with no description.
            decimal subtotal = 0m; foreach (DataGridViewRow row in itemsGrid.Rows) if (!row.IsNewRow) subtotal += ParseDecimal(Convert.ToString(row.Cells[1].Value));
            decimal total = subtotal - ParseDecimal(discountBox.Text) + ParseDecimal(lateFeeBox.Text);
            subtotalLabel.Text = subtotal.ToString(a.j.엄얹()); totalLabel.Text = total.ToString(a.j.엄얹());
        }

        /// <summary>
        /// Null, empty or unparseable text gives 0. decimal.TryParse uses the current culture's
        /// number format.
        /// </summary>
        private static decimal ParseDecimal(string text) { decimal v; return decimal.TryParse(text, out v) ? v : 0m; }
        /// <summary>
        /// Row styles are added only until they cover rowIndex, so height applies only to newly
        /// created rows. For example, calling with row 4 and height 220 when four styles exist adds
        /// one 220-pixel style, so rows must be added in ascending order.
        /// </summary>
        private static void AddRow(TableLayoutPanel grid, string labelText, Control control, int rowIndex, int height = 36)
        {
            while (grid.RowStyles.Count <= rowIndex) grid.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            grid.Controls.Add(new Label { Text = labelText, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, rowIndex);
            grid.Controls.Add(control, 1, rowIndex);
        }
    }
}
