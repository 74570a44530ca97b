/*
 * Exercises the child, attendance, invoice, dashboard, report, settings and seeding data code
 * through one AppServices per test. xUnit builds a new class instance for each Fact, so every test
 * starts from its own TestServices.Create. SaveChild and SaveInvoice put rows in through the same
 * repositories the tests then read back, and later assertions depend on the ids and numbers those
 * saves produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;
using Xunit;

namespace DayCareRecordingPelviTor.Tests
{
    public class RepositoryTests
    {
        private readonly AppServices _services = TestServices.Create();

        /// <summary>
        /// Saves a child with a fixed birth date, the group Tulip, a guardian and an emergency
        /// contact whose name is built from the child's name. It returns the same profile object
        /// that was saved, so callers read Child.ChildId from it and rely on Save writing the new
        /// id back.
        /// </summary>
        private ChildProfile SaveChild(string name, string guardian, bool active = true)
        {
            var profile = new ChildProfile
            {
                Child = new ChildRecord { FullName = name, DateOfBirth = new DateTime(2021, 5, 2), Allergies = "Milk", ClassroomGroup = "Tulip", IsActive = active },
                Guardian = new GuardianRecord { GuardianName = guardian, PhonePrimary = "555-0100", Relationship = "Parent" },
                EmergencyContact = new EmergencyContactRecord { ContactName = "Grandma " + name, Phone = "555-0199", Relationship = "Grandparent" }
            };
            _services.Children.Save(profile);
            return profile;
        }

        /// <summary>
        /// Builds an invoice with the next generated number and one item per amount, named Item 0,
        /// Item 1 and so on. The number is taken before Save, so the first helper call in a test is
        /// expected to get INV-000001.
        /// </summary>
        private InvoiceRecord SaveInvoice(int childId, DateTime from, DateTime to, string status, string mode, params decimal[] amounts)
        {
            var invoice = new InvoiceRecord
            {
                InvoiceNumber = _services.Invoices.GenerateNextInvoiceNumber(),
                ChildId = childId,
                BillingPeriodFrom = from,
                BillingPeriodTo = to,
                PaymentStatus = status,
                PaymentMode = mode,
                Items = amounts.Select((a, i) => new InvoiceItemRecord { Description = "Item " + i, Amount = a }).ToList()
            };
            // The subtotal and total are both set to the sum here, before saving. For example,
            // amounts 100 and 50 give 150 for each.
            invoice.Subtotal = invoice.TotalAmount = amounts.Sum();
            _services.Invoices.Save(invoice);
            return invoice;
        }

        [Fact]
        public void Child_is_saved_with_guardian_and_contact_found_edited_and_toggled_inactive()
        {
            var ava = SaveChild("Ava Reyes", "Maria Reyes");
            SaveChild("Ben Cruz", "Jose Cruz");
            // A ChildId of 0 would mean Save did not write the new id back into the profile.
            Assert.NotEqual(0, ava.Child.ChildId);

            // The search "Maria" matches Ava only through her guardian's name, and true keeps
            // active children. The single result must still carry its guardian and contact rows.
            var found = Assert.Single(_services.Children.GetChildren("Maria", true));
            Assert.Equal("Ava Reyes", found.Child.FullName);
            Assert.Equal("555-0100", found.Guardian.PhonePrimary);
            Assert.Equal("Grandma Ava Reyes", found.EmergencyContact.ContactName);
            // Both children share the group Tulip and null drops the status filter. This Single
            // overload asserts that exactly one result is Ben.
            Assert.Single(_services.Children.GetChildren("Tulip", null), p => p.Child.FullName == "Ben Cruz");

            found.Child.FullName = "Ava Reyes-Santos";
            found.Guardian.PhonePrimary = "555-0111";
            found.Child.IsActive = false;
            // Saving the found profile again must update the child and guardian rows in place. The
            // single inactive result below shows that no second child was added.
            _services.Children.Save(found);

            // An empty search with true lists only active children; after the toggle that is Ben
            // alone.
            Assert.Equal(new[] { "Ben Cruz" }, _services.Children.GetChildren(string.Empty, true).Select(p => p.Child.FullName));
            var inactive = Assert.Single(_services.Children.GetChildren(string.Empty, false));
            Assert.Equal("Ava Reyes-Santos", inactive.Child.FullName);
            Assert.Equal("555-0111", inactive.Guardian.PhonePrimary);
            Assert.Equal(1, _services.Children.GetActiveChildCount());
            // False lists every child and true only the active ones, both ordered by full name as
            // the expected arrays show.
            Assert.Equal(new[] { "Ava Reyes-Santos", "Ben Cruz" }, _services.Children.GetLookupChildren(false).Select(c => c.FullName));
            Assert.Equal(new[] { "Ben Cruz" }, _services.Children.GetLookupChildren(true).Select(c => c.FullName));
        }

        [Fact]
        public void Deleting_a_child_on_a_new_connection_cascades_to_its_rows_and_invoice_items()
        {
            var day = new DateTime(2026, 3, 9);
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            var ben = SaveChild("Ben Cruz", "Jose Cruz").Child.ChildId;
            foreach (var child in new[] { ava, ben })
            {
                _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = child, AttendanceDate = day, Status = "Present" });
                _services.Attendance.SaveDailyNote(new DailyNoteRecord { ChildId = child, NoteDate = day, NoteText = "Painted" });
                SaveInvoice(child, day, day, "Unpaid", "Cash", 20m);
            }

            // The delete goes straight through Database with raw SQL rather than the repository.
            // Any removal of the dependent rows must therefore come from cascades in the schema.
            _services.Database.ExecuteNonQuery("DELETE FROM Children WHERE ChildId = @childId", new System.Data.SQLite.SQLiteParameter("@childId", ava));

            var tables = new[] { "GuardianInfo", "EmergencyContacts", "AttendanceRecords", "DailyNotes", "Invoices", "InvoiceItems" };
            // Every table started with two rows, one per child. A count of 1 in each shows that
            // Ava's rows, including her invoice's items, went and Ben's stayed. COUNT(*) comes
            // back as a long, hence 1L.
            Assert.All(tables, table => Assert.Equal(1L, _services.Database.ExecuteScalar("SELECT COUNT(*) FROM " + table)));
        }

        [Fact]
        public void Attendance_day_is_saved_and_read_back_as_roster_and_summary_and_notes_list_newest_first()
        {
            var day = new DateTime(2026, 3, 9);
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            var ben = SaveChild("Ben Cruz", "Jose Cruz").Child.ChildId;
            var cara = SaveChild("Cara Lim", "Ann Lim").Child.ChildId;

            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ava, AttendanceDate = day, Status = "Present", CheckInTime = day.AddHours(8).AddMinutes(15), CheckOutTime = day.AddHours(9) });
            // A second save for the same child and day must replace the first, not add a row. The
            // roster expects this later check-out, 16:10, and the notes.
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ava, AttendanceDate = day, Status = "Present", CheckInTime = day.AddHours(8).AddMinutes(15), CheckOutTime = day.AddHours(16).AddMinutes(10), Notes = "Ate lunch" });
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ben, AttendanceDate = day, Status = "Absent" });

            var roster = _services.Attendance.GetAttendanceByDate(day);
            // Every child is listed in name order, including Cara, who has no record for the day.
            Assert.Equal(new[] { "Ava Reyes", "Ben Cruz", "Cara Lim" }, roster.Select(r => r.ChildName));
            // Times come back as HH:mm text. For example, 8 hours 15 minutes after midnight gives
            // 08:15.
            Assert.Equal(("Present", "08:15", "16:10", "Ate lunch"), (roster[0].Status, roster[0].CheckInTime, roster[0].CheckOutTime, roster[0].Notes));
            // An Absent record saved without a check-in gives a null time, not an empty string.
            Assert.Equal(("Absent", (string)null), (roster[1].Status, roster[1].CheckInTime));
            // A child with no record gets a row with id 0 that still shows her group from the
            // child record.
            Assert.Equal(0, roster[2].AttendanceRecordId);
            Assert.Equal("Tulip", roster[2].ClassroomGroup);
            var summary = _services.Attendance.GetDailySummary(day);
            // Only saved records count. Ava is present and Ben is absent, while Cara, with nothing
            // saved, is in neither count and holidays are 0.
            Assert.Equal((1, 1, 0), (summary.PresentCount, summary.AbsentCount, summary.HolidayCount));

            _services.Attendance.SaveDailyNote(new DailyNoteRecord { ChildId = cara, NoteDate = day.AddDays(-1), NoteText = "older" });
            _services.Attendance.SaveDailyNote(new DailyNoteRecord { ChildId = cara, NoteDate = day, NoteText = "first today" });
            _services.Attendance.SaveDailyNote(new DailyNoteRecord { ChildId = cara, NoteDate = day, NoteText = "second today" });
            // Notes come newest date first, and of two notes on the same day the later save leads.
            Assert.Equal(new[] { "second today", "first today", "older" }, _services.Attendance.GetDailyNotes(cara).Select(n => n.NoteText));
        }

        [Fact]
        public void Invoice_is_saved_edited_paid_and_listed_with_filters()
        {
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            var ben = SaveChild("Ben Cruz", "Jose Cruz").Child.ChildId;
            var march = SaveInvoice(ava, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31), "Unpaid", "Cash", 100m, 50m);
            SaveInvoice(ben, new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), "Unpaid", "Bank Transfer", 80m);

            var stored = _services.Invoices.GetInvoice(march.InvoiceId);
            // The first invoice saved in this test is expected to get INV-000001.
            Assert.Equal("INV-000001", stored.InvoiceNumber);
            Assert.Equal(new[] { 100m, 50m }, stored.Items.Select(i => i.Amount));
            // Replacing the item list and saving again must drop the old two items rather than add
            // to them. The reread invoice holds only the Meals item at 35.
            stored.Items = new List<InvoiceItemRecord> { new InvoiceItemRecord { Description = "Meals", Amount = 35m } };
            stored.Subtotal = stored.TotalAmount = 35m;
            _services.Invoices.Save(stored);
            var edited = _services.Invoices.GetInvoice(march.InvoiceId);
            Assert.Equal(("Meals", 35m), (Assert.Single(edited.Items).Description, edited.TotalAmount));

            // The arguments are status, payment date and mode, in that order.
            _services.Invoices.UpdatePayment(march.InvoiceId, "Paid", new DateTime(2026, 4, 2), "Online");
            var paid = _services.Invoices.GetInvoice(march.InvoiceId);
            Assert.Equal(("Paid", "Online", new DateTime(2026, 4, 2)), (paid.PaymentStatus, paid.PaymentMode, paid.PaymentDate.Value));

            var forAva = Assert.Single(_services.Invoices.GetInvoices(ava, null, null, null));
            Assert.Equal("Ava Reyes", forAva.ChildName);
            // An empty status string acts as no filter, the same as null, so both invoices come
            // back.
            Assert.Equal(2, _services.Invoices.GetInvoices(null, "", null, null).Count);
            Assert.Equal("Ben Cruz", Assert.Single(_services.Invoices.GetInvoices(null, "Unpaid", null, null)).ChildName);
            // The range 1 to 31 March matches only Ava's March billing period.
            Assert.Equal("Ava Reyes", Assert.Single(_services.Invoices.GetInvoices(null, null, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31))).ChildName);

            // The arguments are child, mode, status and then the date range. After the update,
            // only Ava's invoice is paid online. ParentName comes from the guardian's name.
            var history = Assert.Single(_services.Invoices.GetPaymentHistory(null, "Online", "Paid", null, null));
            Assert.Equal(("Ava Reyes", "Maria Reyes"), (history.ChildName, history.ParentName));
            // Empty mode and status strings mean no filter. Ben's unpaid invoice is expected
            // within a range of today alone.
            Assert.Equal("Jose Cruz", Assert.Single(_services.Invoices.GetPaymentHistory(ben, "", "", DateTime.Today, DateTime.Today)).ParentName);
            // Ava's mode was changed from Cash to Online and Ben's is Bank Transfer, so no row is
            // left with Cash.
            Assert.Empty(_services.Invoices.GetPaymentHistory(null, "Cash", "", null, null));
        }

        [Fact]
        public void Dashboard_snapshot_counts_active_children_attendance_and_invoices()
        {
            var today = DateTime.Today;
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            var ben = SaveChild("Ben Cruz", "Jose Cruz").Child.ChildId;
            SaveChild("Old Child", "Someone", active: false);
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ava, AttendanceDate = today, Status = "Present" });
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ben, AttendanceDate = today, Status = "Absent" });
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ben, AttendanceDate = today.AddDays(-1), Status = "Present" });
            SaveInvoice(ava, today, today, "Unpaid", "Cash", 10m);
            SaveInvoice(ava, today, today, "Unpaid", "Cash", 10m);
            SaveInvoice(ben, today, today, "Paid", "Cash", 10m);

            var snapshot = _services.Dashboard.GetSnapshot(today);

            // Traced: two active children, since Old Child is inactive. Present and absent count
            // only today's records, so Ben's Present yesterday is ignored. That leaves one present
            // and one absent, with two unpaid invoices for Ava and one paid for Ben.
            Assert.Equal((2, 1, 1, 2, 1), (snapshot.TotalActiveChildren, snapshot.PresentToday, snapshot.AbsentToday, snapshot.UnpaidInvoiceCount, snapshot.PaidInvoiceCount));
        }

        [Fact]
        public void Dashboard_recent_activity_lists_saved_child_attendance_invoice_and_payment_newest_first()
        {
            var day = new DateTime(2026, 3, 9);
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ava, AttendanceDate = day, Status = "Present" });
            var invoice = SaveInvoice(ava, day, day, "Unpaid", "Cash", 20m);
            _services.Invoices.UpdatePayment(invoice.InvoiceId, "Paid", day, "Cash");

            var activity = _services.Dashboard.GetSnapshot(day).RecentActivity;

            // Entries come newest first, one per save or payment update. The payment entry names
            // the numeric invoice id, while the invoice entry names the invoice number and status.
            // The attendance entry gives the date as yyyy-MM-dd.
            Assert.Equal(new[]
            {
                "Payment updated: invoice " + invoice.InvoiceId + " Paid",
                "Invoice saved: INV-000001 (Unpaid)",
                "Attendance saved: Present on 2026-03-09",
                "Child saved: Ava Reyes"
            }, activity);
        }

        [Fact]
        public void Each_report_type_returns_the_stored_rows()
        {
            var day = new DateTime(2026, 3, 9);
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            SaveChild("Ben Cruz", "Jose Cruz", active: false);
            _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = ava, AttendanceDate = day, Status = "Absent" });
            _services.Attendance.SaveDailyNote(new DailyNoteRecord { ChildId = ava, NoteDate = day, NoteText = "Painted" });
            SaveInvoice(ava, day, day, "Unpaid", "Cash", 20m);
            SaveInvoice(ava, day.AddMonths(1), day.AddMonths(1), "Paid", "Online", 30m);

            // Every report here asks for the single day 2026-03-09; empty status and mode strings
            // mean no filter.
            System.Data.DataTable Run(string type, string status = "", string mode = "") => _services.Reports.RunReport(
                new ReportRequest { ReportType = type, DateFrom = day, DateTo = day, Status = status, PaymentMode = mode });

            var attendance = Assert.Single(Run("Attendance").Rows.Cast<System.Data.DataRow>());
            Assert.Equal(("Ava Reyes", "Absent"), ((string)attendance["Child"], (string)attendance["Status"]));
            Assert.Equal("Painted", Assert.Single(Run("DailyReport").Rows.Cast<System.Data.DataRow>())["NoteText"]);
            var children = Run("Children").Rows.Cast<System.Data.DataRow>().ToList();
            // Both children are listed, the inactive one included, with the status given as the
            // word Active or Inactive.
            Assert.Equal(new[] { "Ava Reyes|Maria Reyes|Active", "Ben Cruz|Jose Cruz|Inactive" }, children.Select(r => r["Child"] + "|" + r["GuardianName"] + "|" + r["Status"]));
            // TotalAmount comes back as a double, not a decimal, so it is compared with 20.0. The
            // April invoice falls outside the day and is not listed.
            Assert.Equal(20.0, Assert.Single(Run("Invoice").Rows.Cast<System.Data.DataRow>())["TotalAmount"]);
            // The only invoice on the day is unpaid, so a Paid filter leaves no rows.
            Assert.Empty(Run("Invoice", status: "Paid").Rows);
            // Both invoices are expected here, even though the second one bills a month after the
            // requested day.
            Assert.Equal(2, Run("Payment").Rows.Count);
        }

        [Fact]
        public void Reports_narrow_to_one_child_and_the_payment_report_honours_status_and_mode()
        {
            var day = new DateTime(2026, 3, 9);
            var ava = SaveChild("Ava Reyes", "Maria Reyes").Child.ChildId;
            var ben = SaveChild("Ben Cruz", "Jose Cruz").Child.ChildId;
            foreach (var child in new[] { ava, ben })
            {
                _services.Attendance.SaveAttendance(new AttendanceRecordModel { ChildId = child, AttendanceDate = day, Status = "Present" });
                _services.Attendance.SaveDailyNote(new DailyNoteRecord { ChildId = child, NoteDate = day, NoteText = "Painted" });
            }
            SaveInvoice(ava, day, day, "Paid", "Cash", 20m);
            SaveInvoice(ben, day, day, "Unpaid", "Online", 30m);

            // Runs a report for the day and joins the Child column of its rows with commas. One
            // row gives a bare name and no rows give an empty string.
            string Children(string type, int? childId, string status = "", string mode = "") => string.Join(",", _services.Reports.RunReport(
                    new ReportRequest { ReportType = type, DateFrom = day, DateTo = day, ChildId = childId, Status = status, PaymentMode = mode })
                .Rows.Cast<System.Data.DataRow>().Select(r => r["Child"]));

            // For each of the four report types, a child id narrows the rows to that child and
            // null keeps both children.
            Assert.All(new[] { "Attendance", "DailyReport", "Invoice", "Payment" }, type =>
            {
                Assert.Equal("Ben Cruz", Children(type, ben));
                Assert.Equal(2, Children(type, null).Split(',').Length);
            });
            Assert.Equal("Ava Reyes", Children("Payment", null, status: "Paid"));
            Assert.Equal("Ben Cruz", Children("Payment", null, mode: "Online"));
            // Ava's only invoice is paid by Cash, so asking for her with the mode Online gives
            // nothing.
            Assert.Equal(string.Empty, Children("Payment", ava, mode: "Online"));
        }

        [Fact]
        public void Settings_defaults_hold_every_key_the_settings_screen_reads_and_a_save_is_read_back()
        {
            var keys = new[] { AppSettingKeys.CentreName, AppSettingKeys.CentreAddress, AppSettingKeys.Phone, AppSettingKeys.Email, AppSettingKeys.PaymentNotes, AppSettingKeys.InvoiceFooter, AppSettingKeys.LicenseNotes };
            // Before any save, GetAll must already hold each of the seven keys.
            Assert.All(keys, key => Assert.True(_services.Settings.GetAll().ContainsKey(key), key));

            // A null value is expected back as an empty string. The EnsureDefaults call after the
            // save must not overwrite the saved centre name.
            _services.Settings.Save(new Dictionary<string, string> { { AppSettingKeys.CentreName, "Little Stars" }, { AppSettingKeys.Email, null } });
            _services.Settings.EnsureDefaults();

            var values = _services.Settings.GetAll();
            Assert.Equal(("Little Stars", string.Empty), (values[AppSettingKeys.CentreName], values[AppSettingKeys.Email]));
        }

        [Fact]
        public void DataSeeder_adds_the_sample_data_once()
        {
            TestServices.Seed(_services);
            // Seeding twice must not duplicate anything. The counts below are those of one sample
            // set: two children, one invoice and two children present today.
            TestServices.Seed(_services);

            Assert.Equal(2, _services.Children.GetLookupChildren(false).Count);
            Assert.Equal(1, _services.Invoices.GetInvoiceCount());
            Assert.Equal(2, _services.Attendance.GetDailySummary(DateTime.Today).PresentCount);
        }
    }
}
