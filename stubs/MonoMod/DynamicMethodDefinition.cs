// Replacement for MonoMod.Utils (MonoMod is not served): DynamicMethodDefinition hands its work to the copy that
// Harmony 2.4 keeps internal in 0Harmony.dll (through reflection), which, unlike Mono's DynamicMethod, takes a ref return type.
using System;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;

namespace MonoMod.Utils
{
    public sealed class DynamicMethodDefinition : IDisposable
    {
        private static readonly Type HarmonyType = typeof(Harmony).Assembly.GetType("MonoMod.Utils.DynamicMethodDefinition", true);
        private readonly object definition;

        public DynamicMethodDefinition(string name, Type returnType, Type[] parameterTypes)
        {
            definition = Activator.CreateInstance(HarmonyType, name, returnType, parameterTypes);
        }

        public ILGenerator GetILGenerator() => (ILGenerator)AccessTools.Method(HarmonyType, nameof(GetILGenerator), Type.EmptyTypes).Invoke(definition, null);

        public MethodInfo Generate() => (MethodInfo)AccessTools.Method(HarmonyType, nameof(Generate), Type.EmptyTypes).Invoke(definition, null);

        public void Dispose() => ((IDisposable)definition).Dispose();
    }

    public static class ReflectionHelper
    {
        // The module's global type (<Module>), which holds a C++/CLI module's free functions.
        public static Type GetModuleType(this Module module) => module.ResolveType(0x02000001);
    }
}
