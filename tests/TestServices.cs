/*
 * Builds a full AppServices graph for tests, each on its own temporary database file, and can fill
 * it with sample data through DataSeeder.
 */
using System;
using System.IO;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Services;

namespace DayCareRecordingPelviTor.Tests
{
    /// <summary>
    /// Joins the services as AppBootstrapper does, on a new temporary database file, stopping
    /// short of the trial store, whose SQL is hidden.
    /// </summary>
    internal static class TestServices
    {
        public static string NewDatabasePath()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call names a distinct
            // file and tests share no data.
            return Path.Combine(Path.GetTempPath(), "daycare-test-" + Guid.NewGuid().ToString("N") + ".sqlite");
        }

        public static AppServices Create()
        {
            var database = new DatabaseService(NewDatabasePath());
            // Schema and default settings exist before any repository uses the database.
            database.Initialize();
            var settings = new SettingsRepository(database);
            settings.EnsureDefaults();
            var children = new ChildRepository(database);
            var invoices = new InvoiceRepository(database);
            var trialRepo = new TrialLicenseRepository(database);
            var licensing = new LicensingService(new RegistryStorageService(), new MachineFingerprintService(), trialRepo, children, invoices, new LicenseVerificationService());
            // Arguments are positional, so their order must follow the AppServices constructor.
            return new AppServices(database, children, new AttendanceRepository(database), invoices, new DashboardRepository(database), settings, new ReportRepository(database), trialRepo, licensing, new CsvExportService(), new PdfExportService(), new PrintService());
        }

        public static void Seed(AppServices services)
        {
            // The seeder writes through the repositories the services hold, so rows land in this
            // test's own database.
            new DataSeeder(services.Children, services.Attendance, services.Invoices).SeedIfEmpty();
        }
    }
}
