// Stand-in for the toolkit: LSCSharpCore.IO, the toolkit's file system calls over the real file system.
using System.IO;
using System.Runtime.CompilerServices;
using Path = LSCSharpCore.Path;

namespace LSCSharpCore.IO
{
    public static class File
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Exists(Path path) => System.IO.File.Exists(path.StringPath);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FileStream Open(Path path, FileMode mode, FileAccess access, FileShare share, FileOptions options, int bufferSize)
        {
            return new FileStream(path.StringPath, mode, access, share, bufferSize, options);
        }

        public static FileStream CreateNew(Path path) => Open(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, FileOptions.None, 4096);

        public static void Delete(Path path) => System.IO.File.Delete(path.StringPath);

        public static void Copy(Path source, Path destination, bool overwrite) => System.IO.File.Copy(source.StringPath, destination.StringPath, overwrite);
    }

    public static class Directory
    {
        public static bool Exists(Path path) => System.IO.Directory.Exists(path.StringPath);

        public static void CreateDirectory(Path path) => System.IO.Directory.CreateDirectory(path.StringPath);

        public static IEnumerable<string> EnumerateFiles(Path path) => System.IO.Directory.EnumerateFiles(path.StringPath);

        public static IEnumerable<string> EnumerateFiles(Path path, string searchPattern) => System.IO.Directory.EnumerateFiles(path.StringPath, searchPattern);
    }

    public sealed class DirectoryInfo
    {
        private readonly System.IO.DirectoryInfo m_Info;

        public DirectoryInfo(Path path)
        {
            m_Info = new System.IO.DirectoryInfo(path.StringPath);
        }

        public string FullName => m_Info.FullName;

        public FileInfo[] GetFiles(string searchPattern) => m_Info.GetFiles(searchPattern).Select(f => new FileInfo(f.FullName)).ToArray();
    }

    public sealed class FileInfo
    {
        private readonly System.IO.FileInfo m_Info;

        public FileInfo(Path path)
        {
            m_Info = new System.IO.FileInfo(path.StringPath);
        }

        public string Name => m_Info.Name;

        public string FullName => m_Info.FullName;

        public long Length => m_Info.Length;

        public void Delete() => m_Info.Delete();
    }
}
