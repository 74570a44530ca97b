/*
 * Holds one child's attendance entry for a date, linked to the child by ChildId; check-in and
 * check-out times are nullable, so either may be absent.
 */
using System;

namespace DayCareRecordingPelviTor.Models
{
    public sealed class AttendanceRecordModel
    {
        public int AttendanceRecordId { get; set; }

        public int ChildId { get; set; }

        public DateTime AttendanceDate { get; set; }

        public string Status { get; set; }

        public DateTime? CheckInTime { get; set; }

        public DateTime? CheckOutTime { get; set; }

        public string Notes { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
