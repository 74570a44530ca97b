/*
 * Edits the centre's settings. RefreshData loads each value from the settings repository by key
 * into its own text box. Save trims every box and writes all seven back in one dictionary. The
 * rows sit in a two-column table inside a scrolling panel, with labels on the left and inputs on
 * the right.
 */
using System;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens
{
    public sealed class SettingsScreen : UserControl, IRefreshableScreen
    {
        private readonly AppServices _services;
        private readonly TextBox _centreNameTextBox;
        private readonly TextBox _centreAddressTextBox;
        private readonly TextBox _phoneTextBox;
        private readonly TextBox _emailTextBox;
        private readonly TextBox _paymentNotesTextBox;
        private readonly TextBox _invoiceFooterTextBox;
        private readonly TextBox _licenseNotesTextBox;
        public SettingsScreen(AppServices services)
        {
            _services = services;
            BackColor = UiPalette.PageBack;
            // The table sizes itself to its content and is docked at the top of an AutoScroll
            // panel, so a tall form scrolls instead of being clipped.
            var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            var layout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(12), ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _centreNameTextBox = AddTextRow(layout, "Centre Name", 0);
            _centreAddressTextBox = AddMultilineRow(layout, "Centre Address", 1);
            _phoneTextBox = AddTextRow(layout, "Phone", 2);
            _emailTextBox = AddTextRow(layout, "Email", 3);
            _paymentNotesTextBox = AddMultilineRow(layout, "Payment Notes", 4);
            _invoiceFooterTextBox = AddTextRow(layout, "Invoice Footer", 5);
            // Each row index is passed explicitly, 0 to 6, so Add creates one row style per call,
            // and the save button sits in column 1 of row 7.
            _licenseNotesTextBox = AddTextRow(layout, "License Notes", 6);
            var saveButton = new Button { Text = "Save Settings", Width = 120 };
            saveButton.Click += SaveButton_Click;
            layout.Controls.Add(saveButton, 1, 7);
            panel.Controls.Add(layout);
            Controls.Add(panel);
        }
        public void RefreshData()
        {
            var values = _services.Settings.GetAll();
            // Each of the seven keys is read with the indexer and has no fallback value.
            _centreNameTextBox.Text = values[AppSettingKeys.CentreName];
            _centreAddressTextBox.Text = values[AppSettingKeys.CentreAddress];
            _phoneTextBox.Text = values[AppSettingKeys.Phone];
            _emailTextBox.Text = values[AppSettingKeys.Email];
            _paymentNotesTextBox.Text = values[AppSettingKeys.PaymentNotes];
            _invoiceFooterTextBox.Text = values[AppSettingKeys.InvoiceFooter];
            _licenseNotesTextBox.Text = values[AppSettingKeys.LicenseNotes];
        }
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // All seven fields are trimmed and saved together, even ones left unchanged, and an
            // emptied box is saved as an empty string.
            var values = new System.Collections.Generic.Dictionary<string, string>
            {
                { AppSettingKeys.CentreName, _centreNameTextBox.Text.Trim() },
                { AppSettingKeys.CentreAddress, _centreAddressTextBox.Text.Trim() },
                { AppSettingKeys.Phone, _phoneTextBox.Text.Trim() },
                { AppSettingKeys.Email, _emailTextBox.Text.Trim() },
                { AppSettingKeys.PaymentNotes, _paymentNotesTextBox.Text.Trim() },
                { AppSettingKeys.InvoiceFooter, _invoiceFooterTextBox.Text.Trim() },
                { AppSettingKeys.LicenseNotes, _licenseNotesTextBox.Text.Trim() }
            };
            _services.Settings.Save(values);
            // The boxes are not reloaded after saving, so they keep their untrimmed text until the
            // next RefreshData.
            MessageBox.Show(this, "Centre settings updated.", "Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        private static TextBox AddTextRow(TableLayoutPanel layout, string label, int row)
        {
            var textBox = new TextBox { Dock = DockStyle.Fill };
            Add(layout, label, textBox, row);
            return textBox;
        }
        /// <summary>
        /// Multiline rows default to 80 pixels tall and have a vertical scroll bar for longer text.
        /// </summary>
        private static TextBox AddMultilineRow(TableLayoutPanel layout, string label, int row, int height = 80)
        {
            var textBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = height, ScrollBars = ScrollBars.Vertical };
            Add(layout, label, textBox, row);
            return textBox;
        }
        private static void Add(TableLayoutPanel layout, string label, Control control, int row)
        {
            // Row styles are padded up to the requested row at a height of 42, or the control's
            // own height where a multiline box is taller.
            while (layout.RowStyles.Count <= row)
            {
                // With the default 3-pixel TextBox margins, an 80-pixel multiline box gives
                // Math.Max(42, 80 + 6) = 86. A normal single-line box stays under 42 and so gets
                // 42.
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, Math.Max(42, control.Height + control.Margin.Vertical)));
            }

            layout.Controls.Add(new Label { Text = label, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, row);
            layout.Controls.Add(control, 1, row);
        }
    }
}
