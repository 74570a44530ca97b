/*
 * Encodes bytes as Base32 text from a 32-character alphabet, five bits per character, and adds no
 * padding characters at the end.
 */
using System.Text;

namespace DayCareRecordingPelviTor.Services
{
    public static class Base32Encoding
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string Encode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }

            // Capacity is eight characters for every five input bytes, rounded up. The loop can
            // emit fewer than that because it writes no padding.
            var output = new StringBuilder((int)System.Math.Ceiling(data.Length / 5.0) * 8);
            int current = data[0];
            int index = 1;
            int bitsRemaining = 8;

            while (bitsRemaining > 0 || index < data.Length)
            {
                if (bitsRemaining < 5)
                {
                    if (index < data.Length)
                    {
                        // The buffer is an int, so the bits left from the previous byte stay
                        // above the new one; bits above those are never read.
                        current = (current << 8) | (data[index++] & 0xFF);
                        bitsRemaining += 8;
                    }
                    else
                    {
                        // Once the input is used up and fewer than 5 bits remain, they are shifted
                        // left and zero-filled to make one last character. For example, 32 bytes
                        // are 256 bits: 51 full characters, then 1 bit padded to make a 52nd.
                        int shift = 5 - bitsRemaining;
                        current <<= shift;
                        bitsRemaining += shift;
                    }
                }

                // Takes the top 5 unread bits of the buffer as an alphabet index from 0 to 31.
                int value = (current >> (bitsRemaining - 5)) & 31;
                bitsRemaining -= 5;
                output.Append(Alphabet[value]);
            }

            return output.ToString();
        }
    }
}
