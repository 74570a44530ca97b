/*
 * Shows a small modal dialog that edits only a payment's status, mode and date. The constructor
 * fills the controls from the current values, falling back to the first entry in each list and to
 * today's date. After OK, the caller reads the choices back through the three properties. Save
 * only sets DialogResult and performs no checks.
 */
using System;
using System.Windows.Forms;

namespace DayCareRecordingPelviTor.Forms
{
    public sealed class PaymentUpdateForm : Form
    {
        private readonly ComboBox statusCombo;
        private readonly ComboBox modeCombo;
        private readonly DateTimePicker paymentDatePicker;

        public PaymentUpdateForm(string currentStatus, string currentMode, DateTime? currentDate)
        {
            Text = a.j.엄염();
            StartPosition = FormStartPosition.CenterParent;
            Width = 420;
            Height = 240;
            var panel = new TableLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(12), ColumnCount = 2 };
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // These lists match the status and mode lists in InvoiceEditForm.
            statusCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList }; statusCombo.Items.AddRange(new object[] { a.j.엜(), a.j.엄엢(), a.j.엄엗() });
            modeCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList }; modeCombo.Items.AddRange(new object[] { a.j.엤(), a.j.엄엻(), a.j.엄얟(), a.j.엄엊(), a.j.엄엡() });
            paymentDatePicker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short, ShowCheckBox = true };
            AddRow(panel, a.j.얜(), statusCombo, 0); AddRow(panel, a.j.엄옎(), modeCombo, 1); AddRow(panel, a.j.엄엨(), paymentDatePicker, 2);
            // A blank current status selects the first entry, as InvoiceEditForm does.
            statusCombo.SelectedItem = string.IsNullOrWhiteSpace(currentStatus) ? a.j.엜() : currentStatus;
            modeCombo.SelectedItem = string.IsNullOrWhiteSpace(currentMode) ? a.j.엤() : currentMode;
            // Value is set even when the box is unchecked, so the picker shows today's date if the
            // user ticks it.
            paymentDatePicker.Checked = currentDate.HasValue; paymentDatePicker.Value = currentDate ?? DateTime.Today;
            var footer = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 48, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(12) };
            var save = new Button { Text = a.j.옐(), Width = 100 }; var cancel = new Button { Text = a.j.옆(), Width = 100 };
            save.Click += (sender, e) => { DialogResult = DialogResult.OK; }; cancel.Click += (sender, e) => { DialogResult = DialogResult.Cancel; };
            footer.Controls.Add(save); footer.Controls.Add(cancel); Controls.Add(panel); Controls.Add(footer);
        }

        /// <summary>
        /// With no selection, Convert.ToString returns an empty string rather than null.
        /// </summary>
        public string PaymentStatus { get { return Convert.ToString(statusCombo.SelectedItem); } }
        public string PaymentMode { get { return Convert.ToString(modeCombo.SelectedItem); } }
        /// <summary>
        /// The property returns null when the box is unchecked. Otherwise it returns the date with
        /// its time part dropped.
        /// </summary>
        public DateTime? PaymentDate { get { return paymentDatePicker.Checked ? (DateTime?)paymentDatePicker.Value.Date : null; } }

        /// <summary>
        /// Every row gets a fixed 40-pixel height, and rows must be added in ascending order.
        /// </summary>
        private static void AddRow(TableLayoutPanel panel, string labelText, Control control, int rowIndex)
        {
            while (panel.RowStyles.Count <= rowIndex) panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 40));
            panel.Controls.Add(new Label { Text = labelText, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, rowIndex);
            panel.Controls.Add(control, 1, rowIndex);
        }
    }
}
