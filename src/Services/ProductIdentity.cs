namespace DayCareRecordingPelviTor.Services
{
    public static class ProductIdentity
    {
        /// <summary>
        /// The mark that PdfExportService and PrintService write on trial output.
        /// </summary>
        public const string TrialWatermark = "TRIAL VERSION";
    }
}
