/*
 * Helpers for Harmony transpilers that rewrite a method's IL as a list of CodeInstruction objects.
 * The enumerable extensions edit instructions in place, either stripping fault handlers or
 * swapping the operand of matching constructor or method calls. The CodeMatcher extensions step
 * past a call or insert one that receives argument 0. CallClosure turns a delegate into one call
 * instruction, using a forwarding dynamic method that may read the delegate back from a static
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using MonoMod.Utils;

namespace MoonGlasses.Utils;

[HarmonyPatch]
internal static class TranspilerUtils
{
    public static IEnumerable<CodeInstruction> PatchFaultBlocks(this IEnumerable<CodeInstruction> instructions)
    {
        // The list allows removal by index, but the CodeInstruction objects are shared with the
        // caller, so their block lists are edited in place.
        List<CodeInstruction> list = instructions.ToList();
        bool inFaultBlock = false;
        int tryStart = 0;
        int faultStart = 0;
        for (int i = 0; i < list.Count; i++)
        {
            foreach (ExceptionBlock block in list[i].blocks)
            {
                if (block.blockType == ExceptionBlockType.BeginExceptionBlock)
                {
                    tryStart = i;
                }
                else if (block.blockType == ExceptionBlockType.BeginFaultBlock)
                {
                    faultStart = i;
                    inFaultBlock = true;
                    // Later markers on this instruction are not read; the fault region closes at
                    // the next EndExceptionBlock.
                    break;
                }
                else if (block.blockType == ExceptionBlockType.EndExceptionBlock && inFaultBlock)
                {
                    // Only the latest try start is remembered; its begin marker is dropped, and
                    // the span from the fault start through this end marker is removed, e.g. fault
                    // at 10 and end at 14 removes five instructions.
                    list[tryStart].blocks.RemoveAll((ExceptionBlock b) => b.blockType == ExceptionBlockType.BeginExceptionBlock);
                    list.RemoveRange(faultStart, i - faultStart + 1);
                    // The loop's increment then resumes at index 10, which now holds the
                    // instruction that followed the removed span.
                    i = faultStart - 1;
                    inFaultBlock = false;
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Instructions are mutated only as the result is enumerated, and only the operand of a
    /// matching Newobj changes.
    /// </summary>
    public static IEnumerable<CodeInstruction> ReplaceConstructors(this IEnumerable<CodeInstruction> instructions, object original, object replacement)
    {
        foreach (CodeInstruction instruction in instructions)
        {
            if (instruction.opcode == OpCodes.Newobj && instruction.operand.Equals(original))
            {
                instruction.operand = replacement;
            }
            yield return instruction;
        }
    }

    public static IEnumerable<CodeInstruction> ReplaceCalls(this IEnumerable<CodeInstruction> instructions, object original, object replacement, bool forceCall = true)
    {
        foreach (CodeInstruction instruction in instructions)
        {
            if (instruction.opcode == OpCodes.Call || instruction.opcode == OpCodes.Callvirt)
            {
                if (instruction.operand.Equals(original))
                {
                    // A matched Callvirt becomes a plain Call; pass false to keep the original
                    // opcode.
                    if (forceCall)
                    {
                        instruction.opcode = OpCodes.Call;
                    }
                    instruction.operand = replacement;
                }
            }
            yield return instruction;
        }
    }

    public static CodeMatcher SearchCallAndAdvance(this CodeMatcher matcher, MethodInfo method)
    {
        return matcher.SearchForward((CodeInstruction i) => (i.opcode == OpCodes.Call || i.opcode == OpCodes.Callvirt) && i.operand.Equals(method)).Advance(1);
    }

    public static CodeMatcher SearchThisCallAndAdvance(this CodeMatcher matcher, MethodInfo method)
    {
        // Matches only Ldarg_0 directly followed by a Call, not a Callvirt, to method, and ends
        // one past that call.
        return matcher.MatchEndForward(new CodeMatch(OpCodes.Ldarg_0), new CodeMatch(OpCodes.Call, method)).Advance(1);
    }

    public static CodeMatcher InsertThisCall(this CodeMatcher matcher, System.Type type, string name, System.Type[]? parameters = null, System.Type[]? generics = null)
    {
        return matcher.InsertThisCall(AccessTools.Method(type, name, parameters, generics));
    }

    public static CodeMatcher InsertThisCall(this CodeMatcher matcher, MethodInfo method)
    {
        // Argument 0 is pushed before the call, so method must consume it; the matcher ends after
        // the inserted pair.
        return matcher.InsertAndAdvance(new CodeInstruction(OpCodes.Ldarg_0), new CodeInstruction(OpCodes.Call, method));
    }

    public static CodeInstruction BranchTruthy(ILGenerator generator, out Label target)
    {
        // The label is only defined here; the caller must attach it to the target instruction, and
        // the short form limits the jump to a signed byte offset.
        target = generator.DefineLabel();
        return new CodeInstruction(OpCodes.Brtrue_S, target);
    }

    public static CodeInstruction BranchFalsy(ILGenerator generator, out Label target)
    {
        target = generator.DefineLabel();
        return new CodeInstruction(OpCodes.Brfalse_S, target);
    }

    public static CodeInstruction CallClosure<T>(T closure) where T : Delegate
    {
        // A static method with no target needs no delegate instance, so it is called directly.
        if (closure.Method.IsStatic && closure.Target == null)
        {
            return new CodeInstruction(OpCodes.Call, closure.Method);
        }
        Type[] parameterTypes = closure.Method.GetParameters().Select((ParameterInfo x) => x.ParameterType).ToArray();
        DynamicMethodDefinition dmd = new DynamicMethodDefinition(closure.Method.Name, closure.Method.ReturnType, parameterTypes);
        ILGenerator il = dmd.GetILGenerator();
        Type type = closure.Target!.GetType();
        bool hasInstanceFields = type.GetFields().Any((FieldInfo x) => !x.IsStatic);
        if (closure.Target != null && hasInstanceFields)
        {
            // The current count is used as the key, so with keys 0 and 1 stored the next delegate
            // gets key 2.
            int count = State.closureCache.Count;
            State.closureCache[count] = closure;
            il.Emit(OpCodes.Ldsfld, AccessTools.Field(typeof(State), "closureCache"));
            il.Emit(OpCodes.Ldc_I4, count);
            il.Emit(OpCodes.Callvirt, AccessTools.PropertyGetter(typeof(Dictionary<int, Delegate>), "Item"));
        }
        else
        {
            if (closure.Target == null)
            {
                il.Emit(OpCodes.Ldnull);
            }
            else
            {
                // Without public instance fields, a new target is built with its parameterless
                // constructor and bound to the method through the delegate's (object, IntPtr)
                // constructor.
                il.Emit(OpCodes.Newobj, AccessTools.FirstConstructor(type, (ConstructorInfo x) => !x.IsStatic && x.GetParameters().Length == 0));
            }
            il.Emit(OpCodes.Ldftn, closure.Method);
            il.Emit(OpCodes.Newobj, AccessTools.Constructor(typeof(T), new Type[2]
            {
                    typeof(object),
                    typeof(IntPtr)
            }));
        }
        // The forwarder has the delegate method's parameters, excluding its target, and passes
        // each one through in order.
        for (int i = 0; i < parameterTypes.Length; i++)
        {
            il.Emit(OpCodes.Ldarg, i);
        }
        il.Emit(OpCodes.Callvirt, AccessTools.Method(typeof(T), "Invoke"));
        il.Emit(OpCodes.Ret);
        return new CodeInstruction(OpCodes.Call, dmd.Generate());
    }

    internal static class State
    {
        internal static readonly Dictionary<int, Delegate> closureCache = new Dictionary<int, Delegate>();
    }
}
