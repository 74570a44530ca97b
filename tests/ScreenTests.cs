/*
 * Builds real WinForms screens on the seeded sample data and checks what their private grids and
 * combos hold after RefreshData. Field reads a private instance field by name through reflection,
 * so renaming a screen's field breaks these tests at run time, not at compile time. Show parents a
 * screen in a form and calls CreateControl so its handles exist before data is bound. Each test
 * gets its own services and seed through the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Forms;
using DayCareRecordingPelviTor.Forms.Screens;
using DayCareRecordingPelviTor.Models;
using Xunit;

namespace DayCareRecordingPelviTor.Tests
{
    /// <summary>
    /// Screens that refresh without a licence call, run on the seeded sample data. They need a
    /// display (Xvfb).
    /// </summary>
    public class ScreenTests
    {
        private readonly AppServices _services = TestServices.Create();

        public ScreenTests()
        {
            TestServices.Seed(_services);
        }

        private static T Field<T>(object screen, string name)
        {
            // GetField returns null for a name it cannot find, and GetValue on that null then
            // throws NullReferenceException.
            return (T)screen.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        private static T Show<T>(T screen) where T : Control
        {
            // The form is never shown; CreateControl creates the handles without displaying
            // anything.
            var form = new Form();
            form.Controls.Add(screen);
            form.CreateControl();
            return screen;
        }

        [Fact]
        public void Attendance_screen_lists_children_by_full_name_and_shows_their_group()
        {
            var screen = Show(new AttendanceScreen(_services, () => { }));

            screen.RefreshData();

            var combo = Field<ComboBox>(screen, "_childCombo");
            // GetItemText applies the combo's display member, so the expected names show that the
            // combo displays each child's full name.
            Assert.Equal(new[] { "Ava Thompson", "Noah Patel" }, combo.Items.Cast<object>().Select(combo.GetItemText));
            var grid = Field<DataGridView>(screen, "_grid");
            // Column 1 of the first row is expected to hold the classroom group, Sunflower in the
            // sample data.
            Assert.Equal("Sunflower", grid.Rows[0].Cells[1].FormattedValue);
        }

        [Fact]
        public void Invoice_form_saves_an_item_with_an_amount_and_no_description_into_the_totals()
        {
            var children = _services.Children.GetLookupChildren(true).ToArray();
            using var form = new InvoiceEditForm(null, children, "INV-000002");
            form.CreateControl();
            var items = Field<DataGridView>(form, "itemsGrid");
            // Row 0 is the empty row the new form starts with. It gets an amount of 50 and no
            // description, and a second row adds 100, so the invoice is expected to total 150 from
            // two items.
            items.Rows[0].Cells[1].Value = "50";
            items.Rows.Add("Child Care", "100");
            // The hidden value member names no property under the string stand-in, so the combo
            // is handed the children's ids.
            Field<ComboBox>(form, "childCombo").DataSource = children.Select(c => c.ChildId).ToList();

            // SaveAndClose is private, so it is called by reflection. If it is renamed, GetMethod
            // returns null and the Invoke call throws.
            form.GetType().GetMethod("SaveAndClose", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);

            Assert.Equal((DialogResult.OK, 2, 150m, 150m), (form.DialogResult, form.Invoice.Items.Count, form.Invoice.Subtotal, form.Invoice.TotalAmount));
        }

        [Fact]
        public void Children_screen_status_filter_lists_all_then_active_then_inactive()
        {
            var noah = _services.Children.GetChildren("Noah", null)[0];
            noah.Child.IsActive = false;
            _services.Children.Save(noah);
            var screen = Show(new ChildrenScreen(_services, () => { }));
            var filter = Field<ComboBox>(screen, "_filter");
            var grid = Field<DataGridView>(screen, "_grid");

            var listed = new List<string>();
            // Filter indexes 0, 1 and 2 are expected to mean all, active and inactive, in that
            // order.
            for (var index = 0; index < 3; index++)
            {
                filter.SelectedIndex = index;
                screen.RefreshData();
                listed.Add(string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].FormattedValue)));
            }

            // In the unfiltered list Noah comes before Ava, so that list is not sorted by name.
            Assert.Equal(new[] { "Noah Patel,Ava Thompson", "Ava Thompson", "Noah Patel" }, listed);
        }

        [Fact]
        public void Reports_screen_runs_every_report_type_it_offers_with_All_filters()
        {
            var ava = _services.Children.GetLookupChildren(true)[0].ChildId;
            // An unpaid invoice billed today gives the Invoice report its one row.
            _services.Invoices.Save(new InvoiceRecord { InvoiceNumber = "INV-TODAY", ChildId = ava, BillingPeriodFrom = DateTime.Today, BillingPeriodTo = DateTime.Today, PaymentStatus = "Unpaid", PaymentMode = "Cash" });
            var screen = Show(new ReportsScreen(_services));
            // Index 0 in both combos is expected to be the All entry.
            Field<ComboBox>(screen, "_statusComboBox").SelectedIndex = 0;
            Field<ComboBox>(screen, "_paymentModeComboBox").SelectedIndex = 0;
            var types = Field<ComboBox>(screen, "_reportTypeComboBox");

            var counts = new List<string>();
            foreach (var type in types.Items.Cast<object>().ToList())
            {
                types.SelectedItem = type;
                screen.RefreshData();
                counts.Add(type + "=" + Field<DataTable>(screen, "_dataTable").Rows.Count);
            }

            // The expected order is the order in which the combo offers the report types.
            Assert.Equal(new[] { "Attendance=2", "DailyReport=1", "Children=2", "Invoice=1", "Payment=2" }, counts);
        }

        [Fact]
        public void Payments_screen_passes_status_and_mode_in_their_places_and_All_lists_everything()
        {
            var screen = Show(new PaymentsScreen(_services, () => { }));
            var status = Field<ComboBox>(screen, "_statusComboBox");
            var mode = Field<ComboBox>(screen, "_modeComboBox");
            var grid = Field<DataGridView>(screen, "_grid");
            // Reads back the list of PaymentHistoryItem the screen bound to the grid.
            Func<List<PaymentHistoryItem>> rows = () => ((IEnumerable<PaymentHistoryItem>)grid.DataSource).ToList();

            status.SelectedIndex = 0;
            mode.SelectedIndex = 0;
            screen.RefreshData();
            // With both filters on All, the seeded data gives exactly one payment row.
            Assert.Single(rows());

            status.SelectedItem = "Unpaid";
            mode.SelectedItem = "Bank Transfer";
            screen.RefreshData();
            // Unpaid with Bank Transfer finds that row, which shows each filter value reaches its
            // own parameter of the query.
            var row = Assert.Single(rows());
            Assert.Equal(("Ava Thompson", "Jordan Thompson"), (row.ChildName, row.ParentName));

            status.SelectedItem = "Paid";
            screen.RefreshData();
            // Changing only the status to Paid, with the mode still Bank Transfer, leaves no rows.
            Assert.Empty(rows());
        }
    }
}
