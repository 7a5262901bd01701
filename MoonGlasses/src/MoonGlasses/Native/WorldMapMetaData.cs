using System;
using System.Runtime.InteropServices;

namespace MoonGlasses.Native
{
    /// <summary>
    /// The metadata the game reads beside a world map texture (ls::WorldMapMetaData, a level's
    /// <c>WorldMap/*.lsf</c>): the texture's size, the world rectangle it covers and what it belongs to.
    /// </summary>
    public class WorldMapMetaData
    {
        /// <summary>
        /// The engine's layout of the metadata, filled from the fields for a save.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Ϟ
        {
            [AssertOffset(0)] public uint textureWidth;
            [AssertOffset(4)] public uint textureHeight;
            [AssertOffset(8)] public float worldWidth;
            [AssertOffset(12)] public float worldHeight;
            [AssertOffset(16)] public float worldX;
            [AssertOffset(20)] public float worldZ;
            [AssertOffset(24)] public int floor;
            [AssertOffset(28)] public LsFixedString buildingGuid;
            [AssertOffset(32)] public Guid triggerGuid;
            [AssertOffset(48)] public LsFixedString texturePath;
            [AssertOffset(52)] public byte renderPatches;
        }

        public uint textureWidth;
        public uint textureHeight;
        public float worldWidth;
        public float worldHeight;
        public float worldX;
        public float worldZ;
        public int floor;
        public string buildingGuid = "";
        public Guid triggerGuid;
        public string texturePath = "";
        public bool renderPatches;

        /// <summary>
        /// Writes this metadata to a file.
        /// </summary>
        public FileIO FileIO => new FileIO(this);

        /// <summary>
        /// The engine's layout of the current fields; its strings are held until <see cref="ReleaseNative"/>.
        /// </summary>
        internal Ϟ ToNative()
        {
            return new Ϟ
            {
                textureWidth = textureWidth,
                textureHeight = textureHeight,
                worldWidth = worldWidth,
                worldHeight = worldHeight,
                worldX = worldX,
                worldZ = worldZ,
                floor = floor,
                buildingGuid = LsFixedString.FromString(buildingGuid),
                triggerGuid = triggerGuid,
                texturePath = LsFixedString.FromString(texturePath),
                renderPatches = renderPatches ? (byte)1 : (byte)0
            };
        }

        internal static void ReleaseNative(ref Ϟ native)
        {
            native.buildingGuid.Dispose();
            native.texturePath.Dispose();
        }
    }
} // namespace MoonGlasses.Native
