/*
 * Shows a filterable invoice grid and lets the user create, edit, print or export one invoice as
 * PDF. RefreshData rebuilds the child filter list, then asks the invoice service for rows matching
 * the child, status and optional date range, and binds them to the grid as InvoiceListRow items.
 * Create and edit open InvoiceEditForm, save its Invoice only on OK, and then call RefreshData so
 * the grid shows the change. Print and PDF both reload the selected invoice by ID and flatten it
 * through BuildPrintTable, passing a flag that is true when the licensing status reports not
 * licensed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Resources;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens;

/// <summary>
/// Invoice list, create / edit, print and PDF export.
/// </summary>
public sealed class BillingScreen : UserControl, IRefreshableScreen
{
    /// <summary>
    /// Services bundle that every handler goes through for children, invoices, licensing, printing
    /// and PDF export.
    /// </summary>
    private readonly AppServices _services;
    /// <summary>
    /// Callback run at the start of each RefreshData so the host's banner is updated together with
    /// the grid.
    /// </summary>
    private readonly Action _refreshBanner;
    /// <summary>
    /// Bound in RefreshData to the child list with an extra entry of ChildId 0 at the top, which
    /// stands for no child filter.
    /// </summary>
    private readonly ComboBox _filterChild;
    private readonly ComboBox _filterStatus;
    private readonly DateTimePicker _filterFrom;
    private readonly DateTimePicker _filterTo;
    /// <summary>
    /// The two pickers' dates are passed as the range only while this is checked; otherwise both
    /// bounds go to the service as null.
    /// </summary>
    private readonly CheckBox _useDateRange;
    private readonly DataGridView _grid;

    public BillingScreen(AppServices services, Action refreshBanner)
    {
        _services = services;
        _refreshBanner = refreshBanner;
        BackColor = UiPalette.PageBack;

        // Filter controls and action buttons share one wrapping, scrollable strip docked at the
        // top.
        var fs = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 52, Padding = new Padding(0, 0, 0, 8), AutoScroll = true, WrapContents = true };
        _filterChild = new ComboBox { Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        _filterStatus = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
        // The empty first item and a null selection both reach GetInvoices as an empty string; any
        // other selected text is passed as it stands.
        _filterStatus.Items.AddRange(new object[] { "", AppStrings.B_01(), AppStrings.B_02(), "Overdue" });
        _filterFrom = new DateTimePicker { Width = 120, Format = DateTimePickerFormat.Short };
        _filterTo = new DateTimePicker { Width = 120, Format = DateTimePickerFormat.Short };
        _useDateRange = new CheckBox { Text = AppStrings.B_03(), Width = 110 };

        fs.Controls.Add(new Label { Text = AppStrings.Col_Child, Width = 40, Padding = new Padding(0, 8, 0, 0) });
        fs.Controls.Add(_filterChild);
        fs.Controls.Add(new Label { Text = AppStrings.AdminLbl_Status, Width = 46, Padding = new Padding(0, 8, 0, 0) });
        fs.Controls.Add(_filterStatus);
        fs.Controls.Add(_useDateRange);
        fs.Controls.Add(_filterFrom);
        fs.Controls.Add(_filterTo);

        var refresh = new Button { Text = AppStrings.B_04(), Width = 90 };
        refresh.Click += (_, _) => RefreshData();
        var create = new Button { Text = AppStrings.B_05(), Width = 120 };
        create.Click += OnCreate;
        var edit = new Button { Text = AppStrings.B_06(), Width = 110 };
        edit.Click += OnEdit;
        var print = new Button { Text = AppStrings.B_07(), Width = 110 };
        print.Click += OnPrint;
        var pdf = new Button { Text = AppStrings.B_08(), Width = 100 };
        pdf.Click += OnPdf;

        fs.Controls.Add(refresh);
        fs.Controls.Add(create);
        fs.Controls.Add(edit);
        fs.Controls.Add(print);
        fs.Controls.Add(pdf);

        // The grid is read-only with full-row selection; the handlers read CurrentRow's bound
        // InvoiceListRow to find which invoice to act on.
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
        // Columns are declared by hand and bound through DataPropertyName, and nameof ties each
        // one to an InvoiceListRow property, so renaming a property breaks the build here instead
        // of leaving an empty column.
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.B_09(), DataPropertyName = nameof(InvoiceListRow.InvoiceNumber) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.Col_Child, DataPropertyName = nameof(InvoiceListRow.ChildName) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.Form_Created, DataPropertyName = nameof(InvoiceListRow.CreatedOn) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.B_10(), DataPropertyName = nameof(InvoiceListRow.BillingPeriodTo) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.B_11(), DataPropertyName = nameof(InvoiceListRow.TotalAmount) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.AdminLbl_Status, DataPropertyName = nameof(InvoiceListRow.PaymentStatus) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.B_12(), DataPropertyName = nameof(InvoiceListRow.PaymentDate) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.B_16(), DataPropertyName = nameof(InvoiceListRow.PaymentMode) });

        // The Fill grid is added before the top strip so the strip docks first and the grid gets
        // the remaining space.
        Controls.Add(_grid);
        Controls.Add(fs);
    }

    public void RefreshData()
    {
        _refreshBanner();
        // The current child is read before DataSource is replaced, because rebinding resets the
        // selection; on the first call nothing is bound yet, so this is null and the All entry
        // stays selected.
        var selectedChild = _filterChild.SelectedValue;
        var children = _services.Children.GetLookupChildren(false).ToList();
        children.Insert(0, new ChildRecord { ChildId = 0, FullName = AppStrings.All });
        _filterChild.DataSource = children;
        _filterChild.DisplayMember = nameof(ChildRecord.FullName);
        _filterChild.ValueMember = nameof(ChildRecord.ChildId);
        if (selectedChild != null)
        {
            _filterChild.SelectedValue = selectedChild;
        }

        // Example: with All selected, SelectedValue is 0, so childId is 0 and null is passed; with
        // a child whose id is 7 selected, 7 is passed.
        var childId = Convert.ToInt32(_filterChild.SelectedValue ?? 0);
        var rows = _services.Invoices.GetInvoices(
            childId != 0 ? childId : null,
            Convert.ToString(_filterStatus.SelectedItem ?? string.Empty),
            _useDateRange.Checked ? _filterFrom.Value.Date : null,
            _useDateRange.Checked ? _filterTo.Value.Date : null);

        _grid.DataSource = new BindingList<InvoiceListRow>(rows);
    }

    private void OnCreate(object? sender, EventArgs e)
    {
        // When licensing refuses, a notice is shown and no dialog opens, so nothing is saved.
        if (!_services.Licensing.CanCreateInvoices())
        {
            MessageBox.Show(this, AppStrings.MsgLimitInvoice, AppStrings.Title_License, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // Editors get GetLookupChildren(true), while the filter uses false.
        var children = _services.Children.GetLookupChildren(true).ToArray();
        // A fresh InvoiceRecord is paired with the next number from the invoice service; the
        // number is fetched before the dialog opens, even if the user then cancels.
        using var dialog = new InvoiceEditForm(new InvoiceRecord(), children, _services.Invoices.GenerateNextInvoiceNumber());
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            // Saving happens only on OK, so a cancelled dialog leaves the store untouched;
            // RefreshData then rebinds the grid to include the new row.
            _services.Invoices.Save(dialog.Invoice);
            RefreshData();
        }
    }

    private void OnEdit(object? sender, EventArgs e)
    {
        // In read-only mode the notice shows even when no row is selected, because this check
        // comes first.
        if (_services.Licensing.IsReadOnly())
        {
            MessageBox.Show(this, AppStrings.MsgReadOnlyEdit, AppStrings.Title_Notice, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // With no current row bound to an InvoiceListRow, such as in an empty grid, the handler
        // does nothing.
        if (_grid.CurrentRow?.DataBoundItem is not InvoiceListRow row)
        {
            return;
        }

        // The full invoice is reloaded by ID because the list row carries only summary fields; the
        // existing number is passed through unchanged.
        var invoice = _services.Invoices.GetInvoice(row.InvoiceId);
        var children = _services.Children.GetLookupChildren(true).ToArray();
        using var dialog = new InvoiceEditForm(invoice, children, row.InvoiceNumber);
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            _services.Invoices.Save(dialog.Invoice);
            RefreshData();
        }
    }

    private void OnPrint(object? sender, EventArgs e)
    {
        var invoice = GetSelectedInvoice();
        if (invoice == null)
        {
            return;
        }

        var table = BuildPrintTable(invoice);
        // The print title is B_13 followed by the invoice number, and the last argument is true
        // whenever the license status is not licensed.
        _services.Print.PrintTable(AppStrings.B_13() + invoice.InvoiceNumber, table, !_services.Licensing.GetStatus().IsLicensed);
    }

    private void OnPdf(object? sender, EventArgs e)
    {
        var invoice = GetSelectedInvoice();
        if (invoice == null)
        {
            return;
        }

        // The suggested file name is the invoice number plus the PDF extension string.
        using var save = new SaveFileDialog { Filter = AppStrings.DlgPdfFilter, FileName = invoice.InvoiceNumber + AppStrings.DlgPdfExt };
        if (save.ShowDialog(this) == DialogResult.OK)
        {
            // The table is built only after a path is chosen, so cancelling the dialog skips that
            // work.
            var table = BuildPrintTable(invoice);
            _services.PdfExport.ExportSimpleTable(AppStrings.B_13() + invoice.InvoiceNumber, table, save.FileName, !_services.Licensing.GetStatus().IsLicensed);
        }
    }

    /// <summary>
    /// Returns null when no row is current, which lets print and PDF return silently; otherwise the
    /// invoice is fetched fresh from the service.
    /// </summary>
    private InvoiceRecord? GetSelectedInvoice()
    {
        if (_grid.CurrentRow?.DataBoundItem is InvoiceListRow row)
        {
            return _services.Invoices.GetInvoice(row.InvoiceId);
        }

        return null;
    }

    /// <summary>
    /// Flattens an invoice into seven string columns: one row per line item that repeats the header
    /// fields, followed by four summary rows. Example: two items give six rows, and an invoice with
    /// no items still gives the four summary rows.
    /// </summary>
    private static DataTable BuildPrintTable(InvoiceRecord invoice)
    {
        var table = new DataTable();
        // nameof yields the plain property names as header text for these columns, while the other
        // headers come from AppStrings or literals.
        table.Columns.Add(nameof(InvoiceListRow.InvoiceNumber));
        table.Columns.Add(AppStrings.Form_ServicePeriod);
        table.Columns.Add(AppStrings.Cal_Invoice + " " + AppStrings.Form_To);
        table.Columns.Add(nameof(InvoiceListRow.PaymentStatus));
        table.Columns.Add(nameof(InvoiceListRow.PaymentMode));
        table.Columns.Add("Line");
        table.Columns.Add("Amount");

        foreach (var item in invoice.Items)
        {
            // Dates are fixed to yyyy-MM-dd and amounts to two decimals, so an amount of 12.5
            // becomes "12.50".
            table.Rows.Add(invoice.InvoiceNumber, invoice.BillingPeriodFrom.ToString("yyyy-MM-dd"), invoice.BillingPeriodTo.ToString("yyyy-MM-dd"), invoice.PaymentStatus, invoice.PaymentMode, item.Description, item.Amount.ToString("0.00"));
        }

        // Each summary row keeps the invoice number and blanks the period, status and mode cells,
        // with its label in the Line column and its value in Amount.
        table.Rows.Add(invoice.InvoiceNumber, "", "", "", "", AppStrings.B_17(), invoice.Subtotal.ToString("0.00"));
        table.Rows.Add(invoice.InvoiceNumber, "", "", "", "", AppStrings.B_14(), invoice.DiscountAmount.ToString("0.00"));
        table.Rows.Add(invoice.InvoiceNumber, "", "", "", "", AppStrings.B_15(), invoice.LateFee.ToString("0.00"));
        table.Rows.Add(invoice.InvoiceNumber, "", "", "", "", AppStrings.B_11(), invoice.TotalAmount.ToString("0.00"));
        return table;
    }
}
