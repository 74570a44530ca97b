namespace DayCareRecordingPelviTor.Services
{
    public static class ProductIdentity
    {
        /// <summary>
        /// The same mark that PdfExportService writes on trial output.
        /// </summary>
        public const string TrialWatermark = "TRIAL VERSION";
    }
}
