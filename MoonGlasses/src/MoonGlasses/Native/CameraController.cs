/*
 * Managed wrapper over the native rf::CameraController: every property and method passes pThis to
 * an exported RenderFramework.dll function, so values are read from and written to the native
 * camera directly with no managed copy kept.
 */
using AddonFramework;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using LSCSharpCore;
using LSCSharpCore.REPR.Ext;
using System.Numerics;
using LSCSharpCore.REPR.Containers;

using rf;

namespace MoonGlasses.Native
{
    public class CameraController : RefNativeABI<CameraController, rf.CameraController>
    {
        [DllImport("RenderFramework.dll", EntryPoint = "?SetOrtho@CameraController@rf@@QEAAXMMMM_N@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void ϞSetOrtho(rf.CameraController* self, float left, float right, float bottom, float top, bool offCenter);

        [DllImport("RenderFramework.dll", EntryPoint = "?SetNearPlane@CameraController@rf@@QEAAXM@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void ϞSetNearPlane(rf.CameraController* self, float zNear);
        
        [DllImport("RenderFramework.dll", EntryPoint = "?GetNearPlane@CameraController@rf@@QEBAMXZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe float ϞGetNearPlane(rf.CameraController* self);
        
        [DllImport("RenderFramework.dll", EntryPoint = "?SetFarPlane@CameraController@rf@@QEAAXM@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void ϞSetFarPlane(rf.CameraController* self, float zFar);
        
        [DllImport("RenderFramework.dll", EntryPoint = "?GetFarPlane@CameraController@rf@@QEBAMXZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe float ϞGetFarPlane(rf.CameraController* self);

        /// <summary>
        /// Each get and each set is a separate native call, so a read right after a write returns
        /// whatever the native side stored.
        /// </summary>
        public unsafe float NearPlane 
        { 
            get => ϞGetNearPlane(pThis); 
            set => ϞSetNearPlane(pThis, value);
        }
        public unsafe float FarPlane 
        {
            get => ϞGetFarPlane(pThis);
            set => ϞSetFarPlane(pThis, value);
        }

        /// <summary>
        /// Maps a pixel-style size to the edges left 0, right width, bottom height, top 0, so y
        /// grows downward; SetOrtho(1920, 1080) sends (0, 1920, 1080, 0, false).
        /// </summary>
        public unsafe void SetOrtho(float width, float height)
        {
            ϞSetOrtho(pThis, 0, width, height, 0, false);
        }
        /// <summary>
        /// Passes the four edges through unchanged and sets the last native argument to true,
        /// unlike SetOrtho.
        /// </summary>
        public unsafe void SetOrthoOffCenter(float left, float right, float bottom, float top)
        {
            ϞSetOrtho(pThis, left, right, bottom, top, true);
        }
    }
} // namespace MoonGlasses.Native
