// Stand-in for the toolkit: EditorFramework's file access (files made writable before saving, moved, deleted) over the real file system.
using System.IO;
using Path = LSCSharpCore.Path;

namespace EditorFramework.IO
{
    public class FileAccess
    {
        public static FileAccess Instance { get; } = new FileAccess();

        private bool IsBuildExternal { get; set; }

        private bool HasDeveloperPermissions() => !IsBuildExternal;

        // Makes the files writable (no version control here; force also makes a new file's missing folder);
        // returns the ones that are ready to be saved.
        public IEnumerable<string> PrepareForSave(IEnumerable<Path> files, bool force = false)
        {
            return files.Where(file => MakeWritable(file, force)).Select(file => file.StringPath).ToList();
        }

        public bool PrepareForSave(string file, bool force)
        {
            return MakeWritable(file, force);
        }

        public bool OpenFile(Path file, bool add)
        {
            return MakeWritable(file, add) && System.IO.File.Exists(file.StringPath);
        }

        public void MoveFiles(List<Tuple<Path, Path>> moves)
        {
            foreach (var move in moves)
            {
                if (!System.IO.File.Exists(move.Item1.StringPath))
                {
                    continue;
                }
                MakeWritable(move.Item2, true);
                if (System.IO.File.Exists(move.Item2.StringPath))
                {
                    System.IO.File.Delete(move.Item2.StringPath);
                }
                System.IO.File.Move(move.Item1.StringPath, move.Item2.StringPath);
            }
        }

        public void ForceDeleteFile(Path file)
        {
            if (MakeWritable(file, false) && System.IO.File.Exists(file.StringPath))
            {
                System.IO.File.Delete(file.StringPath);
            }
        }

        private static bool MakeWritable(Path file, bool createDirectories)
        {
            if (string.IsNullOrEmpty(file.StringPath))
            {
                return false;
            }
            if (System.IO.File.Exists(file.StringPath))
            {
                var attributes = System.IO.File.GetAttributes(file.StringPath);
                System.IO.File.SetAttributes(file.StringPath, attributes & ~FileAttributes.ReadOnly);
                return true;
            }
            var directory = System.IO.Path.GetDirectoryName(file.StringPath);
            if (createDirectories && !string.IsNullOrEmpty(directory))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                catch (IOException)
                {
                    return false;
                }
            }
            return string.IsNullOrEmpty(directory) || System.IO.Directory.Exists(directory);
        }
    }
}
