/*
 * Shows today's counts from the dashboard service as large tiles, a list of recent activity and a
 * text box with license details. RefreshData pulls a snapshot for DateTime.Today together with the
 * licensing status. It then overwrites every tile, the list and the license text, so each call
 * fully replaces what was shown. The tiles are built by AddMetricTile, which hands back the value
 * label that the refresh writes into.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Resources;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens;

/// <summary>
/// Home metrics for children, attendance, invoices and recent activity.
/// </summary>
public sealed class DashboardScreen : UserControl, IRefreshableScreen
{
    /// <summary>
    /// Services bundle read by RefreshData for the dashboard snapshot and the license status.
    /// </summary>
    private readonly AppServices _services;
    private readonly Action _refreshBanner;
    /// <summary>
    /// Each metric field holds the large value label inside its tile, not the tile panel, and only
    /// its Text changes after construction.
    /// </summary>
    private readonly Label _metricChildren;
    private readonly Label _metricPresent;
    private readonly Label _metricAbsent;
    private readonly Label _metricUnpaid;
    private readonly Label _metricPaid;
    private readonly ListBox _recentList;
    private readonly TextBox _licenseBox;

    public DashboardScreen(AppServices services, Action refreshBanner)
    {
        _services = services;
        _refreshBanner = refreshBanner;
        BackColor = UiPalette.PageBack;

        var tiles = new FlowLayoutPanel
        {
            Dock = DockStyle.Top,
            Height = 140,
            Padding = new Padding(0),
            AutoScroll = true
        };
        _metricChildren = AddMetricTile(tiles, AppStrings.D_01());
        _metricPresent = AddMetricTile(tiles, AppStrings.D_02());
        _metricAbsent = AddMetricTile(tiles, AppStrings.D_03());
        _metricUnpaid = AddMetricTile(tiles, AppStrings.D_04());
        _metricPaid = AddMetricTile(tiles, AppStrings.D_05());

        _recentList = new ListBox
        {
            Dock = DockStyle.Fill,
            HorizontalScrollbar = true
        };
        _licenseBox = new TextBox
        {
            Dock = DockStyle.Bottom,
            Multiline = true,
            Height = 90,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical
        };

        var right = new GroupBox { Text = AppStrings.D_06(), Dock = DockStyle.Fill };
        right.Controls.Add(_recentList);

        // The Fill group box is added first, so the bottom license box and the top tile strip dock
        // to their edges before it takes the middle.
        Controls.Add(right);
        Controls.Add(_licenseBox);
        Controls.Add(tiles);
    }

    public void RefreshData()
    {
        _refreshBanner();
        // Today's date is taken at refresh time, so a screen left open past midnight shows the new
        // day only after the next refresh.
        var snapshot = _services.Dashboard.GetSnapshot(DateTime.Today);
        var license = _services.Licensing.GetStatus();

        _metricChildren.Text = snapshot.TotalActiveChildren.ToString();
        _metricPresent.Text = snapshot.PresentToday.ToString();
        _metricAbsent.Text = snapshot.AbsentToday.ToString();
        _metricUnpaid.Text = snapshot.UnpaidInvoiceCount.ToString();
        _metricPaid.Text = snapshot.PaidInvoiceCount.ToString();

        // The list is cleared first so repeated refreshes do not append duplicate entries.
        _recentList.Items.Clear();
        foreach (var item in snapshot.RecentActivity)
        {
            _recentList.Items.Add(item);
        }

        // Four lines: licensed state, license message, trial message and the machine's computer
        // code, joined with Environment.NewLine, which the multiline box shows as line breaks.
        _licenseBox.Text =
            AppStrings.D_07() + (license.IsLicensed ? AppStrings.D_08() : AppStrings.D_09()) + Environment.NewLine +
            AppStrings.D_10() + license.StatusMessage + Environment.NewLine +
            AppStrings.D_11() + license.TrialStatus.StatusMessage + Environment.NewLine +
            AppStrings.D_12() + license.MachineIdentity.ComputerCode;
    }

    /// <summary>
    /// Builds one fixed-size tile with a value label above its caption and adds it to the panel in
    /// call order. It returns the value label so the caller can set the number later.
    /// </summary>
    private static Label AddMetricTile(FlowLayoutPanel panel, string caption)
    {
        var tile = new Panel
        {
            Width = 210,
            Height = 100,
            BackColor = UiPalette.TileBack,
            Margin = new Padding(0, 0, 12, 0)
        };

        var value = new Label
        {
            Left = 16,
            Top = 16,
            Width = 170,
            Height = 34,
            Font = new Font(AppStrings.FontPrimary(), 20F, FontStyle.Bold),
            ForeColor = UiPalette.AccentBlue
        };
        var label = new Label
        {
            Left = 16,
            Top = 58,
            Width = 180,
            Height = 22,
            Text = caption,
            ForeColor = Color.DimGray
        };

        tile.Controls.Add(value);
        tile.Controls.Add(label);
        panel.Controls.Add(tile);
        return value;
    }
}
