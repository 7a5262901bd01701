/*
 * Wraps the engine's application singleton. Its native pointer is fetched once through the
 * exported GetAppInstance, and the two static properties call exported member functions on that
 * pointer on every read, so the entity world and manager are never cached here.
 */
using AddonFramework;
using LSCSharpCore;
using LSCSharpCore.REPR.Ext;
using LSCSharpCore.REPR.Containers;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace MoonGlasses.Native
{
    public class BaseApp : RefNativeABI<BaseApp, BaseApp.Ϟ>
    {
        public struct Ϟ { }

        [DllImport("GameEngine.dll", EntryPoint = "?GetAppInstance@BaseApp@@SAPEAV1@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe Ϟ* ϞGetAppInstance();

        [DllImport("GameEngine.dll", EntryPoint = "?GetEntityWorld@BaseApp@@QEAAPEAVEntityWorld@ecs@@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe ecs.EntityWorld* ϞGetEntityWorld(Ϟ* baseApp);

        [DllImport("GameEngine.dll", EntryPoint = "?GetEntityManager@BaseApp@@QEBAPEAVEntityManager@ls@@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern LsEntityManager* ϞGetEntityManager(Ϟ* baseApp);

        /// <summary>
        /// Evaluated once, during static initialization of BaseApp, so every later property read
        /// uses this same pointer.
        /// </summary>
        static unsafe BaseApp Instance = From(ϞGetAppInstance());

        public static unsafe ecs.EntityWorld* EntityWorld => ϞGetEntityWorld(Instance.pThis);

        public static unsafe LsEntityManager* EntityManager => ϞGetEntityManager(Instance.pThis);
        
    }
}
