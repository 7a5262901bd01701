using System.Runtime.InteropServices;
using LSCSharpCore;

namespace MoonGlasses.Native
{
    /// <summary>
    /// Saves a <see cref="WorldMapMetaData"/> as the engine's LSF file (ls::WorldMapMetaData's file IO).
    /// </summary>
    public class FileIO
    {
        /// <summary>
        /// U1 marshals the one-byte C++ bool. The default four-byte bool marshaling would read the
        /// return and the flag wrongly.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?SaveFile@WorldMapMetaData@ls@@QEBA_NPEBD_N@Z", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern unsafe bool ϞSaveFile(WorldMapMetaData.Ϟ* metaData, [MarshalAs(UnmanagedType.LPUTF8Str)] string path, [MarshalAs(UnmanagedType.U1)] bool compress);

        private readonly WorldMapMetaData m_MetaData;

        public FileIO(WorldMapMetaData metaData)
        {
            m_MetaData = metaData;
        }

        /// <summary>
        /// Writes the metadata to <paramref name="path"/> (its folder made when missing); false when the engine could not.
        /// </summary>
        public unsafe bool SaveFile(Path path, bool compress = true)
        {
            string filePath = path.StringPath;
            // This gives null or empty for a bare file name or a root path, and then no folder is
            // made.
            string directory = System.IO.Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            // The native copy lives on this stack frame, so its address needs no pinning. The
            // finally block releases it even when the engine call throws.
            WorldMapMetaData.Ϟ native = m_MetaData.ToNative();
            try
            {
                return ϞSaveFile(&native, filePath, compress);
            }
            finally
            {
                WorldMapMetaData.ReleaseNative(ref native);
            }
        }
    }
} // namespace MoonGlasses.Native
