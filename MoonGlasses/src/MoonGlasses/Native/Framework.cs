using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using HarmonyLib;
using LSCSharpCore;
using LSFrameworkPlugin;
using MonoMod.Utils;

namespace MoonGlasses.Native
{
    /// <summary>
    /// The engine's frame loop and streaming, as the minimap renderer drives them.
    /// </summary>
    public static class Framework
    {
        /// <summary>
        /// The engine's core state (the global gCore), as far as it is read here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Core
        {
            /// <summary>
            /// Advances each time the visual stream system has streamed.
            /// </summary>
            [AssertOffset(0)]
            public uint streamIndex;
        }

        /// <summary>
        /// gCore is fetched on each access. The Core struct must keep streamIndex at offset 0 to
        /// match the engine's layout.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?GetCore@c0c@@YAPEAUCore@1@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe Core* ϞGetCore();

        /// <summary>
        /// Runs one frame of the engine and waits for it to end.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?Wait@c0c@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
        public static extern void c0c_Wait();

        /// <summary>
        /// Runs the engine until the visual stream system has nothing left to stream.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?WaitForStreaming@c0c@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
        public static extern void c0c_WaitForStreaming();

        /// <summary>
        /// 0: stream around the camera (normal); 1: stream the whole level in; 2: hold what is streamed.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?SetVisualStreamSystemMode@c0c@@YAXH@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern void c0c_SetVisualStreamSystemMode(int mode);

        /// <summary>
        /// The export name is that of the template instantiation for VisualStreamSystem, and only
        /// that system is queried.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "??$IsSystemActive@VVisualStreamSystem@ls@@@EntityWorld@ecs@@QEBA_NXZ", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern unsafe bool EntityWorld_IsSystemActive_VisualStreamSystem(ecs.EntityWorld* entityWorld);

        /// <summary>
        /// The bounds of the loaded level; false (bounds untouched) when no level is loaded.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?TryGetLevelBound@c0c@@YA_NAEAVvec3@glm@@0@Z", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool TryGetLevelBound(ref Vector3 min, ref Vector3 max);

        public static unsafe Core* gCore => ϞGetCore();

        private static MethodInfo s_GetResourcePackage;

        /// <summary>
        /// The resource package <paramref name="packageName"/> of a mod (a native ls::Module), in its
        /// <paramref name="folder"/>, made when missing: the toolkit's world map renderer's own
        /// GetResourcePackage (a function of its C++/CLI module, which <c>GetResourcePackagePatch</c>
        /// makes use the mod's folder).
        /// </summary>
        public static unsafe ResourcePackage GetMinimapResourcePackage(string packageName, void* module, string folder)
        {
            // The lookup is cached after it first succeeds. A failed lookup throws
            // MissingMethodException, and it is tried again on the next call.
            if (s_GetResourcePackage == null)
            {
                // The method is a function of the toolkit's C++/CLI module, so it lives on that
                // module's global type. It is found by its exact name there, not on a class.
                var moduleType = typeof(WorldMapRendererPlugin).Assembly.GetModules().First().GetModuleType();
                s_GetResourcePackage = AccessTools.Method(moduleType, "?A0x1b229077.GetResourcePackage")
                    ?? throw new MissingMethodException(moduleType.FullName, "?A0x1b229077.GetResourcePackage");
            }

            // Invoke only takes a pointer argument boxed with the parameter's own pointer type, so
            // that type is read from the method itself.
            var moduleParameter = s_GetResourcePackage.GetParameters()[1].ParameterType;
            object[] arguments = { packageName, Pointer.Box(module, moduleParameter), folder };
            // The method is static, so it is invoked with no target. The toolkit's result is cast
            // to ResourcePackage.
            return (ResourcePackage)s_GetResourcePackage.Invoke(null, arguments);
        }
    }
} // namespace MoonGlasses.Native
