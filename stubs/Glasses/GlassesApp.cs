// Stand-in for the toolkit: the editor's application. It does the toolkit's part of the start and no more.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EditorFramework;
using EditorFramework.MVVM.Services;
using EditorFramework.Services;
using EoCPlugin;
using LSFrameworkPlugin;
using LSToolFramework;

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

            var splash = new SplashScreen();
            splash.Show();
            splash.SetInfoText("Initializing framework...");
            FrameworkClass.Instance.Init(IntPtr.Zero);
            splash.SetInfoText("Initializing services...");
            InitializeServices();
            splash.SetInfoText("Initializing plugins...");
            FrameworkClass.Instance.SetupMenuBars();
            var plugins = FrameworkClass.Instance.ServiceManager.GetService<PluginService>();
            plugins.AddPlugin(new LevelPlugin());
            InitBuildCmd();
            plugins.AddPlugin(new FrameworkPlugin());
            splash.Close();

            MainWindow = new Form { Text = "Glasses (toolkit stand-in)", Width = 1024, Height = 700 };
            var menuBar = FrameworkClass.Instance.ServiceManager.GetService<MenuBarService>().MenuStrip;
            MainWindow.Controls.Add(menuBar);
            MainWindow.MainMenuStrip = menuBar;
            if (Array.IndexOf(args, "--exit") < 0)
                Application.Run(MainWindow);
        }

        // Start-up steps MoonGlasses hooks by name (after the services, and when the plugins are in).
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeServices()
        {
            var services = FrameworkClass.Instance.ServiceManager;
            services.AddService(new PluginService());
            services.AddService(new MessageService());
            services.AddService(new SaveService());
            services.AddService(new InteractionModeService());
            services.AddService(new PanelService());
            services.AddService(new ToolBarService());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitBuildCmd()
        {
            // The toolkit sets up its command-line build here; the stand-in has none.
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
