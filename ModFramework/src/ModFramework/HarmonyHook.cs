/*
 * Starts the addon manager by calling its Init method.
 */
using AddonFramework.AddonSystem;

internal static class HarmonyHook
{
    internal static void Initialize()
    {
        AddonManager.Init();
    }

}
