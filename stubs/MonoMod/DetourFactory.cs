// Replacement for MonoMod.Core (MonoMod is not served; Harmony keeps its copy internal).
// A detour makes every call to `from` run `to` instead, until it is disposed.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;

namespace MonoMod.Core
{
    public interface ICoreDetour : IDisposable
    {
        bool IsApplied { get; }
        void Apply();
        void Undo();
    }

    public abstract class DetourFactory
    {
        public static DetourFactory Current { get; } = new HarmonyDetourFactory();

        public abstract ICoreDetour CreateDetour(MethodBase from, MethodBase to, bool applyNow);
    }

    internal sealed class HarmonyDetourFactory : DetourFactory
    {
        public override ICoreDetour CreateDetour(MethodBase from, MethodBase to, bool applyNow)
        {
            var detour = new HarmonyDetour(from, to);
            if (applyNow)
                detour.Apply();
            return detour;
        }
    }

    /// <summary>
    /// MonoMod.Core redirects a method by patching its native code, but this detour has Harmony
    /// rewrite the IL of `from` with a transpiler, so each Apply and Undo repatches the method
    /// through Harmony.
    /// </summary>
    internal sealed class HarmonyDetour : ICoreDetour
    {
        private static readonly Dictionary<MethodBase, MethodBase> Targets = new();
        private static readonly MethodInfo TranspilerMethod = AccessTools.Method(typeof(HarmonyDetour), nameof(Transpiler));
        private readonly Harmony harmony = new("MonoMod.Core.Detour." + Guid.NewGuid());
        private readonly MethodBase from;
        private readonly MethodBase to;

        public HarmonyDetour(MethodBase from, MethodBase to)
        {
            this.from = from;
            this.to = to;
        }

        public bool IsApplied { get; private set; }

        public void Apply()
        {
            if (IsApplied) return;
            lock (Targets) Targets[from] = to;
            harmony.Patch(from, transpiler: new HarmonyMethod(TranspilerMethod));
            IsApplied = true;
        }

        public void Undo()
        {
            if (!IsApplied) return;
            harmony.Unpatch(from, HarmonyPatchType.Transpiler, harmony.Id);
            lock (Targets) Targets.Remove(from);
            IsApplied = false;
        }

        public void Dispose() => Undo();

        // The body of `from` becomes: load every argument, call `to`, return.
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            MethodBase target;
            lock (Targets) target = Targets[original];
            var count = original.GetParameters().Length + (original.IsStatic ? 0 : 1);
            for (var i = 0; i < count; i++)
                yield return new CodeInstruction(OpCodes.Ldarg, i);
            yield return target is ConstructorInfo ctor
                ? new CodeInstruction(OpCodes.Newobj, ctor)
                : new CodeInstruction(OpCodes.Call, target);
            yield return new CodeInstruction(OpCodes.Ret);
        }
    }
}
