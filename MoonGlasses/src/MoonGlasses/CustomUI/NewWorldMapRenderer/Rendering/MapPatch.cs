/*
 * Holds one world-map tile: its grid column and row, its pixel size and the world-space box that
 * its screenshot covers.
 */
using LSCSharpCore;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

public class MapPatch : IPatchIndex
{
    public int x;
    public int y;

    /// <summary>
    /// For x = 2 and y = 1 this gives "_2_1".
    /// </summary>
    public string FileSuffix => $"_{x}_{y}";

    public uint sizeX;
    public uint sizeY;
    public Bound worldBounds;

    public MapPatch(int x, int y, Bound worldBounds, uint sizeX, uint sizeY)
    {
        this.x = x;
        this.y = y;
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.worldBounds = worldBounds;
    }
}
