/*
 * Turns a machine fingerprint into a computer code. It hashes the UTF-8 text with SHA-256, encodes
 * the hash in Base32, keeps the first 25 characters and groups them as five blocks of five joined
 * by hyphens.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DayCareRecordingPelviTor.Services
{
    public static class ComputerCodeService
    {
        public static string CreateFromFingerprint(string normalizedFingerprint)
        {
            if (string.IsNullOrWhiteSpace(normalizedFingerprint))
            {
                return string.Empty;
            }

            using var sha = SHA256.Create();
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(normalizedFingerprint));
            // A 32-byte hash encodes to 52 Base32 characters, so taking the first 25 cannot run
            // short.
            string compact = Base32Encoding.Encode(hash).Substring(0, 25);
            return Format(compact);
        }

        public static string Normalize(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // Keeps only letters and digits after upper-casing, so hyphens and spaces a user typed
            // are dropped: "abcde-fghij" becomes "ABCDEFGHIJ".
            return new string(value.Trim().ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray());
        }

        public static string Format(string compact)
        {
            string normalized = Normalize(compact);
            // Input that does not reduce to exactly 25 characters is returned normalized but
            // without hyphens.
            if (normalized.Length != 25)
            {
                return normalized;
            }

            return string.Join("-", Enumerable.Range(0, 5).Select(i => normalized.Substring(i * 5, 5)));
        }
    }
}
