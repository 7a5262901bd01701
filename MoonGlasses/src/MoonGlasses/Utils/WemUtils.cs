using System;
using System.IO;
using AudioUtils;

namespace MoonGlasses.Utils;

/// <summary>
/// Utility methods for managing .wem files. 
/// </summary>
public static class WemUtils
{
    /// <summary>
    /// Gets the length of a WEM file.
    /// </summary>
    /// <param name="path"> The path to the wem file. </param>
    /// <returns> The duration of the WEM file. </returns>
    /// <exception cref="FileNotFoundException"> File was not able to be found. </exception>
    public static float GetDuration(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentException("Path cannot be null or empty.", nameof(path));
        }

        if (!File.Exists(path))
        {
            throw new FileNotFoundException("WEM file not found.", path);
        }

        using FileStream fs = File.OpenRead(path);
        using BinaryReader reader = new BinaryReader(fs);

        if (new string(reader.ReadChars(4)) != "RIFF")
        {
            throw new FormatException("Invalid WEM file: Missing 'RIFF' header.");
        }

        // The RIFF size field is ignored, and chunk reading stops at the real end of the stream.
        reader.ReadUInt32(); // Skip file size
        if (new string(reader.ReadChars(4)) != "WAVE")
        {
            throw new FormatException("Invalid WEM file: Missing 'WAVE' format.");
        }

        WEMHeader header = new();

        // Chunks are read in file order, so fmt must come before data for the byte rate to be set.
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            string chunkId = new string(reader.ReadChars(4));
            uint chunkSize = reader.ReadUInt32();

            switch (chunkId)
            {
                case "fmt ":
                {
                    header.LengthOfFormatData = chunkSize;
                    header.Type = reader.ReadUInt16();
                    header.Channels = reader.ReadInt16();
                    header.SampleRate = reader.ReadUInt32();
                    header.AverageBytesPerSecond = reader.ReadInt32();
                    header.BlockAlign = reader.ReadInt16();
                    header.BitsPerSample = reader.ReadInt16();

                    if (chunkSize > 16)
                    {
                        // Any fmt bytes past the 16 read here are skipped so the next chunk header
                        // lines up.
                        reader.ReadBytes((int)chunkSize - 16);
                    }

                    break;
                }
                case "data":
                    // Seconds are the data size over the average byte rate: 882,000 bytes at
                    // 176,400 bytes per second gives 5.
                    return (float)chunkSize / header.AverageBytesPerSecond;
                default:
                    // RIFF pads odd-sized chunks with one byte, so a 7-byte chunk skips 8.
                    reader.ReadBytes((int)(chunkSize + (chunkSize & 1)));
                    break;
            }
        }

        // Reached when the stream ends without a data chunk.
        throw new FormatException("Invalid WEM file: Missing 'data' chunk.");
    }
}
