/*
 * Records daily attendance for the date chosen in the date picker. The left side lists one grid
 * row per child for that date, with present, absent and holiday counts above it. The right side is
 * an editor and a daily-note history. Choosing a grid row copies its values into the editor. Every
 * save goes through the Attendance service and then RefreshData reloads the grid, summary and
 * history. The picker's date part keys every load and save, and the child combo's selected value
 * keys the note history. Save Attendance and Add Daily Note first check for read-only licensing;
 * the Check In and Check Out buttons save straight from the selected row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms.Screens
{
    public sealed class AttendanceScreen : UserControl, IRefreshableScreen
    {
        private readonly AppServices _services;
        /// <summary>
        /// Invoked first in every RefreshData, before any data is reloaded.
        /// </summary>
        private readonly Action _refreshBanner;
        private readonly DateTimePicker _datePicker;
        private readonly DataGridView _grid;
        private readonly ComboBox _childCombo;
        private readonly ComboBox _statusCombo;
        private readonly DateTimePicker _checkInPicker;
        private readonly DateTimePicker _checkOutPicker;
        private readonly TextBox _notesText;
        private readonly TextBox _dailyNoteText;
        private readonly ListBox _historyList;
        private readonly Label _summaryLabel;

        public AttendanceScreen(AppServices services, Action refreshBanner)
        {
            _services = services;
            _refreshBanner = refreshBanner;
            BackColor = UiPalette.PageBack;

            // Two columns split 48/52 percent: the attendance list on the left and the editor on
            // the right.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 48F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 52F));

            var left = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            var toolbar = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 46,
                Padding = new Padding(0, 0, 0, 8),
                AutoScroll = true,
                WrapContents = false
            };
            toolbar.Controls.Add(new Label { Text = "Date", Width = 40, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(0, 8, 0, 0) });
            _datePicker = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 130 };
            // Any date change reloads everything through RefreshData, so the grid, summary and
            // history always match the picker's date.
            _datePicker.ValueChanged += new EventHandler(Date_ValueChanged);
            toolbar.Controls.Add(_datePicker);

            var checkInButton = new Button { Text = "Check In Now", Width = 120 };
            checkInButton.Click += new EventHandler(CheckIn_Click);

            var checkOutButton = new Button { Text = "Check Out Now", Width = 130 };
            checkOutButton.Click += new EventHandler(CheckOut_Click);

            toolbar.Controls.Add(checkInButton);
            toolbar.Controls.Add(checkOutButton);

            _summaryLabel = new Label { Width = 320, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(12, 8, 0, 0) };
            toolbar.Controls.Add(_summaryLabel);

            // AutoGenerateColumns is off, so only the six columns declared below appear. Each
            // DataPropertyName must match an AttendanceGridRow property; the Child column binds
            // ChildName.
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None,
                ScrollBars = ScrollBars.Both
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Child", Width = 180, DataPropertyName = "ChildName" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Center", Width = 120, DataPropertyName = nameof(AttendanceGridRow.ClassroomGroup) });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Status", Width = 90, DataPropertyName = "Status" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Check In", Width = 90, DataPropertyName = "CheckInTime" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Check Out", Width = 90, DataPropertyName = "CheckOutTime" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Notes", Width = 180, DataPropertyName = "Notes" });
            _grid.SelectionChanged += new EventHandler(this.Grid_SelectionChanged);

            // The Fill grid is added before the Top toolbar because WinForms docks controls in
            // reverse collection order. That way the toolbar takes the top edge and the grid fills
            // the rest.
            left.Controls.Add(_grid);
            left.Controls.Add(toolbar);

            var right = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            // The form sizes itself to its rows. The label column is fixed at 110 pixels and the
            // input column takes the remaining width.
            var form = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(12) };
            form.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            form.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            _childCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            _statusCombo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            // These three strings are the only statuses offered. Saving writes check-in and
            // check-out times only for "Present".
            _statusCombo.Items.AddRange(new object[] { "Present", "Absent", "Holiday" });
            _checkInPicker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Time, ShowUpDown = true };
            _checkOutPicker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Time, ShowUpDown = true };
            _notesText = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 70, ScrollBars = ScrollBars.Vertical };
            _dailyNoteText = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 100, ScrollBars = ScrollBars.Vertical };
            _historyList = new ListBox { Dock = DockStyle.Fill, Height = 220, HorizontalScrollbar = true };

            // Rows are added in order 0 to 6, so each AddRow call creates exactly one row style
            // with its own height (36 unless given).
            AddRow(form, "Child", _childCombo, 0);
            AddRow(form, "Status", _statusCombo, 1);
            AddRow(form, "Check In", _checkInPicker, 2);
            AddRow(form, "Check Out", _checkOutPicker, 3);
            AddRow(form, "Notes", _notesText, 4, 72);
            AddRow(form, "Daily Note", _dailyNoteText, 5, 110);
            AddRow(form, "History", _historyList, 6, 220);

            var actions = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 44,
                Padding = new Padding(0, 0, 0, 8),
                AutoScroll = true,
                WrapContents = false
            };
            var saveButton = new Button { Text = "Save Attendance", Width = 130 };
            var noteButton = new Button { Text = "Add Daily Note", Width = 120 };
            saveButton.Click += new EventHandler(SaveAttendance_Click);
            noteButton.Click += new EventHandler(AddDailyNote_Click);
            actions.Controls.Add(saveButton);
            actions.Controls.Add(noteButton);

            // As with the left panel, the Top-docked action bar is added last, so it docks first
            // and sits above the form.
            right.Controls.Add(form);
            right.Controls.Add(actions);

            layout.Controls.Add(left, 0, 0);
            layout.Controls.Add(right, 1, 0);
            Controls.Add(layout);
        }

        /// <summary>
        /// Order matters here. The child lookup is rebound before LoadDailyNotes runs, because the
        /// history is read from the combo's selected child.
        /// </summary>
        public void RefreshData()
        {
            _refreshBanner();
            var children = _services.Children.GetLookupChildren(true);
            _childCombo.DataSource = children;
            _childCombo.DisplayMember = nameof(ChildRecord.FullName);
            // ValueMember must name a property of the lookup items; Grid_SelectionChanged and the
            // save handlers read the child id back through SelectedValue.
            _childCombo.ValueMember = "ChildId";
            _grid.DataSource = new BindingList<AttendanceGridRow>(_services.Attendance.GetAttendanceByDate(_datePicker.Value.Date));
            var summary = _services.Attendance.GetDailySummary(_datePicker.Value.Date);
            // Shows, for example, "Present 12   Absent 3   Holiday 0" from the summary for the
            // picked date.
            _summaryLabel.Text = string.Format("Present {0}   Absent {1}   Holiday {2}", summary.PresentCount, summary.AbsentCount, summary.HolidayCount);
            this.LoadDailyNotes();
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            // If there is no current row or it is not an AttendanceGridRow, the editor keeps
            // whatever it showed before.
            var row = _grid.CurrentRow?.DataBoundItem as AttendanceGridRow;
            if (row == null)
            {
                return;
            }

            _childCombo.SelectedValue = row.ChildId;
            _statusCombo.SelectedItem = row.Status;
            // An empty time resets the picker to now, as a new picker starts, so a row with no
            // check-in never shows or saves the last child's time.
            if (!string.IsNullOrWhiteSpace(row.CheckInTime))
            {
                // The stored time text is parsed as a TimeSpan and added to today's date. For
                // example, "08:30" becomes today at 08:30.
                _checkInPicker.Value = DateTime.Today.Add(TimeSpan.Parse(row.CheckInTime));
            }
            else
            {
                _checkInPicker.Value = DateTime.Now;
            }
            if (!string.IsNullOrWhiteSpace(row.CheckOutTime))
            {
                _checkOutPicker.Value = DateTime.Today.Add(TimeSpan.Parse(row.CheckOutTime));
            }
            else
            {
                _checkOutPicker.Value = DateTime.Now;
            }
            _notesText.Text = row.Notes;
            // The history list follows the child just copied into the combo.
            this.LoadDailyNotes();
        }

        private void SaveAttendance_Click(object sender, EventArgs e)
        {
            // The check happens before anything is read from the editor, so nothing is written in
            // read-only mode.
            if (_services.Licensing.IsReadOnly())
            {
                MessageBox.Show(this, "Read-only mode. Enter a key on the Licensing screen first.", "Read-only", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var childId = Convert.ToInt32(_childCombo.SelectedValue);
            // If no status has been chosen, the entry is saved as Present.
            var status = Convert.ToString(_statusCombo.SelectedItem ?? "Present");
            _services.Attendance.SaveAttendance(new AttendanceRecordModel
            {
                ChildId = childId,
                AttendanceDate = _datePicker.Value.Date,
                Status = status,
                CheckInTime = status == "Present" ? (DateTime?)_checkInPicker.Value : null,
                CheckOutTime = status == "Present" ? (DateTime?)_checkOutPicker.Value : null,
                Notes = _notesText.Text.Trim()
            });
            // Reloads everything so the saved row and the updated counts appear at once.
            RefreshData();
        }

        private void AddDailyNote_Click(object sender, EventArgs e)
        {
            if (_services.Licensing.IsReadOnly())
            {
                MessageBox.Show(this, "Read-only mode. Notes cannot be changed until licensed.", "Read-only", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // A blank or whitespace-only note is ignored without a message.
            if (string.IsNullOrWhiteSpace(_dailyNoteText.Text))
            {
                return;
            }

            _services.Attendance.SaveDailyNote(new DailyNoteRecord
            {
                ChildId = Convert.ToInt32(_childCombo.SelectedValue),
                NoteDate = _datePicker.Value.Date,
                NoteText = _dailyNoteText.Text.Trim()
            });
            // The input is cleared only after a save, then the history is reloaded to show the new
            // note.
            _dailyNoteText.Clear();
            this.LoadDailyNotes();
        }

        /// <summary>
        /// Works on the selected grid row, not the editor. It marks the child Present with check-in
        /// set to now, keeping the row's existing check-out and notes. For example, a row with
        /// CheckOutTime "17:00" keeps today at 17:00.
        /// </summary>
        private void CheckIn_Click(object sender, EventArgs e)
        {
            if (_grid.CurrentRow == null)
            {
                return;
            }

            var row = (AttendanceGridRow)_grid.CurrentRow.DataBoundItem;
            _services.Attendance.SaveAttendance(new AttendanceRecordModel
            {
                ChildId = row.ChildId,
                AttendanceDate = _datePicker.Value.Date,
                Status = "Present",
                CheckInTime = DateTime.Now,
                CheckOutTime = string.IsNullOrWhiteSpace(row.CheckOutTime) ? (DateTime?)null : DateTime.Today.Add(TimeSpan.Parse(row.CheckOutTime)),
                Notes = row.Notes
            });
            RefreshData();
        }

        /// <summary>
        /// Sets check-out to now and keeps the row's existing check-in. If the row has no check-in,
        /// both times are set to now, so the child is recorded as Present for that moment.
        /// </summary>
        private void CheckOut_Click(object sender, EventArgs e)
        {
            if (_grid.CurrentRow == null)
            {
                return;
            }

            var row = (AttendanceGridRow)_grid.CurrentRow.DataBoundItem;
            _services.Attendance.SaveAttendance(new AttendanceRecordModel
            {
                ChildId = row.ChildId,
                AttendanceDate = _datePicker.Value.Date,
                Status = "Present",
                CheckInTime = string.IsNullOrWhiteSpace(row.CheckInTime) ? DateTime.Now : DateTime.Today.Add(TimeSpan.Parse(row.CheckInTime)),
                CheckOutTime = DateTime.Now,
                Notes = row.Notes
            });
            RefreshData();
        }

        /// <summary>
        /// Lists every note for the selected child, not only notes for the picked date. Each line
        /// reads "yyyy-MM-dd - text".
        /// </summary>
        private void LoadDailyNotes()
        {
            // With no child selected, the method returns before the list is cleared, so the
            // previous history stays visible.
            if (_childCombo.SelectedValue == null)
            {
                return;
            }

            var childId = Convert.ToInt32(_childCombo.SelectedValue);
            var notes = _services.Attendance.GetDailyNotes(childId);
            _historyList.Items.Clear();
            foreach (var note in notes)
            {
                _historyList.Items.Add(note.NoteDate.ToString("yyyy-MM-dd") + " - " + note.NoteText);
            }
        }

        /// <summary>
        /// Adds row styles until there is one for rowIndex, each with the given height. Called with
        /// rowIndex 4 on a panel that has four styles, it adds one 72-pixel style. It then puts a
        /// left-aligned label in column 0 and the control in column 1.
        /// </summary>
        private static void AddRow(TableLayoutPanel panel, string labelText, Control control, int rowIndex, int rowHeight = 36)
        {
            while (panel.RowStyles.Count <= rowIndex)
            {
                panel.RowStyles.Add(new RowStyle(SizeType.Absolute, rowHeight));
            }

            panel.Controls.Add(new Label { Text = labelText, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, rowIndex);
            panel.Controls.Add(control, 1, rowIndex);
        }

        /// <summary>
        /// Any change of the date reloads the screen for the new date.
        /// </summary>
        private void Date_ValueChanged(object sender, EventArgs e)
        {
            RefreshData();
        }
    }
}
