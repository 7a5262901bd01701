/*
 * Computes a WEM (RIFF/WAVE) file's playing time from its headers without decoding any audio.
 * GetDuration checks the RIFF and WAVE tags, then walks the chunks in file order. It fills a
 * WEMHeader from the 'fmt ' chunk and divides the 'data' chunk's byte size by the byte rate stored
 * there. WEMHeader is only a holder for the fmt fields read along the way.
 */
using System;
using System.IO;



namespace AudioUtils
{
    public class WEMHeader
    {
        // Sample WEM Header
        // RIFF > chunk
        //   WAVE > chunk
        //      fmt > sub-chunk
        public uint LengthOfFormatData { get; set; }
        public ushort Type { get; set; }
        public short Channels { get; set; }
        public uint SampleRate { get; set; }
        public int AverageBytesPerSecond { get; set; }
        public short BlockAlign { get; set; }
        public short BitsPerSample { get; set; }
    }

    public static class WemUtils
    {
        public static float GetDuration(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Path cannot be null or empty.", nameof(path));
            if (!File.Exists(path))
                throw new FileNotFoundException("WEM file not found.", path);
            using (var fs = File.OpenRead(path))
            using (var reader = new BinaryReader(fs))
            {
                // Read RIFF header
                string riff = new string(reader.ReadChars(4));
                if (riff != "RIFF")
                    throw new FormatException("Invalid WEM file: Missing 'RIFF' header.");

                // The RIFF size is read only to move past it; the loop below is bounded by the
                // stream length instead.
                uint riffSize = reader.ReadUInt32();
                string wave = new string(reader.ReadChars(4));
                if (wave != "WAVE")
                    throw new FormatException("Invalid WEM file: Missing 'WAVE' format.");

                // Read chunks until we find 'data' and 'fmt '
                WEMHeader header = new WEMHeader();

                // Each pass reads a 4-character id and a 4-byte size, then consumes that chunk's
                // payload. Running out of stream before a 'data' chunk ends in the FormatException
                // below.
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    string chunkId = new string(reader.ReadChars(4));
                    uint chunkSize = reader.ReadUInt32();

                    // The 'data' branch divides by AverageBytesPerSecond from this chunk, so 'fmt
                    // ' must come first. For example, a data chunk of 176400 bytes at 44100 bytes
                    // per second gives 4.0 seconds.
                    if (chunkId == "fmt ")
                    {
                        header.LengthOfFormatData = chunkSize;
                        header.Type = reader.ReadUInt16();
                        header.Channels = reader.ReadInt16();
                        header.SampleRate = reader.ReadUInt32();
                        header.AverageBytesPerSecond = reader.ReadInt32();
                        header.BlockAlign = reader.ReadInt16();
                        header.BitsPerSample = reader.ReadInt16();

                        // Skip extra fmt bytes
                        if (chunkSize > 16)
                        {
                            // The six fields above use 16 bytes, so any extension is skipped. For
                            // example, a chunk size of 24 skips 8 bytes and leaves the reader at
                            // the next chunk id.
                            reader.ReadBytes((int)(chunkSize - 16));
                        }
                    }
                    else if (chunkId == "data")
                    {
                        // Found data chunk - calculate duration
                        return (float)chunkSize / header.AverageBytesPerSecond;
                    }
                    else
                    {
                        // Skip unknown chunk (and its pad byte when its size is odd)
                        reader.ReadBytes((int)(chunkSize + (chunkSize & 1)));
                    }
                }

                throw new FormatException("Invalid WEM file: Missing 'data' chunk.");
            }
        }
    }
}
