namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

/// <summary>
/// Which patch of a sliced map a texture file holds: a patch's column and row, or a wildcard for all.
/// </summary>
public interface IPatchIndex
{
    /// <summary>
    /// The end of the file name that names the patch (e.g. <c>_1_0</c>).
    /// </summary>
    string FileSuffix { get; }
}
