/*
 * Registers the misc plugin singleton with the plugin service when the PostInitPlugins_3 hook
 * runs.
 */
using AddonFramework.AddonSystem;
using EditorFramework;

namespace MoonGlasses.CustomUI.MoonGlassesMiscUI
{
    [RunHook("PostInitPlugins_3")]
    public class EnableMoonGlassesMisc
    {
        static void Run()
        {
            MacrosHelper
                .GetService<LSToolFramework.PluginService>()
                .AddPlugin(MoonGlassesMiscPlugin.Instance);
        }
    }
}
