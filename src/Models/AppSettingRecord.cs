/*
 * Plain key and value pair holding one application setting as two strings.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class AppSettingRecord
    {
        public string SettingKey { get; set; }

        public string SettingValue { get; set; }
    }
}
