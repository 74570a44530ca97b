/*
 * Groups a child with one guardian and one emergency contact; each starts as a new empty instance,
 * not null.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class ChildProfile
    {
        public ChildRecord Child { get; set; } = new ChildRecord();

        public GuardianRecord Guardian { get; set; } = new GuardianRecord();

        public EmergencyContactRecord EmergencyContact { get; set; } = new EmergencyContactRecord();
    }
}
