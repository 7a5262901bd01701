/*
 * Holds a map's name and base path, and builds the PNG file path for each texture layer of a
 * render patch.
 */
using System;
using LSCSharpCore;
using MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer;

    public class MapTextureFileDef
    {
        public string mapName { get; }

        public string basePath { get; }

        public MapTextureFileDef(string mapName, string basePath)
        {
            this.mapName = mapName;
            this.basePath = basePath;
        }

        /// <summary>
        /// Any enum value outside the five listed layers throws ArgumentOutOfRangeException.
        /// </summary>
        private static string TextureName(EWorldMapTextureType type)
        {
            return type switch
            {
                EWorldMapTextureType.Base => "base",
                EWorldMapTextureType.Depth => "depth",
                EWorldMapTextureType.Ai => "ai",
                EWorldMapTextureType.AO => "ao",
                EWorldMapTextureType.Final => "final",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Invalid map texture type"),
            };
        }

        /// <summary>
        /// The path is the base path, an underscore, the layer name and the patch suffix; for
        /// example, base path "/t/m", Depth and suffix "_1" give "/t/m_depth_1.png".
        /// </summary>
        public Path GetPath(EWorldMapTextureType texture, IPatchIndex patch)
        {
            return $"{basePath}_{TextureName(texture)}{patch.FileSuffix}.png";
        }
    }
