/*
 * Holds one string constant, the font family name Segoe UI.
 */
namespace DayCareRecordingPelviTor.Services
{
    public static class BrandingCatalog
    {
        public const string ProductHeadingFontName = "Segoe UI";
    }
}
