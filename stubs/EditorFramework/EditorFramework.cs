// Stand-in for the toolkit: EditorFramework's framework singleton, its service registry and the macros helper.
using System.Runtime.CompilerServices;
using EditorFramework.Selection;
using EditorFramework.Services;
using LSToolFramework;

namespace EditorFramework
{
    public class FrameworkClass
    {
        public static FrameworkClass Instance { get; } = new FrameworkClass();

        public ServiceManager ServiceManager { get; } = new ServiceManager();

        public Configuration Configuration { get; } = new Configuration();

        public SelectionManager EditorSelectionManager { get; } = new SelectionManager();

        public string GameDataPath => Configuration.GameDataPath;

        public bool SandboxModeEnabled { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(IntPtr windowHandle)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupMenuBars()
        {
            if (ServiceManager.GetService<MenuBarService>() == null)
            {
                var menuBar = new MenuBarService();
                menuBar.MenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem("File") { Name = "File" });
                ServiceManager.AddService(menuBar);
            }
        }
    }

    // The toolkit registers its services here at start-up (GlassesApp.InitializeServices).
    public class ServiceManager
    {
        private readonly List<object> m_Services = new List<object>();

        public void AddService<T>(T service)
            where T : class
        {
            m_Services.Add(service);
        }

        public T GetService<T>()
            where T : class
        {
            return m_Services.OfType<T>().FirstOrDefault();
        }
    }

    public static class MacrosHelper
    {
        public static MessageService MessageService => GetService<MessageService>();

        public static T GetService<T>()
            where T : class
        {
            return FrameworkClass.Instance.ServiceManager.GetService<T>();
        }

        public static T GetPlugin<T>()
            where T : class
        {
            return GetService<PluginService>()?.GetPlugin<T>();
        }
    }
}
