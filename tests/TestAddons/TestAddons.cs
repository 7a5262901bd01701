// Addons that the framework tests lay out in MoonGlasses/Addons/<Name>/<Name>.dll, as the toolkit has them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AddonFramework;
using AddonFramework.AddonSystem;
using HarmonyLib;

namespace TestAddons
{
    public static class Calls
    {
        public static readonly List<string> Log = new();
    }

#if GOOD
    public class GoodAddon : BaseToolkitAddon<GoodAddon, GoodAddon.Config>
    {
        public class Config
        {
            public string Greeting { get; set; } = "hello";
            public int? Retries { get; set; } = 3;
        }

        private GoodAddon() : base("GoodAddon") { }

        public override void Activate()
        {
            Calls.Log.Add("Activate");
            base.Activate();
        }
    }

    public static class Target
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Plain() => "plain";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Late() => "late";
    }

    [HarmonyPatch(typeof(Target), nameof(Target.Plain))]
    public static class PlainPatch
    {
        static void Postfix(ref string __result) => __result = "patched";
    }

    [HarmonyPatchCategory("Late")]
    [HarmonyPatch(typeof(Target), nameof(Target.Late))]
    public static class LatePatch
    {
        static void Postfix(ref string __result) => __result = "late patched";
    }

    [RunHook]
    public static class UncategorizedHook
    {
        static void Run() => Calls.Log.Add("Run:");
        static void Cleanup() => Calls.Log.Add("Cleanup:");
    }

    [RunHook("Late")]
    public static class LateHook
    {
        static void Run() => Calls.Log.Add("Run:Late");
    }
#elif OFF
    public class OffAddon : BaseToolkitAddon<OffAddon, OffAddon.Config>
    {
        public class Config { }

        private OffAddon() : base("OffAddon") { }

        public override void Activate() => Calls.Log.Add("Activate");
    }
#else
    public class BadAddon : BaseToolkitAddon<BadAddon, BadAddon.Config>
    {
        public class Config { }

        private BadAddon() : base("BadAddon") { }

        public override void Activate() => throw new InvalidOperationException("BadAddon fails to activate");
    }
#endif
}
