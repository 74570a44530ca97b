/*
 * Derives the machine identity used for licensing. It tries the BIOS serial number through WMI,
 * then the registry's ComputerHardwareId, and otherwise returns an identity with an empty
 * fingerprint and code. The chosen value is reduced to upper-case letters and digits and hashed
 * into the computer code, so changing this order or the normalization changes every computer code
 * and stops existing keys from matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using DayCareRecordingPelviTor.Models;
using Microsoft.Win32;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class MachineFingerprintService
    {
        private static readonly HashSet<string> InvalidValues = new HashSet<string>
        {
            string.Empty, "None", "N/A", "To be filled by O.E.M.", "Default string", "Not Specified", "System Serial Number", "Chassis Serial Number", "00000000"
        };

        public MachineIdentity GetCurrentMachineIdentity()
        {
            // The WMI value takes priority. The registry is read only when WMI gives nothing
            // usable.
            string primary = TryGetWmiValue();
            if (!string.IsNullOrWhiteSpace(primary))
            {
                return BuildIdentity("Windows WMI", primary);
            }

            // The registry value only has to be non-blank here; it does not go through IsInvalid
            // like the BIOS serial.
            string fallback = TryGetRegistryValue();
            if (!string.IsNullOrWhiteSpace(fallback))
            {
                return BuildIdentity("ComputerHardwareId", fallback);
            }

            // With no source available, both the fingerprint and the code are empty, and
            // CreateFromFingerprint is not called.
            return new MachineIdentity
            {
                SourceName = "Unavailable",
                NormalizedFingerprint = string.Empty,
                ComputerCode = string.Empty
            };
        }

        private static MachineIdentity BuildIdentity(string sourceName, string? rawValue)
        {
            string normalized = Normalize(rawValue);
            return new MachineIdentity
            {
                SourceName = sourceName,
                NormalizedFingerprint = normalized,
                ComputerCode = ComputerCodeService.CreateFromFingerprint(normalized)
            };
        }

        private static string TryGetWmiValue()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS");
                using var collection = searcher.Get();
                // The first BIOS entry whose normalized serial passes IsInvalid wins. The raw
                // value is returned and normalized again in BuildIdentity.
                foreach (ManagementObject item in collection)
                {
                    string raw = Convert.ToString(item["SerialNumber"]);
                    if (!IsInvalid(Normalize(raw)))
                    {
                        return raw;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        private static string TryGetRegistryValue()
        {
            // The 64-bit view is tried first; the 32-bit view is used only when the 64-bit lookup
            // returns null.
            return TryGetRegistryValue(RegistryView.Registry64) ?? TryGetRegistryValue(RegistryView.Registry32) ?? string.Empty;
        }

        private static string? TryGetRegistryValue(RegistryView view)
        {
            try
            {
                // Opening the machine hive with an explicit view lets a 32-bit process read the
                // 64-bit registry as well.
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var key = baseKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SystemInformation", false);
                return Convert.ToString(key?.GetValue("ComputerHardwareId"));
            }
            catch
            {
                return null;
            }
        }

        private static bool IsInvalid(string value)
        {
            // Besides the listed entries, a value shorter than 5 characters or made of one
            // repeated character, such as "00000000" or "XXXXX", is rejected.
            return string.IsNullOrWhiteSpace(value) || InvalidValues.Contains(value) || value.Length < 5 || value.All(c => c == value[0]);
        }

        public static string Normalize(string? value)
        {
            return ComputerCodeService.Normalize(value);
        }
    }
}
