/*
 * Reports whether a license check passed, with a message and the product name, version and
 * computer code it concerned.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class LicenseValidationResult
    {
        public bool IsValid { get; set; }

        public string Message { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string ComputerCode { get; set; }
    }
}
