/*
 * Locates the app's files under the user's local application data folder: a SQLite database file
 * and a Reports subfolder, both inside one product folder.
 */
using System;
using System.IO;

namespace DayCareRecordingPelviTor.Utilities
{
    public static class AppPaths
    {
        public static string ProductFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelviTor", "DayCareRecordingPelviTor");

        public static string DatabasePath => Path.Combine(ProductFolder, "daycare.sqlite");

        public static string ReportsFolder => Path.Combine(ProductFolder, "Reports");

        /// <summary>
        /// CreateDirectory does nothing for a folder that already exists and creates missing
        /// parents, so this can run on every start.
        /// </summary>
        public static void EnsureDirectories()
        {
            Directory.CreateDirectory(ProductFolder);
            Directory.CreateDirectory(ReportsFolder);
        }
    }
}
