// Stand-in for the toolkit: EditorFramework's path extensions.
using LSCSharpCore;

namespace EditorFramework.Extensions
{
    public static class PathExtensions
    {
        // The mod folder a data path belongs to: the folder after "Mods" or "Public" (e.g. Data/Mods/<Mod>/...).
        public static string GetModName(this Path path)
        {
            var parts = (path.StringPath ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (string.Equals(parts[i], "Mods", StringComparison.OrdinalIgnoreCase) || string.Equals(parts[i], "Public", StringComparison.OrdinalIgnoreCase))
                {
                    return parts[i + 1];
                }
            }
            return string.Empty;
        }
    }
}
