/*
 * Builds a one-day dashboard summary. Each of the five counts is a separate ExecuteScalar call on
 * its own short-lived connection. The newest activity messages are read through one more
 * connection that this method opens and disposes.
 */
using System;
using System.Data.SQLite;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class DashboardRepository
    {
        private readonly DatabaseService _database;

        public DashboardRepository(DatabaseService database)
        {
            _database = database;
        }

        /// <summary>
        /// Only the calendar day of date matters, because ToIsoDate drops the time. Attendance is
        /// counted by exact Status text, so a status other than 'Present' or 'Absent' falls in
        /// neither count. COUNT(*) always yields one row, so Convert.ToInt32 never receives null.
        /// </summary>
        public DashboardSnapshot GetSnapshot(DateTime date)
        {
            var snapshot = new DashboardSnapshot
            {
                TotalActiveChildren = Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(*) FROM Children WHERE IsActive = 1")),
                PresentToday = Convert.ToInt32(_database.ExecuteScalar(@"SELECT COUNT(*)
                                                                FROM AttendanceRecords
                                                                WHERE AttendanceDate = @date AND Status = 'Present'",
                    new SQLiteParameter("@date", DatabaseService.ToIsoDate(date)))),
                AbsentToday = Convert.ToInt32(_database.ExecuteScalar(@"SELECT COUNT(*)
                                                               FROM AttendanceRecords
                                                               WHERE AttendanceDate = @date AND Status = 'Absent'",
                    new SQLiteParameter("@date", DatabaseService.ToIsoDate(date)))),
                UnpaidInvoiceCount = Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(*) FROM Invoices WHERE PaymentStatus = 'Unpaid'")),
                PaidInvoiceCount = Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(*) FROM Invoices WHERE PaymentStatus = 'Paid'"))
            };

            // ActivityId grows with each insert, so descending order puts the newest first. LIMIT
            // 10 gives at most ten messages, and fewer or none when the log is short.
            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(@"SELECT Message
                                                    FROM ActivityLog
                                                    ORDER BY ActivityId DESC
                                                    LIMIT 10", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    snapshot.RecentActivity.Add(Convert.ToString(reader["Message"]));
                }
            }

            return snapshot;
        }
    }
}
