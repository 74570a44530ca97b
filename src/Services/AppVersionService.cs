/*
 * Reports the running assembly's version as text; licensing compares it exactly against the
 * version carried inside a license key.
 */
using System.Reflection;

namespace DayCareRecordingPelviTor.Services
{
    public static class AppVersionService
    {
        public static string GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
