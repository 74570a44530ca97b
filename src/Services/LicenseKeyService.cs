/*
 * Builds and parses license keys made of three dot-separated parts: a fixed prefix, the payload
 * and the signature. The payload is UTF-8 JSON, and both it and the signature use URL-safe Base64
 * without padding. TryParse reverses Create after stripping line breaks and outer whitespace.
 */
using System;
using System.Text;

namespace DayCareRecordingPelviTor.Services
{
    public static class LicenseKeyService
    {
        private const string Prefix = "DCR1";

        public static string Create(string payloadJson, byte[] signature)
        {
            return $"{Prefix}." + Base64UrlEncode(Encoding.UTF8.GetBytes(payloadJson)) + "." + Base64UrlEncode(signature);
        }

        public static bool TryParse(string value, out string? payloadJson, out byte[]? signature)
        {
            payloadJson = null;
            signature = null;

            // Line breaks are removed before splitting, so a key pasted across several lines still
            // yields its three parts; any other count of dots is rejected.
            string[] parts = Normalize(value).Split('.');
            if (parts.Length != 3 || !string.Equals(parts[0], Prefix, StringComparison.Ordinal))
            {
                return false;
            }

            // A malformed Base64 part makes the decoder throw; the catch turns that into a false
            // result with both outputs reset to null.
            try
            {
                payloadJson = Encoding.UTF8.GetString(Base64UrlDecode(parts[1]));
                signature = Base64UrlDecode(parts[2]);
                return true;
            }
            catch
            {
                payloadJson = null;
                signature = null;
                return false;
            }
        }

        public static string Normalize(string? value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
        }

        private static string Base64UrlEncode(byte[] data)
        {
            // Standard Base64 with the trailing '=' padding removed and '+' and '/' replaced by
            // '-' and '_'.
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] Base64UrlDecode(string text)
        {
            string normalized = text.Replace('-', '+').Replace('_', '/');
            // Padding is restored from the length mod 4: a remainder of 2 needs "==", 3 needs "="
            // and 0 needs none. A remainder of 1 is left as is, and FromBase64String then throws.
            switch (normalized.Length % 4)
            {
                case 2:
                    normalized += "==";
                    break;
                case 3:
                    normalized += "=";
                    break;
            }

            return Convert.FromBase64String(normalized);
        }
    }
}
