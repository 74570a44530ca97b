/*
 * A modal dialog that edits one ChildProfile's child, guardian and emergency-contact details. The
 * constructor builds a scrolling two-column table of labeled inputs and then calls BindProfile to
 * copy the profile's values into those inputs. Save checks the name and the guardian phone, writes
 * the trimmed values back into the same profile object and closes the dialog with OK, so the
 * caller reads the result from Profile. Cancel closes the dialog without writing anything back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Models;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Forms
{
    public sealed class ChildEditForm : Form
    {
        private readonly TextBox _childNameTextBox;
        private readonly DateTimePicker _dobPicker;
        private readonly TextBox _allergiesTextBox;
        private readonly TextBox _classroomTextBox;
        private readonly CheckBox _activeCheckBox;
        private readonly TextBox _guardianNameTextBox;
        private readonly TextBox _guardianPhoneTextBox;
        private readonly TextBox _guardianAltPhoneTextBox;
        private readonly TextBox _guardianAddressTextBox;
        private readonly TextBox _guardianRelationshipTextBox;
        private readonly TextBox _emergencyNameTextBox;
        private readonly TextBox _emergencyPhoneTextBox;
        private readonly TextBox _emergencyRelationshipTextBox;
        /// <summary>
        /// The object being edited in place; it is set once in the constructor and is never null,
        /// because a null argument is replaced by a new ChildProfile.
        /// </summary>
        private readonly ChildProfile _profile;

        public ChildEditForm(ChildProfile profile)
        {
            _profile = profile ?? new ChildProfile();

            // A ChildId of 0 marks a profile that has not been saved yet, which selects the add
            // title here and a checked Active box in BindProfile.
            Text = Profile.Child.ChildId == 0 ? SystemText.Get("AddChild") : SystemText.Get("EditChild");
            StartPosition = FormStartPosition.CenterParent;
            Width = 760;
            Height = 700;

            Panel contentPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            TableLayoutPanel layout = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                ColumnCount = 2,
                Padding = new Padding(12)
            };
            // Labels get a fixed 180 px column and inputs stretch across the remaining width.
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            // Each CreateField call claims one table row, so the row indexes 0 to 12 set the
            // top-to-bottom order of the fields.
            _childNameTextBox = CreateField(layout, SystemText.Get("ChildName"), 0);
            _dobPicker = new DateTimePicker { Format = DateTimePickerFormat.Short, Dock = DockStyle.Fill };
            CreateField(layout, SystemText.Get("DateOfBirthOptional"), _dobPicker, 1);
            _allergiesTextBox = CreateField(layout, SystemText.Get("MedicalNotes"), 2);
            _classroomTextBox = CreateField(layout, SystemText.Get("ClassroomGroup"), 3);
            _activeCheckBox = new CheckBox { Text = SystemText.Get("Active"), Dock = DockStyle.Left };
            CreateField(layout, SystemText.Get("Status"), _activeCheckBox, 4);

            _guardianNameTextBox = CreateField(layout, SystemText.Get("Guardian"), 5);
            _guardianPhoneTextBox = CreateField(layout, SystemText.Get("Primary"), 6);
            _guardianAltPhoneTextBox = CreateField(layout, SystemText.Get("Secondary"), 7);
            // Passing a height selects the multiline overload, so this row is as tall as 70 px
            // plus the box's vertical margin instead of the usual 38 px.
            _guardianAddressTextBox = CreateField(layout, SystemText.Get("Notes"), 8, 70);
            _guardianRelationshipTextBox = CreateField(layout, SystemText.Get("Relationship"), 9);
            _emergencyNameTextBox = CreateField(layout, SystemText.Get("Secondary"), 10);
            _emergencyPhoneTextBox = CreateField(layout, SystemText.Get("PhoneNo"), 11);
            _emergencyRelationshipTextBox = CreateField(layout, SystemText.Get("Relationship"), 12);

            contentPanel.Controls.Add(layout);

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                Height = 50,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(12)
            };

            Button saveButton = new Button { Text = SystemText.Get("Save"), Width = 100 };
            Button cancelButton = new Button { Text = SystemText.Get("Cancel"), Width = 100 };
            saveButton.Click += SaveButtonOnClick;
            cancelButton.Click += CancelButtonOnClick;

            // With right-to-left flow, the first button added, Save, sits at the right edge and
            // Cancel sits to its left.
            buttonPanel.Controls.Add(saveButton);
            buttonPanel.Controls.Add(cancelButton);

            // Docking lays out the last-added control first, so the bottom button strip gets its
            // space before the fill panel takes what remains.
            Controls.Add(contentPanel);
            Controls.Add(buttonPanel);

            // Runs only after every input exists, because it writes into all of them.
            BindProfile();
        }

        public ChildProfile Profile
        {
            get { return _profile; }
        }

        /// <summary>
        /// Either failed check shows a warning and returns, which leaves the dialog open and the
        /// profile unchanged.
        /// </summary>
        private void SaveButtonOnClick(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(_childNameTextBox.Text))
            {
                MessageBox.Show(this, SystemText.Get("InvalidInput"), SystemText.Get("ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The guardian phone is optional, so it is checked only when it has text; whitespace
            // alone skips the check and is saved as an empty string after trimming.
            if (!String.IsNullOrWhiteSpace(_guardianPhoneTextBox.Text) && !InputValidator.IsPhoneLike(_guardianPhoneTextBox.Text))
            {
                MessageBox.Show(this, SystemText.Get("SaveChildProfileRequested"), SystemText.Get("ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Profile.Child.FullName = _childNameTextBox.Text.Trim();
            // The picker always holds a date, so a date of birth is always stored; .Date drops the
            // time part.
            Profile.Child.DateOfBirth = _dobPicker.Value.Date;
            Profile.Child.Allergies = _allergiesTextBox.Text.Trim();
            Profile.Child.ClassroomGroup = _classroomTextBox.Text.Trim();
            Profile.Child.IsActive = _activeCheckBox.Checked;
            Profile.Guardian.GuardianName = _guardianNameTextBox.Text.Trim();
            Profile.Guardian.PhonePrimary = _guardianPhoneTextBox.Text.Trim();
            Profile.Guardian.PhoneAlternate = _guardianAltPhoneTextBox.Text.Trim();
            Profile.Guardian.Address = _guardianAddressTextBox.Text.Trim();
            Profile.Guardian.Relationship = _guardianRelationshipTextBox.Text.Trim();
            Profile.EmergencyContact.ContactName = _emergencyNameTextBox.Text.Trim();
            Profile.EmergencyContact.Phone = _emergencyPhoneTextBox.Text.Trim();
            Profile.EmergencyContact.Relationship = _emergencyRelationshipTextBox.Text.Trim();

            // Setting DialogResult closes the modal dialog, and by then the profile already holds
            // the new values.
            DialogResult = DialogResult.OK;
        }

        private void BindProfile()
        {
            _childNameTextBox.Text = Profile.Child.FullName ?? String.Empty;
            // A profile with no date of birth, meaning the default DateTime, shows the date three
            // years before today; that date is then saved if the user leaves it unchanged.
            _dobPicker.Value = Profile.Child.DateOfBirth == default(DateTime) ? DateTime.Today.AddYears(-3) : Profile.Child.DateOfBirth;
            _allergiesTextBox.Text = Profile.Child.Allergies ?? String.Empty;
            _classroomTextBox.Text = Profile.Child.ClassroomGroup ?? String.Empty;
            // New profiles always start as active, while existing ones show their stored flag.
            _activeCheckBox.Checked = Profile.Child.ChildId == 0 || Profile.Child.IsActive;
            _guardianNameTextBox.Text = Profile.Guardian.GuardianName ?? String.Empty;
            _guardianPhoneTextBox.Text = Profile.Guardian.PhonePrimary ?? String.Empty;
            _guardianAltPhoneTextBox.Text = Profile.Guardian.PhoneAlternate ?? String.Empty;
            _guardianAddressTextBox.Text = Profile.Guardian.Address ?? String.Empty;
            _guardianRelationshipTextBox.Text = Profile.Guardian.Relationship ?? String.Empty;
            _emergencyNameTextBox.Text = Profile.EmergencyContact.ContactName ?? String.Empty;
            _emergencyPhoneTextBox.Text = Profile.EmergencyContact.Phone ?? String.Empty;
            _emergencyRelationshipTextBox.Text = Profile.EmergencyContact.Relationship ?? String.Empty;
        }

        /// <summary>
        /// Builds a single-line text box that fills its cell.
        /// </summary>
        private static TextBox CreateField(TableLayoutPanel layout, string labelText, int rowIndex)
        {
            TextBox textBox = new TextBox { Dock = DockStyle.Fill };
            CreateField(layout, labelText, textBox, rowIndex);
            return textBox;
        }

        /// <summary>
        /// Builds a multiline text box with a vertical scrollbar; the height also sets the height
        /// of its row.
        /// </summary>
        private static TextBox CreateField(TableLayoutPanel layout, string labelText, int rowIndex, int height)
        {
            TextBox textBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = height, ScrollBars = ScrollBars.Vertical };
            CreateField(layout, labelText, textBox, rowIndex);
            return textBox;
        }

        private static void CreateField(TableLayoutPanel layout, string labelText, Control inputControl, int rowIndex)
        {
            // Row styles are added until rowIndex has one, each row 38 px high or as high as a taller
            // input, so rows can be placed by index in any order.
            while (layout.RowStyles.Count <= rowIndex)
            {
                // Each call here comes with the next row index, so exactly one row is added per
                // field. For a single-line box shorter than 32 px including its margin, the row is
                // 38 px high.
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, Math.Max(38F, inputControl.Height + inputControl.Margin.Vertical)));
            }

            Label label = new Label { Text = labelText, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            layout.Controls.Add(label, 0, rowIndex);
            // The margin is set to 3 px on every side only after the row height above has been
            // taken from the control's earlier margin.
            inputControl.Margin = new Padding(3);
            layout.Controls.Add(inputControl, 1, rowIndex);
        }

        private void CancelButtonOnClick(object sender, EventArgs e)
        {
            // Closes the dialog without copying any input back, so the profile keeps the values it
            // had on entry.
            DialogResult = DialogResult.Cancel;
        }
    }
}
