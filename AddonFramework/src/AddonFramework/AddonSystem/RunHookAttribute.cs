/*
 * Marks types whose static hooks are run by reflection. RunCategory calls the static Run method on
 * every marked type in an assembly whose category matches, and CleanupAll calls static Cleanup on
 * all marked types.
 */
using System;
using HarmonyLib;
using LSFrameworkUI.Annotations;
using System.Linq;
using System.Reflection;

namespace AddonFramework.AddonSystem;

[MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
public class RunHookAttribute : Attribute
{
    /// <summary>
    /// Null is a category of its own. RunCategory(assembly) with no category matches only types
    /// marked without one, and the comparison is exact.
    /// </summary>
    public string m_category;

    public RunHookAttribute(string category = null)
    {
        m_category = category;
    }
}

public static class RunHook
{
    /// <summary>
    /// Finds public or private static methods. Instance methods are not found.
    /// </summary>
    private static BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Types without a static Run are skipped through ?., and Run must take no parameters because
    /// it is invoked with an empty argument array.
    /// </summary>
    public static void RunCategory(Assembly assembly, string category = null)
    {
        AccessTools.GetTypesFromAssembly(assembly)
            .Where(t =>
            {
                var attribute = t.GetCustomAttribute<RunHookAttribute>();
                return attribute != null && attribute.m_category == category;
            })
            .Do(t => t.GetMethod("Run", flags)?.Invoke(null, []));
    }

    /// <summary>
    /// Ignores categories, so every marked type's Cleanup runs.
    /// </summary>
    public static void CleanupAll(Assembly assembly)
    {
        AccessTools.GetTypesFromAssembly(assembly)
            .Where(t => t.GetCustomAttribute<RunHookAttribute>() != null)
            .Do(t => t.GetMethod("Cleanup", flags)?.Invoke(null, []));
    }
}
