/*
 * Shows a read-only text page about the app: its version, the database file path and whether a
 * license is active. The text box stays empty until RefreshData is called, which rebuilds the
 * whole text each time.
 */
using System;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Services;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens
{
    public sealed class AboutScreen : UserControl, IRefreshableScreen
    {
        private readonly AppServices _services;
        private readonly TextBox _infoText;

        public AboutScreen(AppServices services)
        {
            _services = services;
            BackColor = UiPalette.PageBack;

            _infoText = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                BackColor = System.Drawing.Color.White,
                ScrollBars = ScrollBars.Vertical
            };

            Controls.Add(_infoText);
        }

        public void RefreshData()
        {
            // Licensing status is read again on every refresh, so a key entered after the screen
            // was built shows up the next time it refreshes. An unlicensed status is shown as
            // Fresh/Read-Only.
            var status = _services.Licensing.GetStatus();
            _infoText.Text =
                "DayCare Recording PelviTor" + Environment.NewLine +
                "Version: " + AppVersionService.GetCurrentVersion() + Environment.NewLine +
                "Mode: Local single-install desktop app" + Environment.NewLine +
                "Database: " + AppPaths.DatabasePath + Environment.NewLine +
                "Receipt Cache: " + Environment.NewLine +
                "License: " + (status.IsLicensed ? "Active" : "Fresh/Read-Only") + Environment.NewLine +
                "Backup: Use Settings/Database to create a ZIP backup of the database and receipt images.";
        }
    }
}
