// Replacement for MonoMod.Utils (MonoMod is not served): DynamicMethodDefinition on Reflection.Emit's DynamicMethod.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace MonoMod.Utils
{
    public sealed class DynamicMethodDefinition : IDisposable
    {
        private readonly DynamicMethod method;

        public DynamicMethodDefinition(string name, Type returnType, Type[] parameterTypes)
        {
            method = new DynamicMethod(name, returnType, parameterTypes, typeof(DynamicMethodDefinition).Module, true);
        }

        public ILGenerator GetILGenerator() => method.GetILGenerator();

        public MethodInfo Generate() => method;

        public void Dispose() { }
    }

    public static class ReflectionHelper
    {
        // The module's global type (<Module>), which holds a C++/CLI module's free functions.
        public static Type GetModuleType(this Module module) => module.ResolveType(0x02000001);
    }
}
