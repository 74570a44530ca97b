/*
 * Holds one child's details, an active flag, and creation and update timestamps; other records
 * point back to it through ChildId.
 */
using System;

namespace DayCareRecordingPelviTor.Models
{
    public sealed class ChildRecord
    {
        public int ChildId { get; set; }

        public string FullName { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string Allergies { get; set; }

        public string ClassroomGroup { get; set; }

        public bool IsActive { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }
    }
}
