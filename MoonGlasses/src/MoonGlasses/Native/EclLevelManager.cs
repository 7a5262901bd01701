using System.Runtime.InteropServices;

namespace MoonGlasses.Native
{
    /// <summary>
    /// The game client's level manager (ecl::LevelManager): the level the client side has loaded.
    /// </summary>
    public class EclLevelManager : RefNativeABI<EclLevelManager, EclLevelManager.Ϟ>
    {
        /// <summary>
        /// This is an opaque handle type: only pointers to it are used, never its size or fields.
        /// </summary>
        public struct Ϟ { }

        [DllImport("EoCClient.dll", EntryPoint = "?GetInstance@LevelManager@ecl@@SAPEAV12@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe Ϟ* ϞGetInstance();

        // ecl::Level derives from ls::Level: the client's level is bound as an LsLevel.
        [DllImport("EoCClient.dll", EntryPoint = "?GetActiveLevel@LevelManager@ecl@@QEBAPEAVLevel@2@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe LsLevel.Ϟ* ϞGetActiveLevel(Ϟ* levelManager);

        /// <summary>
        /// The instance is fetched anew on every access, unlike the cached BaseApp instance.
        /// </summary>
        public static unsafe EclLevelManager Instance => From(ϞGetInstance());

        /// <summary>
        /// The client's loaded level, or null when none is.
        /// </summary>
        public unsafe LsLevel? ActiveLevel => LsLevel.TryFrom(ϞGetActiveLevel(pThis));
    }
} // namespace MoonGlasses.Native
