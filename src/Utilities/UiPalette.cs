/*
 * Shared colors for the forms, each given as red, green and blue components; TileBack is the
 * predefined white.
 */
using System.Drawing;

namespace DayCareRecordingPelviTor.Utilities
{
    public static class UiPalette
    {
        /// <summary>
        /// These are static readonly fields because Color values cannot be C# constants.
        /// </summary>
        public static readonly Color NavBlue = Color.FromArgb(27, 73, 122);
        public static readonly Color AccentBlue = Color.FromArgb(44, 121, 201);
        public static readonly Color LightBlue = Color.FromArgb(236, 244, 252);
        public static readonly Color BorderBlue = Color.FromArgb(172, 202, 233);
        public static readonly Color PageBack = Color.FromArgb(246, 249, 252);
        public static readonly Color TileBack = Color.White;
    }
}
