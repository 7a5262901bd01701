/*
 * Contract the plugin manager uses to initialize, activate and deactivate each loaded plugin and
 * to persist its configuration.
 */
using System.Reflection;

namespace ModFramework.PluginSystem
{
    public interface IToolkitPlugin
    {
        string PluginId { get; }

        string FileName { get; }

        void Initialize(string configDirectory, Assembly assembly);

        void Activate();

        void Deactivate();

        void SaveConfig<T>(T config);
        bool LoadConfig<T>(out T result);
    }
}
