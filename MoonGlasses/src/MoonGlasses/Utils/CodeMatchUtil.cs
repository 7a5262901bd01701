/*
 * Builds Harmony CodeMatch predicates for finding instructions in a transpiled method.
 */
using System.Reflection;
using System.Reflection.Emit;
using System;
using HarmonyLib;

namespace MoonGlasses.Utils
{
    public static class CodeMatchExtras
    {
        
        public static CodeMatch IsLocal(OpCode opcode, Type variableType, int localIndex) =>
            new (i => i.opcode == opcode && (i.operand as LocalBuilder)?.LocalType == variableType && (i.operand as LocalBuilder)?.LocalIndex == localIndex);

        public static CodeMatch IsConstructor(Type constructedVariableType) =>
            new (i => i.opcode == OpCodes.Newobj && (i.operand as ConstructorInfo)?.DeclaringType == constructedVariableType);

        
        /// <summary>
        /// Matches only plain Call, not Callvirt, and compares the method name alone, so every
        /// overload matches.
        /// </summary>
        public static CodeMatch IsCall(string methodName) =>
            new (i => i.opcode == OpCodes.Call && (i.operand as MethodInfo)?.Name == methodName);
    }
}
