/*
 * Holds one emergency contact's name, phone and relationship, linked to a child by ChildId.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class EmergencyContactRecord
    {
        public int EmergencyContactId { get; set; }

        public int ChildId { get; set; }

        public string ContactName { get; set; }

        public string Phone { get; set; }

        public string Relationship { get; set; }
    }
}
