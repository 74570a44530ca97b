/*
 * Holds one guardian's name, two phone numbers, address and relationship, tied to a child by
 * ChildId.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class GuardianRecord
    {
        public int GuardianId { get; set; }

        public int ChildId { get; set; }

        public string GuardianName { get; set; }

        public string PhonePrimary { get; set; }

        public string PhoneAlternate { get; set; }

        public string Address { get; set; }

        public string Relationship { get; set; }
    }
}
