/*
 * Keeps one fixed table of display text that Get reads. The table is built once, when the class is
 * first used, and nothing here changes it afterwards.
 */
using System.Collections.Generic;

namespace DayCareRecordingPelviTor.Utilities
{
    /// <summary>
    /// Display text looked up by key; a key with no entry comes back as itself.
    /// </summary>
    public static class SystemText
    {
        /// <summary>
        /// Built with the default comparer, so lookups are case sensitive: Get("save") finds no
        /// entry and returns "save" as it stands.
        /// </summary>
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "Active", "Active" },
            { "AddChild", "Add Child" },
            { "Cancel", "Cancel" },
            { "ChildName", "Child Name" },
            { "ClassroomGroup", "Classroom Group" },
            { "DateOfBirthOptional", "Date of Birth (optional)" },
            { "EditChild", "Edit Child" },
            { "ErrorTitle", "Error" },
            { "Guardian", "Guardian" },
            { "InvalidInput", "Invalid input." },
            { "MedicalNotes", "Medical Notes" },
            { "Notes", "Notes" },
            { "PhoneNo", "Phone No." },
            { "Primary", "Primary" },
            { "Relationship", "Relationship" },
            { "Save", "Save" },
            { "SaveChildProfileRequested", "Save child profile requested." },
            { "Secondary", "Secondary" },
            { "Status", "Status" }
        };

        public static string Get(string key)
        {
            // A null key makes TryGetValue throw ArgumentNullException rather than fall back to
            // the key.
            return Texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
