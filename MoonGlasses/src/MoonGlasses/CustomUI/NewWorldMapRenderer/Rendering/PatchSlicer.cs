/*
 * Cuts a map texture into a grid of patches with 2048 useful pixels per side, each widened by a
 * 40-pixel margin. It maps each patch's pixel rectangle onto the matching part of the world
 * bounds. Patches are produced lazily, row by row from the top of the texture.
 */
using System;
using System.Collections.Generic;
using LSCSharpCore;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

public class PatchSlicer
{
    public const int PATCH_USEFUL_SIZE = 2048;
    public const int PATCH_MARGIN = 40;
    public const int PATCH_SIZE = (PATCH_USEFUL_SIZE + 2 * PATCH_MARGIN);
    public int numPatchesX;
    public int numPatchesY;
    private int textureWidth;
    private int textureHeight;
    private Bound worldSpaceBounds;

    public int Count => numPatchesX * numPatchesY;

    public PatchSlicer(int textureWidth, int textureHeight, Bound worldSpaceBounds)
    {
        this.textureWidth = textureWidth;
        this.textureHeight = textureHeight;
        this.worldSpaceBounds = worldSpaceBounds;

        // Ceiling division: a width of 5000 gives (5000 + 2047) / 2048 = 3 columns.
        numPatchesX = (this.textureWidth + PATCH_USEFUL_SIZE - 1) / PATCH_USEFUL_SIZE;
        numPatchesY = (this.textureHeight + PATCH_USEFUL_SIZE - 1) / PATCH_USEFUL_SIZE;
    }

    public IEnumerable<MapPatch> Patches()
    {
        for (int y = 0; y < numPatchesY; y++)
        {
            for (int x = 0; x < numPatchesX; x++)
            {
                // UV
                int u = x * PATCH_USEFUL_SIZE;
                // Row 0 starts at textureHeight, so it covers the top of the texture, which maps
                // to the world's maximum Z.
                int v = textureHeight - y * PATCH_USEFUL_SIZE;
                // Clamps the last column and row. For width 5000 and x = 2, u = 4096 and u2 =
                // min(6144, 5000) = 5000.
                int u2 = Math.Min(u + PATCH_USEFUL_SIZE, textureWidth);
                int v2 = Math.Max(v - PATCH_USEFUL_SIZE, 0);
                
                // The margin is added after clamping, so edge patches extend past the texture as
                // well. In the case above u becomes 4056, u2 becomes 5040, and sizeX is 984.
                u -= PATCH_MARGIN;
                v2 -= PATCH_MARGIN;
                u2 += PATCH_MARGIN;
                v += PATCH_MARGIN;

                uint sizeX = (uint)(u2 - u);
                uint sizeY = (uint)(v - v2);

                // Margins give t values below 0 or above 1, which Lerp extrapolates beyond the
                // world box. The Y range is always the full world height.
                Bound bounds = new Bound(
                    new Vector3(Lerp(worldSpaceBounds.Min.X, worldSpaceBounds.Max.X, (float)u / textureWidth), worldSpaceBounds.Min.Y, Lerp(worldSpaceBounds.Min.Z, worldSpaceBounds.Max.Z, (float)v2 / textureHeight)),
                    new Vector3(Lerp(worldSpaceBounds.Min.X, worldSpaceBounds.Max.X, (float)u2 / textureWidth), worldSpaceBounds.Max.Y, Lerp(worldSpaceBounds.Min.Z, worldSpaceBounds.Max.Z, (float)v / textureHeight))
                );

                yield return new MapPatch(x, y, bounds, sizeX, sizeY);
            }
        }
    }

    private static float Lerp(float a, float b, float t) => (b - a) * t + a;
}
