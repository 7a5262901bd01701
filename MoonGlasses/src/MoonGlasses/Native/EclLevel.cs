/*
 * Wraps the client-side level object and exposes its shroud manager through the exported
 * GetShroudManager member function.
 */
using AddonFramework;
using AddonFramework.Events;
using AddonFramework.GlassesEvents;
using AddonFramework.GlassesEvents.AppEvents;
using AddonFramework.GlassesEvents.InputEvents;
using LSCSharpCore;
using LSCSharpCore.REPR.Ext;
using LSCSharpCore.REPR.Containers;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Numerics;

namespace MoonGlasses.Native
{
    public class EclLevel : RefNativeABI<EclLevel, EclLevel.Ϟ>
    {
        [DllImport("EoCClient.dll", EntryPoint = "?GetShroudManager@Level@ecl@@QEBAPEAVShroudManager@2@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern EclShroudManager.Ϟ* ϞGetShroudManager(Ϟ* level);
        
        /// <summary>
        /// Calls the native getter on every read and wraps the returned pointer with TryFrom rather
        /// than From.
        /// </summary>
        public unsafe EclShroudManager ShroudManager => TryFrom(ϞGetShroudManager(this.pThis));
    }
} // namespace MoonGlasses.Native
