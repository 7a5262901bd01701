using System.Runtime.InteropServices;

namespace MoonGlasses.Native
{
    /// <summary>
    /// A level loaded in the engine (ls::Level).
    /// </summary>
    public class LsLevel : RefNativeABI<LsLevel, LsLevel.Ϟ>
    {
        public struct Ϟ { }

        /// <summary>
        /// The level's metadata (ls::LevelMetaData), as the engine lays out what is read of it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LevelMetaData
        {
            /// <summary>
            /// This is a byte rather than a bool, to keep the native one-byte field size.
            /// </summary>
            [AssertOffset(0)]
            public byte VisualStreamingEnabled;
        }

        [DllImport("GameEngine.dll", EntryPoint = "?GetName@Level@ls@@QEBAAEBVFixedString@2@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe LsFixedString* ϞGetName(Ϟ* level);

        [DllImport("GameEngine.dll", EntryPoint = "?GetMetaData@Level@ls@@QEBAPEAULevelMetaData@2@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe LevelMetaData* ϞGetMetaData(Ϟ* level);

        [DllImport("GameEngine.dll", EntryPoint = "?GetScene@Level@ls@@QEBAPEAVScene@2@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe ls.Scene* ϞGetScene(Ϟ* level);

        /// <summary>
        /// The name comes back by reference, as the level's own, so it is only read and never
        /// disposed here.
        /// </summary>
        public unsafe string Name => ϞGetName(pThis)->ToString();

        /// <summary>
        /// This is a raw pointer into the engine's metadata, so writes through it change the level
        /// directly.
        /// </summary>
        public unsafe LevelMetaData* MetaData => ϞGetMetaData(pThis);

        /// <summary>
        /// A new wrapper is made from the native scene pointer on every access.
        /// </summary>
        public unsafe LsScene Scene => LsScene.From(ϞGetScene(pThis));
    }
} // namespace MoonGlasses.Native
