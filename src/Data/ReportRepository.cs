/*
 * Turns a report request into a DataTable by picking one fixed query by ReportType and running it
 * through DatabaseService.FillDataTable. Each case binds only the request fields its query uses,
 * and a null ChildId is passed as DBNull so the child filter matches every row.
 */
using System;
using System.Data;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class ReportRepository
    {
        private readonly DatabaseService _database;

        public ReportRepository(DatabaseService database)
        {
            _database = database;
        }

        public DataTable RunReport(Models.ReportRequest request)
        {
            // ReportType is matched exactly, case included.
            switch (request.ReportType)
            {
                case "Attendance":
                    // Covers a single day: only DateFrom is bound, and DateTo plays no part.
                    return _database.FillDataTable(@"
SELECT c.FullName AS Child,
       a.AttendanceDate,
       a.Status,
       a.CheckInTime,
       a.CheckOutTime,
       a.ReasonAbsent,
       a.Notes
FROM AttendanceRecords a
INNER JOIN Children c ON c.ChildId = a.ChildId
WHERE a.AttendanceDate = @date
  AND (@childId IS NULL OR a.ChildId = @childId)
ORDER BY a.AttendanceDate, c.FullName",
                        new System.Data.SQLite.SQLiteParameter("@date", DatabaseService.ToIsoDate(request.DateFrom)),
                        new System.Data.SQLite.SQLiteParameter("@childId", (object)request.ChildId ?? DBNull.Value));
                case "DailyReport":
                    // Reads DailyNotes rows, not the DailyReports table. BETWEEN includes both end
                    // dates, compared as ISO text.
                    return _database.FillDataTable(@"
SELECT c.FullName AS Child,
       r.NoteDate,
       r.NoteText
FROM DailyNotes r
INNER JOIN Children c ON c.ChildId = r.ChildId
WHERE r.NoteDate BETWEEN @dateFrom AND @dateTo
  AND (@childId IS NULL OR r.ChildId = @childId)
ORDER BY r.NoteDate, c.FullName",
                        new System.Data.SQLite.SQLiteParameter("@dateFrom", DatabaseService.ToIsoDate(request.DateFrom)),
                        new System.Data.SQLite.SQLiteParameter("@dateTo", DatabaseService.ToIsoDate(request.DateTo)),
                        new System.Data.SQLite.SQLiteParameter("@childId", (object)request.ChildId ?? DBNull.Value));
                case "Children":
                    // Takes no filters and includes inactive children, marked by the CASE column.
                    // The LEFT JOIN keeps children without a guardian, with null guardian columns,
                    // and repeats a child once per guardian row.
                    return _database.FillDataTable(@"
SELECT c.FullName AS Child,
       c.DateOfBirth,
       c.ClassroomGroup,
       c.Allergies,
       g.GuardianName,
       g.PhonePrimary,
       CASE WHEN c.IsActive = 1 THEN 'Active' ELSE 'Inactive' END AS Status
FROM Children c
LEFT JOIN GuardianInfo g ON g.ChildId = c.ChildId
ORDER BY c.FullName");
                case "Invoice":
                    // A DateFrom or DateTo left at default(DateTime) binds an empty string and
                    // drops that bound. With both dates set, only invoices whose whole billing
                    // period lies inside the range are kept. An empty PaymentMode or Status also
                    // switches its filter off.
                    return _database.FillDataTable(@"
SELECT i.InvoiceNumber,
       c.FullName AS Child,
       i.BillingPeriodFrom,
       i.BillingPeriodTo,
       i.Subtotal,
       i.DiscountAmount,
       i.LateFee,
       i.TotalAmount,
       i.PaymentStatus,
       i.PaymentDate,
       i.PaymentMode
FROM Invoices i
INNER JOIN Children c ON c.ChildId = i.ChildId
WHERE (@paymentMode = '' OR i.PaymentMode = @paymentMode)
  AND (@paymentStatus = '' OR i.PaymentStatus = @paymentStatus)
  AND (@dateFrom = '' OR i.BillingPeriodFrom >= @dateFrom)
  AND (@dateTo = '' OR i.BillingPeriodTo <= @dateTo)
  AND (@childId IS NULL OR i.ChildId = @childId)
ORDER BY i.CreatedOn DESC",
                        new System.Data.SQLite.SQLiteParameter("@paymentMode", request.PaymentMode ?? string.Empty),
                        new System.Data.SQLite.SQLiteParameter("@paymentStatus", request.Status ?? string.Empty),
                        new System.Data.SQLite.SQLiteParameter("@dateFrom", request.DateFrom == default(System.DateTime) ? string.Empty : DatabaseService.ToIsoDate(request.DateFrom)),
                        new System.Data.SQLite.SQLiteParameter("@dateTo", request.DateTo == default(System.DateTime) ? string.Empty : DatabaseService.ToIsoDate(request.DateTo)),
                        new System.Data.SQLite.SQLiteParameter("@childId", (object)request.ChildId ?? DBNull.Value));
                // The payment report takes the child, status and mode filters, not the dates.
                case "Payment":
                    return _database.FillDataTable(@"
SELECT i.InvoiceNumber,
       c.FullName AS Child,
       i.TotalAmount,
       i.PaymentStatus,
       i.PaymentDate,
       i.PaymentMode,
       i.Notes
FROM Invoices i
INNER JOIN Children c ON c.ChildId = i.ChildId
WHERE (@paymentMode = '' OR i.PaymentMode = @paymentMode)
  AND (@paymentStatus = '' OR i.PaymentStatus = @paymentStatus)
  AND (@childId IS NULL OR i.ChildId = @childId)
ORDER BY i.CreatedOn DESC",
                        new System.Data.SQLite.SQLiteParameter("@paymentMode", request.PaymentMode ?? string.Empty),
                        new System.Data.SQLite.SQLiteParameter("@paymentStatus", request.Status ?? string.Empty),
                        new System.Data.SQLite.SQLiteParameter("@childId", (object)request.ChildId ?? DBNull.Value));
                // An unrecognised report type gives a table with no columns and no rows.
                default:
                    return new DataTable();
            }
        }
    }
}
