/*
 * Wraps one SQLite database file. The constructor fixes the path and connection string, and
 * Initialize creates the file and the schema. Each helper opens a fresh connection through
 * OpenConnection, runs one statement and disposes it. Repositories share one instance: they either
 * call these helpers or take a connection from OpenConnection for work that spans several
 * statements. Dates are stored as text from ToIsoDate and ToIsoDateTime, whose fixed-width,
 * year-first form makes text comparison in SQL follow calendar order.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace DayCareRecordingPelviTor.Data
{
    /// <summary>
    /// Holds no open connection between calls. Every method works with a connection it opens and
    /// disposes itself, except OpenConnection, which hands the connection to the caller.
    /// </summary>
    public sealed class DatabaseService
    {
        private readonly string _databasePath;
        private readonly string _connectionString;

        public DatabaseService(string databasePath)
        {
            _databasePath = databasePath;
            // The path is placed into the connection string as given; Version=3 selects the SQLite
            // 3 file format.
            _connectionString = "Data Source=" + databasePath + ";Version=3;";
        }

        /// <summary>
        /// Can run on every start. CREATE ... IF NOT EXISTS leaves existing tables, indexes and
        /// data untouched, so only missing objects are added, and the columns of an existing table
        /// are never altered.
        /// </summary>
        public void Initialize()
        {
            // CreateFile makes an empty database file; the existence check keeps an existing file
            // from being replaced.
            if (!File.Exists(_databasePath))
            {
                SQLiteConnection.CreateFile(_databasePath);
            }

            // The whole script runs as one command on one connection. ON DELETE CASCADE means
            // deleting a Children row also removes its guardian, contact, attendance, report, note
            // and invoice rows, and deleting an Invoices row removes its InvoiceItems. The UNIQUE
            // pairs allow one attendance record and one daily report per child per date.
            ExecuteNonQuery(@"
PRAGMA foreign_keys = ON;
CREATE TABLE IF NOT EXISTS Children (
    ChildId INTEGER PRIMARY KEY AUTOINCREMENT,
    FullName TEXT NOT NULL,
    DateOfBirth TEXT NOT NULL,
    Gender TEXT,
    ClassroomGroup TEXT,
    ParentName TEXT,
    Phone TEXT,
    Email TEXT,
    Address TEXT,
    EmergencyContact TEXT,
    Allergies TEXT,
    MedicalNotes TEXT,
    ChargeType TEXT,
    HourlyRate REAL NOT NULL DEFAULT 0,
    DailyRate REAL NOT NULL DEFAULT 0,
    MonthlyRate REAL NOT NULL DEFAULT 0,
    EnrollmentDate TEXT,
    IsActive INTEGER NOT NULL DEFAULT 1,
    PhotoPath TEXT,
    CreatedOn TEXT NOT NULL,
    UpdatedOn TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS GuardianInfo (
    GuardianId INTEGER PRIMARY KEY AUTOINCREMENT,
    ChildId INTEGER NOT NULL,
    GuardianName TEXT,
    PhonePrimary TEXT,
    PhoneAlternate TEXT,
    Address TEXT,
    Relationship TEXT,
    FOREIGN KEY(ChildId) REFERENCES Children(ChildId) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS EmergencyContacts (
    EmergencyContactId INTEGER PRIMARY KEY AUTOINCREMENT,
    ChildId INTEGER NOT NULL,
    ContactName TEXT,
    Phone TEXT,
    Relationship TEXT,
    FOREIGN KEY(ChildId) REFERENCES Children(ChildId) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS AttendanceRecords (
    AttendanceRecordId INTEGER PRIMARY KEY AUTOINCREMENT,
    ChildId INTEGER NOT NULL,
    AttendanceDate TEXT NOT NULL,
    CheckInTime TEXT,
    CheckOutTime TEXT,
    Status TEXT NOT NULL,
    ReasonAbsent TEXT,
    Notes TEXT,
    RecordedBy TEXT,
    CreatedOn TEXT NOT NULL,
    UpdatedOn TEXT,
    FOREIGN KEY(ChildId) REFERENCES Children(ChildId) ON DELETE CASCADE,
    UNIQUE(ChildId, AttendanceDate)
);

CREATE TABLE IF NOT EXISTS DailyReports (
    DailyReportId INTEGER PRIMARY KEY AUTOINCREMENT,
    ChildId INTEGER NOT NULL,
    ReportDate TEXT NOT NULL,
    ActivitiesDone TEXT,
    MealsTaken TEXT,
    SnackDetails TEXT,
    NapDetails TEXT,
    Mood TEXT,
    HealthCheck TEXT,
    SpecialRemarks TEXT,
    NextDayInstructions TEXT,
    PreparedBy TEXT,
    CreatedOn TEXT NOT NULL,
    UpdatedOn TEXT NOT NULL,
    FOREIGN KEY(ChildId) REFERENCES Children(ChildId) ON DELETE CASCADE,
    UNIQUE(ChildId, ReportDate)
);

CREATE TABLE IF NOT EXISTS DailyNotes (
    DailyNoteId INTEGER PRIMARY KEY AUTOINCREMENT,
    ChildId INTEGER NOT NULL,
    NoteDate TEXT NOT NULL,
    NoteText TEXT NOT NULL,
    CreatedOn TEXT NOT NULL,
    FOREIGN KEY(ChildId) REFERENCES Children(ChildId) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Invoices (
    InvoiceId INTEGER PRIMARY KEY AUTOINCREMENT,
    InvoiceNumber TEXT NOT NULL UNIQUE,
    ChildId INTEGER NOT NULL,
    BillingPeriodFrom TEXT NOT NULL,
    BillingPeriodTo TEXT NOT NULL,
    Subtotal REAL NOT NULL DEFAULT 0,
    DiscountAmount REAL NOT NULL DEFAULT 0,
    LateFee REAL NOT NULL DEFAULT 0,
    TotalAmount REAL NOT NULL DEFAULT 0,
    PaymentStatus TEXT NOT NULL,
    PaymentDate TEXT,
    PaymentMode TEXT,
    Notes TEXT,
    CreatedOn TEXT NOT NULL,
    UpdatedOn TEXT NOT NULL,
    FOREIGN KEY(ChildId) REFERENCES Children(ChildId) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS InvoiceItems (
    InvoiceItemId INTEGER PRIMARY KEY AUTOINCREMENT,
    InvoiceId INTEGER NOT NULL,
    Description TEXT NOT NULL,
    Amount REAL NOT NULL,
    FOREIGN KEY(InvoiceId) REFERENCES Invoices(InvoiceId) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Settings (
    SettingKey TEXT PRIMARY KEY,
    SettingValue TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS ActivityLog (
    ActivityId INTEGER PRIMARY KEY AUTOINCREMENT,
    ActivityDate TEXT NOT NULL,
    ActivityType TEXT NOT NULL,
    ReferenceId INTEGER NULL,
    Message TEXT NOT NULL
);

CREATE INDEX IF NOT EXISTS IX_Children_Name ON Children(FullName);
CREATE INDEX IF NOT EXISTS IX_Attendance_Date ON AttendanceRecords(AttendanceDate);
CREATE INDEX IF NOT EXISTS IX_DailyReports_Date ON DailyReports(ReportDate);
CREATE INDEX IF NOT EXISTS IX_Invoices_Period ON Invoices(BillingPeriodFrom, BillingPeriodTo);
");
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it. SQLite keeps
        /// foreign_keys per connection, so each one turns it on for the ON DELETE CASCADE rules.
        /// </summary>
        public SQLiteConnection OpenConnection()
        {
            var connection = new SQLiteConnection(_connectionString);
            connection.Open();
            using (var pragma = new SQLiteCommand("PRAGMA foreign_keys = ON;", connection))
            {
                pragma.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// Calling with no parameters gives an empty array; the null check covers a caller that
        /// passes null explicitly.
        /// </summary>
        public void ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            using (var connection = OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one ActivityLog row, which the dashboard lists among the newest activity.
        /// </summary>
        public void LogActivity(string activityType, int referenceId, string message)
        {
            // ActivityDate is the local time to the second, and referenceId is stored exactly as
            // given.
            ExecuteNonQuery(@"INSERT INTO ActivityLog (ActivityDate, ActivityType, ReferenceId, Message)
VALUES (@activityDate, @activityType, @referenceId, @message);",
                new SQLiteParameter("@activityDate", ToIsoDateTime(DateTime.Now)),
                new SQLiteParameter("@activityType", activityType),
                new SQLiteParameter("@referenceId", referenceId),
                new SQLiteParameter("@message", message));
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the statement yields no row.
        /// </summary>
        public object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            using (var connection = OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The adapter keeps a reference to command, so parameters added after the adapter is built
        /// are still used when Fill runs.
        /// </summary>
        public DataTable FillDataTable(string sql, params SQLiteParameter[] parameters)
        {
            using (var connection = OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            using (var adapter = new SQLiteDataAdapter(command))
            {
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                var table = new DataTable();
                // Fill builds the columns from the result set, so an empty result still gives a
                // table with columns and no rows.
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// Gives a ten-character year-month-day string with the time dropped; repositories bind
        /// these strings for equality and range tests against TEXT date columns.
        /// </summary>
        public static string ToIsoDate(DateTime value)
        {
            return value.ToString("yyyy-MM-dd");
        }

        public static string ToIsoDateTime(DateTime value)
        {
            // Adds a 24-hour time to the day, so text order follows both the day and the time
            // within it.
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Reads the column through its string form; a NULL column becomes an empty string, on
        /// which DateTime.Parse throws a FormatException.
        /// </summary>
        public static DateTime ReadDateTime(IDataRecord record, string column)
        {
            return DateTime.Parse(Convert.ToString(record[column]));
        }
    }
}
