/*
 * Holds a fingerprint's source name, its normalized form and a computer code.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class MachineIdentity
    {
        public string SourceName { get; set; }

        public string NormalizedFingerprint { get; set; }

        public string ComputerCode { get; set; }
    }
}
