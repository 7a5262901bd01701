/*
 * Reports a WAV file's length in seconds. The path is checked for blank text and for existence
 * first, then NAudio's AudioFileReader opens the file and its TotalTime is returned as a float.
 */
using System;
using System.IO;

using NAudio.Wave;

namespace AudioUtils
{
    public static class WavUtils
    {
        /// <summary>
        /// Gets the duration of a WAV file using NAudio.
        /// </summary>
        public static float GetDuration(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Path cannot be null or empty.", nameof(path));
            if (!File.Exists(path))
                throw new FileNotFoundException("WAV file not found.", path);

            // The using block disposes the reader, releasing the file handle once the value has
            // been read.
            using (var reader = new AudioFileReader(path))
            {
                return (float)reader.TotalTime.TotalSeconds;
            }
        }
    }
}
