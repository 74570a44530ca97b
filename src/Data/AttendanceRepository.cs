/*
 * Reads and writes daily attendance and per-child daily notes through the shared DatabaseService.
 * Dates are sent to SQL as text from DatabaseService.ToIsoDate, so lookups match on that exact
 * text form. The grid query lists every active child for a day, whether or not a record exists.
 * SaveAttendance writes one child's entry for a day as an insert or an update keyed on child and
 * date. GetDailySummary counts the stored records for each status on a given day.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class AttendanceRepository
    {
        private readonly DatabaseService _database;

        public AttendanceRepository(DatabaseService database)
        {
            _database = database;
        }

        /// <summary>
        /// The query starts from Children rather than AttendanceRecords, so a child with no record
        /// for the date still gets a row. For such a row, AttendanceRecordId comes back 0, Status
        /// defaults to "Present" and both times are null. Rows are ordered by child name.
        /// </summary>
        public List<AttendanceGridRow> GetAttendanceByDate(DateTime date)
        {
            const string sql = @"
SELECT ar.AttendanceRecordId,
       c.ChildId,
       c.FullName AS ChildName,
       c.ClassroomGroup,
       ar.Status,
       ar.CheckInTime,
       ar.CheckOutTime,
       ar.Notes
FROM Children c
LEFT JOIN AttendanceRecords ar
  ON ar.ChildId = c.ChildId
 AND ar.AttendanceDate = @AttendanceDate
WHERE c.IsActive = 1
ORDER BY c.FullName;";

            var list = new List<AttendanceGridRow>();
            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                // The date must use the same ISO text form as on save, because the join compares
                // the stored text for equality.
                command.Parameters.AddWithValue("@AttendanceDate", DatabaseService.ToIsoDate(date));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL Notes column becomes an empty string through Convert.ToString,
                        // whereas the two time columns are mapped to null explicitly.
                        list.Add(new AttendanceGridRow
                        {
                            AttendanceRecordId = reader["AttendanceRecordId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["AttendanceRecordId"]),
                            ChildId = Convert.ToInt32(reader["ChildId"]),
                            ChildName = Convert.ToString(reader["ChildName"]),
                            ClassroomGroup = Convert.ToString(reader["ClassroomGroup"]),
                            Status = reader["Status"] == DBNull.Value ? "Present" : Convert.ToString(reader["Status"]),
                            CheckInTime = reader["CheckInTime"] == DBNull.Value ? null : Convert.ToString(reader["CheckInTime"]),
                            CheckOutTime = reader["CheckOutTime"] == DBNull.Value ? null : Convert.ToString(reader["CheckOutTime"]),
                            Notes = Convert.ToString(reader["Notes"])
                        });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// This is an upsert keyed on child and date: the lookup below chooses between insert and
        /// update. A second save for the same child and date updates the first row instead of
        /// adding another. ChildId and AttendanceDate are not changed on the update path.
        /// </summary>
        public void SaveAttendance(AttendanceRecordModel record)
        {
            var existingId = _database.ExecuteScalar(
                "SELECT AttendanceRecordId FROM AttendanceRecords WHERE ChildId = @ChildId AND AttendanceDate = @AttendanceDate LIMIT 1;",
                new SQLiteParameter("@ChildId", record.ChildId),
                new SQLiteParameter("@AttendanceDate", DatabaseService.ToIsoDate(record.AttendanceDate)));

            // Both null and DBNull count as no existing row.
            if (existingId == null || existingId == DBNull.Value)
            {
                // Times are stored as text in the HH:mm pattern, or as NULL when unset, and null
                // Notes become an empty string. CreatedOn is set only here, so later updates keep
                // the time of the first save.
                _database.ExecuteNonQuery(
                    @"INSERT INTO AttendanceRecords (ChildId, AttendanceDate, Status, CheckInTime, CheckOutTime, Notes, CreatedOn)
                      VALUES (@ChildId, @AttendanceDate, @Status, @CheckInTime, @CheckOutTime, @Notes, @CreatedOn);",
                    new SQLiteParameter("@ChildId", record.ChildId),
                    new SQLiteParameter("@AttendanceDate", DatabaseService.ToIsoDate(record.AttendanceDate)),
                    new SQLiteParameter("@Status", record.Status),
                    new SQLiteParameter("@CheckInTime", record.CheckInTime.HasValue ? (object)record.CheckInTime.Value.ToString(@"HH\:mm") : DBNull.Value),
                    new SQLiteParameter("@CheckOutTime", record.CheckOutTime.HasValue ? (object)record.CheckOutTime.Value.ToString(@"HH\:mm") : DBNull.Value),
                    new SQLiteParameter("@Notes", record.Notes ?? string.Empty),
                    new SQLiteParameter("@CreatedOn", DatabaseService.ToIsoDateTime(DateTime.Now)));
                // The insert path logs and returns here; the update path below writes the same log
                // message.
                _database.LogActivity("Attendance", record.ChildId, "Attendance saved: " + record.Status + " on " + DatabaseService.ToIsoDate(record.AttendanceDate));
                return;
            }

            // Overwrites the status, both times and the notes of the row found by the lookup. A
            // null time clears the stored one.
            _database.ExecuteNonQuery(
                @"UPDATE AttendanceRecords
                  SET Status = @Status,
                      CheckInTime = @CheckInTime,
                      CheckOutTime = @CheckOutTime,
                      Notes = @Notes
                  WHERE AttendanceRecordId = @AttendanceRecordId;",
                new SQLiteParameter("@Status", record.Status),
                new SQLiteParameter("@CheckInTime", record.CheckInTime.HasValue ? (object)record.CheckInTime.Value.ToString(@"HH\:mm") : DBNull.Value),
                new SQLiteParameter("@CheckOutTime", record.CheckOutTime.HasValue ? (object)record.CheckOutTime.Value.ToString(@"HH\:mm") : DBNull.Value),
                new SQLiteParameter("@Notes", record.Notes ?? string.Empty),
                new SQLiteParameter("@AttendanceRecordId", Convert.ToInt32(existingId)));
            _database.LogActivity("Attendance", record.ChildId, "Attendance saved: " + record.Status + " on " + DatabaseService.ToIsoDate(record.AttendanceDate));
        }

        /// <summary>
        /// DailyNoteId 0 marks a new note and leads to an insert; any other id updates that row.
        /// The insert does not read back the new id, so the passed note keeps 0, and saving that
        /// same object again adds a second note. Unlike SaveAttendance, this method writes no
        /// activity log entry.
        /// </summary>
        public void SaveDailyNote(DailyNoteRecord note)
        {
            if (note.DailyNoteId == 0)
            {
                _database.ExecuteNonQuery(
                    @"INSERT INTO DailyNotes (ChildId, NoteDate, NoteText, CreatedOn)
                      VALUES (@ChildId, @NoteDate, @NoteText, @CreatedOn);",
                    new SQLiteParameter("@ChildId", note.ChildId),
                    new SQLiteParameter("@NoteDate", DatabaseService.ToIsoDate(note.NoteDate)),
                    new SQLiteParameter("@NoteText", note.NoteText),
                    new SQLiteParameter("@CreatedOn", DatabaseService.ToIsoDateTime(DateTime.Now)));
                return;
            }

            // Only the date and text change; ChildId and CreatedOn stay as first written.
            _database.ExecuteNonQuery(
                @"UPDATE DailyNotes
                  SET NoteDate = @NoteDate,
                      NoteText = @NoteText
                  WHERE DailyNoteId = @DailyNoteId;",
                new SQLiteParameter("@NoteDate", DatabaseService.ToIsoDate(note.NoteDate)),
                new SQLiteParameter("@NoteText", note.NoteText),
                new SQLiteParameter("@DailyNoteId", note.DailyNoteId));
        }

        /// <summary>
        /// Notes are sorted newest date first; notes on the same date put the higher DailyNoteId
        /// first.
        /// </summary>
        public List<DayCareRecordingPelviTor.Models.DailyNoteRecord> GetDailyNotes(int childId)
        {
            const string sql = @"
SELECT DailyNoteId, ChildId, NoteDate, NoteText, CreatedOn
FROM DailyNotes
WHERE ChildId = @ChildId
ORDER BY NoteDate DESC, DailyNoteId DESC;";

            var list = new List<DayCareRecordingPelviTor.Models.DailyNoteRecord>();
            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@ChildId", childId);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NoteDate and CreatedOn are parsed back from stored text with
                        // DateTime.Parse. An empty or non-date value throws a FormatException.
                        list.Add(new DayCareRecordingPelviTor.Models.DailyNoteRecord
                        {
                            DailyNoteId = Convert.ToInt32(reader["DailyNoteId"]),
                            ChildId = Convert.ToInt32(reader["ChildId"]),
                            NoteDate = DateTime.Parse(Convert.ToString(reader["NoteDate"])),
                            NoteText = Convert.ToString(reader["NoteText"]),
                            CreatedOn = DateTime.Parse(Convert.ToString(reader["CreatedOn"]))
                        });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Runs three separate COUNT queries on the same ISO date, one per status. Only stored
        /// records are counted. A child shown in the grid with the default "Present" but never
        /// saved is not in PresentCount, and statuses other than these three are not counted at
        /// all.
        /// </summary>
        public AttendanceSummary GetDailySummary(DateTime date)
        {
            var summary = new AttendanceSummary();
            summary.PresentCount = Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(1) FROM AttendanceRecords WHERE AttendanceDate = @AttendanceDate AND Status = 'Present';", new SQLiteParameter("@AttendanceDate", DatabaseService.ToIsoDate(date))));
            summary.AbsentCount = Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(1) FROM AttendanceRecords WHERE AttendanceDate = @AttendanceDate AND Status = 'Absent';", new SQLiteParameter("@AttendanceDate", DatabaseService.ToIsoDate(date))));
            summary.HolidayCount = Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(1) FROM AttendanceRecords WHERE AttendanceDate = @AttendanceDate AND Status = 'Holiday';", new SQLiteParameter("@AttendanceDate", DatabaseService.ToIsoDate(date))));
            return summary;
        }
    }

    /// <summary>
    /// Holds one row of the attendance grid. Times stay as the stored text, and AttendanceRecordId
    /// 0 means no record exists yet for that date.
    /// </summary>
    public sealed class AttendanceGridRow
    {
        public int AttendanceRecordId { get; set; }
        public int ChildId { get; set; }
        public string ChildName { get; set; }
        public string ClassroomGroup { get; set; }
        public string Status { get; set; }
        public string CheckInTime { get; set; }
        public string CheckOutTime { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// Holds the per-status counts for one day, filled in by GetDailySummary; each count starts at
    /// 0.
    /// </summary>
    public sealed class AttendanceSummary
    {
        public int PresentCount { get; set; }
        public int AbsentCount { get; set; }
        public int HolidayCount { get; set; }
    }
}
