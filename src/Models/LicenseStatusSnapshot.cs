/*
 * Bundles the machine identity, trial state, installed key and product version with a licensed
 * flag and a status message.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class LicenseStatusSnapshot
    {
        public MachineIdentity MachineIdentity { get; set; }

        public TrialStatus TrialStatus { get; set; }

        public string InstalledKey { get; set; }

        public string ProductVersion { get; set; }

        public bool IsLicensed { get; set; }

        public string StatusMessage { get; set; }
    }
}
