/*
 * Lets a plain Stream be passed where a FileStream is required. Each overridden member forwards to
 * the wrapped stream, so reads, writes, seeks and length come from it rather than from any file.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using LSImport.Base;
using LSVirtualTextureBuilder.Data;

namespace MoonGlasses.Utils
{
    internal class FakeFileStream : FileStream
    {
        private Stream inner;
        
        public override bool CanRead => inner.CanRead;
        public override bool CanSeek => inner.CanSeek;
        public override bool CanWrite => inner.CanWrite;
        public override long Length => inner.Length;
        
        public override long Position { get => inner.Position; set => inner.Position = value; }

        private FakeFileStream(Stream inner) : base("", FileMode.Open)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Creates the object without running any constructor, so the FileStream base never opens a
        /// file. Members that are not overridden still work on that uninitialized base state.
        /// </summary>
        public static FakeFileStream Wrap(Stream stream)
        {
            var fakeStream = (FakeFileStream) FormatterServices.GetUninitializedObject(typeof(FakeFileStream));
            fakeStream.inner = stream;
            return fakeStream;
        }

        public override void Flush() => inner.Flush();

        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);
        public override void SetLength(long value) => inner.SetLength(value);
        public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);
        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
    }
}
