/*
 * Fills an empty database with demo data: two children with guardians and emergency contacts,
 * attendance for both today, one daily note, and a two-item invoice for the first child. The
 * children are saved first. The attendance, note and invoice records are built afterwards and take
 * ChildId from those same saved profile objects, so this order must be kept.
 */
using System;
using System.Collections.Generic;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class DataSeeder
    {
        /// <summary>
        /// All storage goes through these three injected repositories; the seeder keeps no state of
        /// its own beyond them.
        /// </summary>
        private readonly ChildRepository _childRepository;
        private readonly AttendanceRepository _attendanceRepository;
        private readonly InvoiceRepository _invoiceRepository;

        public DataSeeder(ChildRepository childRepository, AttendanceRepository attendanceRepository, InvoiceRepository invoiceRepository)
        {
            _childRepository = childRepository;
            _attendanceRepository = attendanceRepository;
            _invoiceRepository = invoiceRepository;
        }

        /// <summary>
        /// Runs only when no child exists at all. Passing false to the lookup includes inactive
        /// children, so archived records also block seeding.
        /// </summary>
        public void SeedIfEmpty()
        {
            var existing = _childRepository.GetLookupChildren(false);
            if (existing.Count > 0)
            {
                return;
            }

            var child1 = new ChildProfile
            {
                Child = new ChildRecord
                {
                    FullName = "Ava Thompson",
                    DateOfBirth = new DateTime(2021, 3, 14),
                    Allergies = "Peanuts",
                    ClassroomGroup = "Sunflower",
                    IsActive = true
                },
                Guardian = new GuardianRecord
                {
                    GuardianName = "Jordan Thompson",
                    PhonePrimary = "555-0101",
                    PhoneAlternate = "555-0102",
                    Address = "1024 Pine Street",
                    Relationship = "Parent"
                },
                EmergencyContact = new EmergencyContactRecord
                {
                    ContactName = "Taylor Thompson",
                    Phone = "555-0106",
                    Relationship = "Sibling"
                }
            };

            var child2 = new ChildProfile
            {
                Child = new ChildRecord
                {
                    FullName = "Noah Patel",
                    DateOfBirth = new DateTime(2020, 11, 9),
                    Allergies = "None",
                    ClassroomGroup = "Maple",
                    IsActive = true
                },
                Guardian = new GuardianRecord
                {
                    GuardianName = "Keiko Patel",
                    PhonePrimary = "555-0118",
                    PhoneAlternate = "555-0119",
                    Address = "88 Lakeview Road",
                    Relationship = "Parent"
                },
                EmergencyContact = new EmergencyContactRecord
                {
                    ContactName = "Rahul Patel",
                    Phone = "200-200-2002",
                    Relationship = "Parent"
                }
            };

            // Both profiles are saved before any dependent record is created, because every later
            // record reads its ChildId from child1 or child2 after these calls.
            _childRepository.Save(child1);
            _childRepository.Save(child2);

            // The first child gets a full day today, checked in at 08:15 and checked out at 16:10,
            // both built from today's midnight plus hours and minutes.
            _attendanceRepository.SaveAttendance(new AttendanceRecordModel
            {
                ChildId = child1.Child!.ChildId,
                AttendanceDate = DateTime.Today,
                Status = "Present",
                CheckInTime = DateTime.Today.AddHours(8).AddMinutes(15),
                CheckOutTime = DateTime.Today.AddHours(16).AddMinutes(10),
                Notes = "Healthy, ate lunch."
            });

            // The second child is marked present with no check-in or check-out times, so those
            // fields keep whatever default the model gives them.
            _attendanceRepository.SaveAttendance(new AttendanceRecordModel
            {
                ChildId = child2.Child!.ChildId,
                AttendanceDate = DateTime.Today,
                Status = "Present",
                Notes = "Nap completed."
            });

            // The daily note is dated today and belongs to the first child only.
            _attendanceRepository.SaveDailyNote(new DailyNoteRecord
            {
                ChildId = child1.Child!.ChildId,
                NoteDate = DateTime.Today,
                NoteText = "Reviewed story listening and active play."
            });

            // The invoice number comes from the repository's own sequence, so the seeded invoice
            // uses the next number rather than a fixed one. The billing period covers the 14 days
            // before today up to and including today.
            var invoice = new InvoiceRecord
            {
                InvoiceNumber = _invoiceRepository.GenerateNextInvoiceNumber(),
                ChildId = child1.Child!.ChildId,
                BillingPeriodFrom = DateTime.Today.AddDays(-14),
                BillingPeriodTo = DateTime.Today,
                DiscountAmount = 0,
                LateFee = 0,
                PaymentStatus = "Unpaid",
                PaymentMode = "Bank Transfer",
                Notes = "Generated from seeded demo data.",
                CreatedOn = DateTime.Now,
                Items = new List<InvoiceItemRecord>
                {
                    new InvoiceItemRecord { Description = "Child Care", Amount = 180m },
                    new InvoiceItemRecord { Description = "Meals", Amount = 35m }
                }
            };
            // Totals are set by hand rather than computed: the items add up to 180 + 35 = 215.
            // With zero discount and zero late fee, the total equals the subtotal. Changing an
            // item amount means changing both values here as well.
            invoice.Subtotal = 215m;
            invoice.TotalAmount = 215m;
            _invoiceRepository.Save(invoice);
        }
    }
}
