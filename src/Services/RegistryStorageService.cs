/*
 * Reads and writes string values under one fixed key in the current user's registry hive, opening
 * or creating that key on every call.
 */
using Microsoft.Win32;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class RegistryStorageService
    {
        private const string RegistryPath = @"Software\PelviTor\DayCareRecordingPelviTor";

        public string GetString(string name, string defaultValue)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                // GetValue returns defaultValue when the name is absent; a stored value of another
                // type makes the string cast throw.
                return key == null ? defaultValue : (string)key.GetValue(name, defaultValue);
            }
        }

        public void SetString(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                // A null value is stored as an empty string, so a later GetString returns ""
                // rather than the default.
                key?.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
            }
        }
    }
}
