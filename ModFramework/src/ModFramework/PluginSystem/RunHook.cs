/*
 * Runs static hook methods on types marked with RunHookAttribute. RunCategory calls a
 * parameterless Run on each marked type whose category matches, and CleanupAll calls Cleanup on
 * every marked type regardless of category.
 */
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using LSFrameworkUI.Annotations;

namespace ModFramework.PluginSystem
{
    [MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
    public class RunHookAttribute : Attribute
    {
        public string m_category;

        public RunHookAttribute(string category = null) => m_category = category;
    }

    public static class RunHook
    {
        private static BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public;

        public static void RunCategory(Assembly assembly, string category = null)
        {
            assembly.GetTypes()
                .Where(t =>
                {
                    var attr = t.GetCustomAttribute<RunHookAttribute>();
                    // Categories compare by string equality, so a null category matches only
                    // attributes created without one.
                    return attr != null && attr.m_category == category;
                })
                .Do(t => t.GetMethod("Run", flags)?.Invoke(null, Array.Empty<object>()));
        }

        public static void CleanupAll(Assembly assembly)
        {
            assembly.GetTypes().Where(t => t.GetCustomAttribute<RunHookAttribute>() != null)
                .Do(t => t.GetMethod("Cleanup", flags)?.Invoke(null, Array.Empty<object>()));
        }
    }
}
