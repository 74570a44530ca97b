/*
 * Lists children from the children service in a read-only grid, filtered by trimmed search text
 * and an active-state choice, and lets the user add or edit a child or flip its active flag. Every
 * search keystroke and filter change calls RefreshData, which wraps each ChildProfile in a
 * ChildGridRow. The grid binds to flat string columns, while the handlers can still reach the
 * underlying profile. Add and edit go through ChildEditForm and save only on OK, while toggling
 * saves at once. Each change is followed by RefreshData, so the grid reflects what the service
 * returns after the save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Resources;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens;

/// <summary>
/// Child register list, search and edit.
/// </summary>
public sealed class ChildrenScreen : UserControl, IRefreshableScreen
{
    private readonly AppServices _services;
    private readonly Action _refreshBanner;
    private readonly TextBox _search;
    private readonly ComboBox _filter;
    private readonly DataGridView _grid;
    private BindingList<ChildProfile> _source = new();

    public ChildrenScreen(AppServices services, Action refreshBanner)
    {
        _services = services;
        _refreshBanner = refreshBanner;
        BackColor = UiPalette.PageBack;

        var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 44, Padding = new Padding(0, 0, 0, 8) };
        toolbar.Controls.Add(new Label { Text = AppStrings.AdminLbl_Search, Width = 50, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(0, 8, 0, 0) });
        _search = new TextBox { Width = 220 };
        toolbar.Controls.Add(_search);
        toolbar.Controls.Add(new Label { Text = AppStrings.AdminLbl_Status, Width = 46, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(0, 8, 0, 0) });
        _filter = new ComboBox { Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
        _filter.Items.AddRange(new object[] { AppStrings.All, AppStrings.C_01(), AppStrings.C_02() });
        // Index 0 is selected here before the SelectedIndexChanged handler is attached below, so
        // construction does not trigger a refresh.
        _filter.SelectedIndex = 0;
        toolbar.Controls.Add(_filter);

        var add = new Button { Text = AppStrings.Btn_Add, Width = 110 };
        var edit = new Button { Text = AppStrings.Btn_Edit, Width = 110 };
        var toggle = new Button { Text = AppStrings.C_03(), Width = 120 };
        add.Click += OnAdd;
        edit.Click += OnEdit;
        toggle.Click += OnToggle;
        toolbar.Controls.Add(add);
        toolbar.Controls.Add(edit);
        toolbar.Controls.Add(toggle);

        // Each keystroke queries the service again, so the list narrows while typing; the text is
        // trimmed in RefreshData before it is sent.
        _search.TextChanged += (_, _) => RefreshData();
        _filter.SelectedIndexChanged += (_, _) => RefreshData();

        _grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            ScrollBars = ScrollBars.Both
        };
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.Col_Child, DataPropertyName = nameof(ChildGridRow.ChildName) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.C_04(), DataPropertyName = nameof(ChildGridRow.DateOfBirth) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.C_05(), DataPropertyName = nameof(ChildGridRow.Group) });
        // This header is the nameof literal instead of an AppStrings entry.
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = nameof(ChildGridRow.Allergies), DataPropertyName = nameof(ChildGridRow.Allergies) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.C_07(), DataPropertyName = nameof(ChildGridRow.GuardianName) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.C_08(), DataPropertyName = nameof(ChildGridRow.Phone) });
        _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = AppStrings.AdminLbl_Status, DataPropertyName = nameof(ChildGridRow.Status) });

        // The Fill grid is added before the top toolbar so the toolbar docks first and the grid
        // takes the remaining space.
        Controls.Add(_grid);
        Controls.Add(toolbar);
    }

    public void RefreshData()
    {
        _refreshBanner();
        // Index 0 (All) maps to null, 1 to true and 2 to false. The order of the filter items
        // must stay aligned with these indexes.
        bool? active = _filter.SelectedIndex == 1 ? true : _filter.SelectedIndex == 2 ? false : null;
        // Each profile returned by the service is wrapped in a row, keeping the service's order.
        var profiles = _services.Children.GetChildren(_search.Text.Trim(), active)
            .Select(p => new ChildGridRow(p))
            .ToList();
        _source = new BindingList<ChildProfile>(profiles.Select(r => r.Profile).ToList());
        _grid.DataSource = new BindingList<ChildGridRow>(profiles);
    }

    private void OnAdd(object? sender, EventArgs e)
    {
        // When licensing refuses, a notice is shown and no dialog opens.
        if (!_services.Licensing.CanAddChildren())
        {
            MessageBox.Show(this, AppStrings.C_09(), AppStrings.Title_License, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // New children start with IsActive set.
        var profile = new ChildProfile { Child = new ChildRecord { IsActive = true } };
        using var dialog = new ChildEditForm(profile);
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            _services.Children.Save(dialog.Profile);
            RefreshData();
        }
    }

    private void OnEdit(object? sender, EventArgs e)
    {
        // The selection is checked first, so with no row selected nothing happens and the
        // read-only notice is not shown.
        var profile = GetSelectedProfile();
        if (profile == null)
        {
            return;
        }

        if (_services.Licensing.IsReadOnly())
        {
            MessageBox.Show(this, AppStrings.C_10(), AppStrings.Title_Notice, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // The dialog receives the profile object held by the selected grid row; after a save, the
        // refresh replaces every row with fresh ones from the service.
        using var dialog = new ChildEditForm(profile);
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            _services.Children.Save(dialog.Profile);
            RefreshData();
        }
    }

    private void OnToggle(object? sender, EventArgs e)
    {
        var profile = GetSelectedProfile();
        if (profile == null)
        {
            return;
        }

        if (_services.Licensing.IsReadOnly())
        {
            MessageBox.Show(this, AppStrings.C_10(), AppStrings.Title_Notice, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // The flag is flipped on the in-memory profile and saved at once, with no dialog or
        // confirmation. For example, an active child becomes inactive and drops out of the list
        // after the refresh while the filter at index 1 is selected.
        profile.Child.IsActive = !profile.Child.IsActive;
        _services.Children.Save(profile);
        RefreshData();
    }

    private ChildProfile? GetSelectedProfile()
    {
        if (_grid.CurrentRow == null)
        {
            return null;
        }

        // Returns null when the current row's bound item is not a ChildGridRow.
        return (_grid.CurrentRow.DataBoundItem as ChildGridRow)?.Profile;
    }

    /// <summary>
    /// Read-only adapter whose property names the grid columns bind to through DataPropertyName; it
    /// keeps the profile so the handlers can act on it.
    /// </summary>
    private sealed class ChildGridRow
    {
        private readonly ChildProfile _profile;

        public ChildGridRow(ChildProfile profile)
        {
            _profile = profile;
        }

        public ChildProfile Profile => _profile;

        public string ChildName => _profile.Child.FullName;

        /// <summary>
        /// The date is formatted as text, so the column always shows yyyy-MM-dd.
        /// </summary>
        public string DateOfBirth => _profile.Child.DateOfBirth.ToString("yyyy-MM-dd");

        public string Group => _profile.Child.ClassroomGroup;

        public string Allergies => _profile.Child.Allergies;

        public string GuardianName => _profile.Guardian.GuardianName;

        public string Phone => _profile.Guardian.PhonePrimary;

        /// <summary>
        /// The status text is picked from the IsActive flag: C_11 when active, C_12 when not.
        /// </summary>
        public string Status => _profile.Child.IsActive ? AppStrings.C_11() : AppStrings.C_12();
    }
}
