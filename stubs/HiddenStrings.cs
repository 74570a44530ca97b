// Stand-in for the program's hidden string table, which is absent from these sources.
// The owner keeps those strings hidden: this file decodes nothing and holds no text of theirs.
// Each member returns its own name, so the program compiles and runs with placeholder text.
namespace a
{
    internal static class j
    {
        public static string 얖얔() { return nameof(얖얔); }
        public static string 얖얡() { return nameof(얖얡); }
        public static string 얖얣() { return nameof(얖얣); }
        public static string 얖얥() { return nameof(얖얥); }
        public static string 얖얫() { return nameof(얖얫); }
        public static string 얖얶() { return nameof(얖얶); }
        public static string 얖언() { return nameof(얖언); }
        public static string 얖엃() { return nameof(얖엃); }
        public static string 얖엋() { return nameof(얖엋); }
        public static string 얖엖() { return nameof(얖엖); }
        public static string 얖엦() { return nameof(얖엦); }
        public static string 얖엪() { return nameof(얖엪); }
        public static string 얖역() { return nameof(얖역); }
        public static string 얖엸() { return nameof(얖엸); }
        public static string 얖엺() { return nameof(얖엺); }
        public static string 얖엿() { return nameof(얖엿); }
        public static string 얖옑() { return nameof(얖옑); }
        public static string 얜() { return nameof(얜); }
        public static string 얢() { return nameof(얢); }
        public static string 얺() { return nameof(얺); }
        public static string 엄얖() { return nameof(엄얖); }
        public static string 엄얙() { return nameof(엄얙); }
        public static string 엄얞() { return nameof(엄얞); }
        public static string 엄얟() { return nameof(엄얟); }
        public static string 엄얠() { return nameof(엄얠); }
        public static string 엄얤() { return nameof(엄얤); }
        public static string 엄얨() { return nameof(엄얨); }
        public static string 엄얬() { return nameof(엄얬); }
        public static string 엄얲() { return nameof(엄얲); }
        public static string 엄얷() { return nameof(엄얷); }
        public static string 엄얹() { return nameof(엄얹); }
        public static string 엄얻() { return nameof(엄얻); }
        public static string 엄엂() { return nameof(엄엂); }
        public static string 엄엄() { return nameof(엄엄); }
        public static string 엄엇() { return nameof(엄엇); }
        public static string 엄었() { return nameof(엄었); }
        public static string 엄엉() { return nameof(엄엉); }
        public static string 엄엊() { return nameof(엄엊); }
        public static string 엄엓() { return nameof(엄엓); }
        public static string 엄엔() { return nameof(엄엔); }
        public static string 엄엕() { return nameof(엄엕); }
        public static string 엄엗() { return nameof(엄엗); }
        public static string 엄엘() { return nameof(엄엘); }
        public static string 엄엜() { return nameof(엄엜); }
        public static string 엄엠() { return nameof(엄엠); }
        public static string 엄엡() { return nameof(엄엡); }
        public static string 엄엢() { return nameof(엄엢); }
        public static string 엄엤() { return nameof(엄엤); }
        public static string 엄엨() { return nameof(엄엨); }
        public static string 엄엫() { return nameof(엄엫); }
        public static string 엄엮() { return nameof(엄엮); }
        public static string 엄엱() { return nameof(엄엱); }
        public static string 엄열() { return nameof(엄열); }
        public static string 엄엵() { return nameof(엄엵); }
        public static string 엄엻() { return nameof(엄엻); }
        public static string 엄염() { return nameof(엄염); }
        public static string 엄옂() { return nameof(엄옂); }
        public static string 엄옃() { return nameof(엄옃); }
        public static string 엄옅() { return nameof(엄옅); }
        public static string 엄예() { return nameof(엄예); }
        public static string 엄옊() { return nameof(엄옊); }
        public static string 엄옎() { return nameof(엄옎); }
        public static string 엔() { return nameof(엔); }
        public static string 엜() { return nameof(엜); }
        public static string 엤() { return nameof(엤); }
        public static string 옆() { return nameof(옆); }
        public static string 옐() { return nameof(옐); }
    }
}
