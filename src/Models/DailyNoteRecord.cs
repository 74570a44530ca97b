/*
 * Holds one dated free-text note about a child, linked to that child by ChildId.
 */
using System;

namespace DayCareRecordingPelviTor.Models
{
    public sealed class DailyNoteRecord
    {
        public int DailyNoteId { get; set; }

        public int ChildId { get; set; }

        public DateTime NoteDate { get; set; }

        public string NoteText { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
