/*
 * Hosts the application shell: a left navigation strip, a top header showing licence and trial
 * status, and a content panel that shows one screen at a time. Every screen is created once in the
 * constructor and kept in a dictionary keyed by the navigation button texts. Each button switches
 * screens by name, and a screen is reused on every visit. Most screens receive RefreshStatusHeader
 * as a callback so they can update the header. On Load, the header is filled and the first screen
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Forms.Screens;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms
{
    public sealed class MainForm : Form
    {
        private readonly AppServices services;
        private readonly Panel contentPanel;
        private readonly Label licenseHeaderLabel;
        private readonly Label trialHeaderLabel;
        /// <summary>
        /// Keys are compared case-insensitively and must match the button texts in BuildNavigation,
        /// or ShowScreen's lookup throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, Control> screens;

        public MainForm(AppServices services)
        {
            this.services = services;
            Text = a.j.얢();
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(1280, 820);
            Width = 1360;
            Height = 900;
            BackColor = UiPalette.PageBack;

            var nav = BuildNavigation();
            var header = BuildHeader();
            contentPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = UiPalette.PageBack };
            // Docking processes the last-added control first, so nav takes the full-height left
            // strip, the header takes the top of what remains, and contentPanel fills the rest.
            Controls.Add(contentPanel);
            Controls.Add(header);
            Controls.Add(nav);
            licenseHeaderLabel = new Label { AutoSize = true, ForeColor = Color.White, Font = new Font(a.j.엄엫(), 9F, FontStyle.Bold) };
            trialHeaderLabel = new Label { AutoSize = true, ForeColor = Color.WhiteSmoke, Font = new Font(a.j.엄엫(), 9F, FontStyle.Regular) };
            header.Controls.Add(licenseHeaderLabel);
            header.Controls.Add(trialHeaderLabel);
            // The labels sit 460 pixels left of the header's right edge. The Resize handler below
            // keeps that offset as the window changes size.
            licenseHeaderLabel.Location = new Point(header.Width - 460, 14);
            trialHeaderLabel.Location = new Point(header.Width - 460, 36);
            header.Resize += (sender, e) => { licenseHeaderLabel.Left = header.Width - 460; trialHeaderLabel.Left = header.Width - 460; };
            screens = new Dictionary<string, Control>(StringComparer.OrdinalIgnoreCase)
            {
                { a.j.엄얨(), new DashboardScreen(services, RefreshStatusHeader) },
                { a.j.엄엂(), new ChildrenScreen(services, RefreshStatusHeader) },
                { a.j.엄얙(), new AttendanceScreen(services, RefreshStatusHeader) },
                { a.j.엄엱(), new BillingScreen(services, RefreshStatusHeader) },
                { a.j.엄예(), new PaymentsScreen(services, RefreshStatusHeader) },
                { a.j.엔(), new ReportsScreen(services) },
                { a.j.엄엉(), new SettingsScreen(services) },
                { a.j.엄얞(), new LicenseScreen(services, RefreshStatusHeader) },
                { a.j.엄엜(), new AboutScreen(services) }
            };
            // The header and first screen are filled on Load rather than in the constructor, so
            // RefreshStatusHeader sees the finished layout.
            Load += (sender, e) => { RefreshStatusHeader(); ShowScreen(a.j.엄얨()); };
        }

        private Panel BuildNavigation()
        {
            var nav = new Panel { Dock = DockStyle.Left, Width = 220, BackColor = UiPalette.NavBlue };
            var title = new Label { Dock = DockStyle.Top, Height = 90, Text = a.j.엄엤(), ForeColor = Color.White, Font = new Font(a.j.엄엫(), 16F, FontStyle.Bold), Padding = new Padding(18, 18, 12, 12) };
            nav.Controls.Add(title);
            string[] items = { a.j.엄얨(), a.j.엄엂(), a.j.엄얙(), a.j.엄엱(), a.j.엄예(), a.j.엔(), a.j.엄엉(), a.j.엄얞(), a.j.엄엜() };
            int top = title.Bottom;
            foreach (string item in items)
            {
                var button = new Button { Text = item, Width = 190, Height = 42, Left = 15, Top = top, BackColor = UiPalette.AccentBlue, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                button.FlatAppearance.BorderColor = UiPalette.BorderBlue;
                // Each iteration's item is captured separately, so every button opens its own
                // screen.
                button.Click += (sender, e) => ShowScreen(item);
                nav.Controls.Add(button);
                // A 50-pixel step for 42-pixel buttons leaves an 8-pixel gap between them.
                top += 50;
            }
            return nav;
        }

        private Panel BuildHeader()
        {
            var panel = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = UiPalette.AccentBlue };
            var lbl = new Label { AutoSize = true, Text = a.j.엄얷(), ForeColor = Color.White, Font = new Font(a.j.엄엫(), 11F, FontStyle.Regular), Left = 18, Top = 24 };
            panel.Controls.Add(lbl);
            return panel;
        }

        /// <summary>
        /// Clearing removes the previous screen from the panel without discarding it, since the
        /// dictionary still holds it for reuse. Screens that implement IRefreshableScreen reload
        /// their data each time they are shown.
        /// </summary>
        private void ShowScreen(string name)
        {
            contentPanel.Controls.Clear();
            Control target = screens[name];
            target.Dock = DockStyle.Fill;
            contentPanel.Controls.Add(target);
            var refreshableScreen = target as IRefreshableScreen;
            if (refreshableScreen != null) refreshableScreen.RefreshData();
        }

        private void RefreshStatusHeader()
        {
            // Reads a fresh licence snapshot on every call, so screens can invoke this after
            // licence changes to update both labels.
            LicenseStatusSnapshot status = services.Licensing.GetStatus();
            licenseHeaderLabel.Text = status.IsLicensed ? a.j.엄옊() : a.j.엄옂();
            trialHeaderLabel.Text = status.TrialStatus.StatusMessage + a.j.엄열() + status.MachineIdentity.ComputerCode;
        }
    }
}
