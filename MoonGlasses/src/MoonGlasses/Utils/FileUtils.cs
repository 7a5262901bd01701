/*
 * Makes sure a directory exists and has its listed files deleted: an existing directory is emptied
 * file by file, and a missing one is created.
 */
using LSCSharpCore;

namespace MoonGlasses.Utils;

public static class FileUtils
{
    public static void CreateOrEmptyDirectory(Path directoryPath)
    {
        if (LSCSharpCore.IO.Directory.Exists(directoryPath))
        {
            foreach (var file in LSCSharpCore.IO.Directory.EnumerateFiles(directoryPath))
            {
                LSCSharpCore.IO.File.Delete((Path)file);
            }
        }
        else
        {
            LSCSharpCore.IO.Directory.CreateDirectory(directoryPath);
        }
    }
}
