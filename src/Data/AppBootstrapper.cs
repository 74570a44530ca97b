/*
 * Creates every service the application uses and returns them together as one AppServices object,
 * building them in an order where each step relies on the steps before it.
 */
using DayCareRecordingPelviTor.Services;
using DayCareRecordingPelviTor.Utilities;

namespace DayCareRecordingPelviTor.Data
{
    public static class AppBootstrapper
    {
        public static AppServices Initialize()
        {
            AppPaths.EnsureDirectories();
            // The directories are created first so the database path can be opened, and Initialize
            // runs on the database before any repository is built on it; this one DatabaseService
            // instance is shared by every repository.
            var databaseService = new DatabaseService(AppPaths.DatabasePath);
            databaseService.Initialize();
            var settings = new SettingsRepository(databaseService);
            settings.EnsureDefaults();
            var children = new ChildRepository(databaseService);
            var attendance = new AttendanceRepository(databaseService);
            var invoices = new InvoiceRepository(databaseService);
            var dashboard = new DashboardRepository(databaseService);
            var reports = new ReportRepository(databaseService);
            var registry = new RegistryStorageService();
            var fingerprint = new MachineFingerprintService();
            var trialRepo = new TrialLicenseRepository(databaseService);
            var verifier = new LicenseVerificationService();
            // LicensingService takes the child and invoice repositories as well as the trial
            // repository, so it is built after them, and InitializeTrial is called before
            // SeedIfEmpty runs.
            var licensing = new LicensingService(registry, fingerprint, trialRepo, children, invoices, verifier);
            licensing.InitializeTrial();
            var seeder = new DataSeeder(children, attendance, invoices);
            seeder.SeedIfEmpty();
            return new AppServices(databaseService, children, attendance, invoices, dashboard, settings, reports, trialRepo, licensing, new CsvExportService(), new PdfExportService(), new PrintService());
        }
    }
}
