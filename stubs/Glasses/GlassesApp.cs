// Stand-in for the toolkit: the editor's application. It does the toolkit's part of the start and no more.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Glasses
{
    public class GlassesApp
    {
        public static Form MainWindow { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            LoadAddonFramework();
            // The toolkit's first switch: the framework's detour starts the addon manager here.
            AppContext.SetSwitch("Switch.System.Windows.Forms.UseLegacyContextMenuStripSourceControlValue", false);
            MainWindow = new Form { Text = "Glasses (toolkit stand-in)", Width = 1024, Height = 700 };
            if (Array.IndexOf(args, "--exit") < 0)
                Application.Run(MainWindow);
        }

        // Start-up steps MoonGlasses hooks by name (after the services, and when the plugins are in).
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeServices()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitBuildCmd()
        {
        }

        // The toolkit loads MoonGlasses/Core/AddonFramework.dll beside it and calls Loader.InitializeModule().
        private static void LoadAddonFramework()
        {
            var dir = Path.GetDirectoryName(typeof(GlassesApp).Assembly.Location);
            var path = Path.Combine(dir, "MoonGlasses", "Core", "AddonFramework.dll");
            if (!File.Exists(path))
                return;
            Assembly.LoadFrom(path).GetType("ModFramework.Loader").GetMethod("InitializeModule").Invoke(null, null);
        }
    }
}
