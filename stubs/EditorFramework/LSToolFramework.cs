// Stand-in for the toolkit: LSToolFramework's configuration, plugin base and plugin service.
using System.Runtime.CompilerServices;

namespace LSToolFramework
{
    public class Configuration
    {
        private string m_SourceAssetPath = string.Empty;

        public string GameDataPath { get; set; } = string.Empty;

        public string SourceAssetPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => m_SourceAssetPath;
            set => m_SourceAssetPath = value;
        }

        public bool UseP4 { get; set; }

        public float CullRatio { get; set; } = 1f;
    }

    public abstract class PluginBase
    {
        public abstract bool Init();

        public abstract bool Start();

        public abstract bool Stop();

        public virtual void EnableUI()
        {
        }

        public virtual void OnLevelStarted(object sender, EventArgs e)
        {
        }

        public virtual void OnLevelUnloaded(object sender, EventArgs e)
        {
        }
    }

    public class PluginService
    {
        private readonly List<PluginBase> m_Plugins = new List<PluginBase>();

        // Adding a plugin starts it, as the toolkit does for plugins added after start-up.
        public void AddPlugin(PluginBase plugin)
        {
            m_Plugins.Add(plugin);
            // A plugin whose Init returns false stays in the list but is never started, and the
            // result of Start is not checked.
            if (plugin.Init())
            {
                plugin.Start();
            }
        }

        public T GetPlugin<T>()
            where T : class
        {
            return m_Plugins.OfType<T>().FirstOrDefault();
        }
    }
}
