/*
 * Bundles the database service, the repositories and the export, print and licensing services into
 * one object, so callers can receive a single value instead of twelve. Each instance comes from
 * outside through the constructor, is kept in a readonly field and is returned unchanged by the
 * matching getter. Every consumer holding the same AppServices therefore shares the same
 * instances.
 */
using DayCareRecordingPelviTor.Services;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class AppServices
    {
        /// <summary>
        /// These fields are readonly, so the set of services cannot be swapped once the constructor
        /// has run; a different configuration needs a new AppServices.
        /// </summary>
        private readonly DatabaseService _database;
        private readonly ChildRepository _children;
        private readonly AttendanceRepository _attendance;
        private readonly InvoiceRepository _invoices;
        private readonly DashboardRepository _dashboard;
        private readonly SettingsRepository _settings;
        private readonly ReportRepository _reports;
        private readonly TrialLicenseRepository _trialLicense;
        private readonly LicensingService _licensing;
        private readonly CsvExportService _csvExport;
        private readonly PdfExportService _pdfExport;
        private readonly PrintService _print;

        /// <summary>
        /// No argument is checked for null; a null service is stored as is, and the matching
        /// property then returns null.
        /// </summary>
        public AppServices(
            DatabaseService database,
            ChildRepository children,
            AttendanceRepository attendance,
            InvoiceRepository invoices,
            DashboardRepository dashboard,
            SettingsRepository settings,
            ReportRepository reports,
            TrialLicenseRepository trialLicense,
            LicensingService licensing,
            CsvExportService csvExport,
            PdfExportService pdfExport,
            PrintService print)
        {
            _database = database;
            _children = children;
            _attendance = attendance;
            _invoices = invoices;
            _dashboard = dashboard;
            _settings = settings;
            _reports = reports;
            _trialLicense = trialLicense;
            _licensing = licensing;
            _csvExport = csvExport;
            _pdfExport = pdfExport;
            _print = print;
        }

        /// <summary>
        /// These are get-only properties with no setter. Each returns the field set in the
        /// constructor, with no lazy creation.
        /// </summary>
        public DatabaseService Database { get { return _database; } }
        public ChildRepository Children { get { return _children; } }
        public AttendanceRepository Attendance { get { return _attendance; } }
        public InvoiceRepository Invoices { get { return _invoices; } }
        public DashboardRepository Dashboard { get { return _dashboard; } }
        public SettingsRepository Settings { get { return _settings; } }
        public ReportRepository Reports { get { return _reports; } }
        public TrialLicenseRepository TrialLicense { get { return _trialLicense; } }
        public LicensingService Licensing { get { return _licensing; } }
        public CsvExportService CsvExport { get { return _csvExport; } }
        public PdfExportService PdfExport { get { return _pdfExport; } }
        public PrintService Print { get { return _print; } }
    }
}
