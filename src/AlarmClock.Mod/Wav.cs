using System;
using System.Text;

namespace AlarmClock
{
    internal static class Wav
    {
        // Uncompressed audio needs no decompression library.
        public static bool TryRead(byte[] bytes, out float[] samples, out int rate, out string problem)
        {
            samples = null;
            rate = 0;
            problem = null;

            // The 12-byte header is "RIFF", a 4-byte size and "WAVE". The size field is not
            // checked against the file length.
            if (bytes.Length < 12 || Tag(bytes, 0) != "RIFF" || Tag(bytes, 8) != "WAVE")
            {
                problem = "not a WAV file";
                return false;
            }

            bool gotFormat = false;
            int at = 12;
            // Each chunk starts with an 8-byte header: a 4-byte tag and a 4-byte little-endian
            // size.
            while (at + 8 <= bytes.Length)
            {
                string tag = Tag(bytes, at);
                int size = BitConverter.ToInt32(bytes, at + 4);
                int payload = at + 8;
                // A negative size or a chunk that runs past the end stops the walk. If no data
                // chunk was read before that point, the result is "no audio". The size is compared
                // with what remains, so a size near the 32-bit maximum cannot overflow the sum.
                if (size < 0 || size > bytes.Length - payload) break;

                if (tag == "fmt " && size >= 16)
                {
                    short format = BitConverter.ToInt16(bytes, payload);
                    int channels = BitConverter.ToInt16(bytes, payload + 2);
                    int bits = BitConverter.ToInt16(bytes, payload + 14);
                    // Format code 1 is uncompressed PCM. Only mono 16-bit PCM is accepted.
                    if (format != 1 || channels != 1 || bits != 16)
                    {
                        problem = "not mono 16-bit PCM";
                        return false;
                    }
                    rate = BitConverter.ToInt32(bytes, payload + 4);
                    gotFormat = true;
                }
                else if (tag == "data" && gotFormat)
                {
                    // Each sample takes two bytes, so an odd last byte is dropped. For example, a
                    // size of 44101 gives 22050 samples.
                    samples = new float[size / 2];
                    for (int i = 0; i < samples.Length; i++)
                        samples[i] = BitConverter.ToInt16(bytes, payload + i * 2) / 32768f;
                    break;
                }

                // Chunks are padded to an even length, so a chunk of size 5 is followed by the
                // next one at payload + 6.
                at = payload + size + (size & 1);
            }

            if (samples == null || samples.Length == 0)
            {
                problem = "no audio";
                return false;
            }
            return true;
        }

        private static string Tag(byte[] bytes, int at)
        {
            // When fewer than 4 bytes remain, the empty string matches no tag.
            return at + 4 <= bytes.Length ? Encoding.ASCII.GetString(bytes, at, 4) : "";
        }
    }
}
