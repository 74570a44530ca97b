/*
 * Checks that setting up the database builds all eight expected tables and that a second run on
 * the same file still works.
 */
using System;
using DayCareRecordingPelviTor.Data;
using Xunit;

namespace DayCareRecordingPelviTor.Tests
{
    public class BuildTests
    {
        [Fact]
        public void DatabaseService_Initialize_creates_the_schema_on_a_new_file_and_runs_again_safely()
        {
            var database = new DatabaseService(TestServices.NewDatabasePath());
            database.Initialize();
            // The second call meets a file that already holds the schema, and the test fails if it
            // throws.
            database.Initialize();

            // COUNT(*) comes back from SQLite as a long, hence Convert.ToInt32.
            var tables = Convert.ToInt32(database.ExecuteScalar(
                "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('Children', 'GuardianInfo', 'EmergencyContacts', 'AttendanceRecords', 'DailyNotes', 'Invoices', 'InvoiceItems', 'Settings')"));
            Assert.Equal(8, tables);
        }
    }
}
