using ModFramework.PluginSystem;

internal static class HarmonyHook
{
    internal static void Initialize()
    {
        ModFramework.PluginSystem.PluginManager.Init();
    }

}
