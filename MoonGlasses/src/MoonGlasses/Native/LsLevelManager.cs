using System.Runtime.InteropServices;

namespace MoonGlasses.Native
{
    /// <summary>
    /// The engine's level manager (ls::LevelManager): which level the editor has loaded.
    /// </summary>
    public class LsLevelManager : RefNativeABI<LsLevelManager, LsLevelManager.Ϟ>
    {
        public struct Ϟ { }

        [DllImport("GameEngine.dll", EntryPoint = "?GetInstance@LevelManager@ls@@SAPEAV12@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe Ϟ* ϞGetInstance();

        [DllImport("GameEngine.dll", EntryPoint = "?GetActiveLevel@LevelManager@ls@@QEBAPEAVLevel@2@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe LsLevel.Ϟ* ϞGetActiveLevel(Ϟ* levelManager);

        public static unsafe LsLevelManager Instance => From(ϞGetInstance());

        /// <summary>
        /// The loaded level, or null when none is.
        /// </summary>
        public unsafe LsLevel? ActiveLevel => LsLevel.TryFrom(ϞGetActiveLevel(pThis));
    }
} // namespace MoonGlasses.Native
