/*
 * Shows this machine's computer code and license status, and lets the user enter a permanent key
 * to activate. RefreshData copies the licensing service's status into the read-only boxes. The
 * Activate button sends the trimmed key to the service and reports the result. It then refreshes
 * both this screen and the host's banner through the callback given to the constructor.
 */
using System;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens
{
    public sealed class LicenseScreen : UserControl, IRefreshableScreen
    {
        private readonly AppServices _services;
        /// <summary>
        /// Host callback, invoked after each activation attempt so the banner outside this screen
        /// is updated as well.
        /// </summary>
        private readonly Action _refreshBanner;
        private readonly TextBox _machineIdTextBox;
        private readonly TextBox _permanentKeyTextBox;
        private readonly TextBox _statusTextBox;
        public LicenseScreen(AppServices services, Action refreshBanner)
        {
            _services = services;
            _refreshBanner = refreshBanner;
            BackColor = UiPalette.PageBack;
            var layout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(12), ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _machineIdTextBox = new TextBox { Dock = DockStyle.Fill, ReadOnly = true };
            _permanentKeyTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 110, ScrollBars = ScrollBars.Vertical };
            _statusTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 120, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            var activateButton = new Button { Text = "Activate Permanent License", Width = 100 };
            activateButton.Click += ActivateButton_Click;
            AddRow(layout, "Computer Code", _machineIdTextBox);
            // The key and status rows pass explicit row indexes and a 120 height so their
            // multiline boxes fit, and the button then goes in column 1 of row 3.
            AddRow(layout, "Permanent License Key", _permanentKeyTextBox, 1, 120);
            AddRow(layout, "Status", _statusTextBox, 2, 120);
            layout.Controls.Add(activateButton, 1, 3);
            Controls.Add(layout);
        }
        public void RefreshData()
        {
            var status = _services.Licensing.GetStatus();
            _machineIdTextBox.Text = status.MachineIdentity.ComputerCode;
            _statusTextBox.Text = "Current Status: " + (status.IsLicensed ? "Licensed" : "Trial /Locked") +
                Environment.NewLine + "Details: " + status.StatusMessage +
                Environment.NewLine + "Trial State: " + status.TrialStatus.StatusMessage +
                Environment.NewLine + "Version: " + status.ProductVersion;
        }
        private void ActivateButton_Click(object sender, EventArgs e)
        {
            // The result only picks the icon, Information when valid and Warning otherwise, and
            // the screen and banner are refreshed whatever the outcome.
            var result = _services.Licensing.Activate(_permanentKeyTextBox.Text.Trim());
            MessageBox.Show(this, result.Message, "License", MessageBoxButtons.OK, result.IsValid ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            RefreshData();
            _refreshBanner();
        }
        private static void AddRow(TableLayoutPanel layout, string label, Control control, int row = 0, int rowHeight = 40)
        {
            // Adds absolute row styles until the requested row has one, and every style added in
            // one call gets that call's height. For example, asking for row 2 when only row 0 has
            // a style adds rows 1 and 2 at the given height.
            while (layout.RowStyles.Count <= row)
            {
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, rowHeight));
            }

            layout.Controls.Add(new Label { Text = label, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, row);
            layout.Controls.Add(control, 1, row);
        }
    }
}
