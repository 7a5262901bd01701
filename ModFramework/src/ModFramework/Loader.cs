/*
 * Starts the addon system by detouring AppContext.SetSwitch. InitializeModule installs the detour,
 * and the next SetSwitch call lands in OnStartup. OnStartup disposes the detour, makes the real
 * switch call, and then starts AddonManager unless SKIP_MOONGLASSES is "1" or "true" in any letter
 * case.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using AddonFramework.AddonSystem;
using MonoMod.Core;

namespace ModFramework
{
  public static class Loader
  {
    private static ICoreDetour? startupDetour;

    public static void OnStartup(string switchName, bool isEnabled)
    {
      startupDetour?.Dispose();
      startupDetour = null;
      AppContext.SetSwitch(switchName, isEnabled);

      var skipMg = Environment.GetEnvironmentVariable("SKIP_MOONGLASSES");
      if(skipMg == "1" || skipMg?.ToLower() == "true")
        return;
      
      AddonManager.Init();
    }

    public static void InitializeModule()
    {
      try
      {
        var targetSource = typeof(AppContext).GetMethod(nameof(AppContext.SetSwitch));
        var targetDestination = typeof(Loader).GetMethod(nameof(OnStartup));
        startupDetour = DetourFactory.Current.CreateDetour(targetSource!, targetDestination, true);
      }
      catch(Exception e)
      {
        Trace.WriteLine($"Failed to create the startup detour:\n{e}");
        Debugger.Break();
      }
    }
  }
}
