using System.Runtime.InteropServices;
using LSCSharpCore;
using LSFrameworkPlugin;

namespace MoonGlasses.Native
{
    /// <summary>
    /// A render frame's view of the game (ls::GameRenderView).
    /// </summary>
    public class GameRenderView : RefNativeABI<GameRenderView, ls.GameRenderView>
    {
        /// <summary>
        /// The mode crosses as an int, so each EViewMode value must equal the engine's numeric
        /// value for that mode.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?SetViewMode@GameRenderView@ls@@QEAAXW4EViewMode@2@@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void ϞSetViewMode(ls.GameRenderView* self, int mode);

        /// <summary>
        /// What the view draws: lit scene, base colour, the map's ambient occlusion, ...
        /// </summary>
        public unsafe void SetViewMode(EViewMode mode)
        {
            ϞSetViewMode(pThis, (int)mode);
        }
    }
} // namespace MoonGlasses.Native
