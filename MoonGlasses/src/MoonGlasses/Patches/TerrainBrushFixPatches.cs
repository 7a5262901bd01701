/*
 * Two Tokenizer postfixes decide what to do by reading the call stack. When Tokenize(Path) is
 * called from a method named Serialize and the result lacks SOURCE_TOKEN, it is added with an
 * empty value. When the first TryResolve method is called from GetSourcePath, SOURCE_TOKEN is
 * added to the resolved tokens.
 */
using HarmonyLib;
using LSCSharpCore;
using LSImport.Base;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace MoonGlasses.Patches
{
    [HarmonyPatch]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public class TerrainBrushFixPatches
    {
        [HarmonyPatch(typeof(Tokenizer), nameof(Tokenizer.Tokenize), typeof(Path))]
        [HarmonyPostfix]
        public static void Postfix(ref ITokenizeResult __result)
        {
            // Frame 0 is this postfix and frame 1 is the patched method, so frame 2 names the
            // caller. An extra frame between them changes which method is found.
            StackFrame? frame = new StackTrace().GetFrame(2);
            // The ContainsKey check keeps any existing source value and avoids adding the key
            // twice.
            if (frame?.GetMethod()?.Name == "Serialize" && !__result.TokenizedItems.ContainsKey(Tokenizer.SOURCE_TOKEN))
                __result.TokenizedItems.Add(Tokenizer.SOURCE_TOKEN, "");
        }

        [HarmonyPatch]
        private class TryResolvePatch
        {
            [SuppressMessage("ReSharper", "UnusedParameter.Local")]
            [SuppressMessage("ReSharper", "UnusedMember.Local")]
            [HarmonyTargetMethod]
            static MethodBase? TargetMethod()
            {
                // Patches only the first method named TryResolve; any other overload keeps its
                // original behaviour.
                return AccessToolsExtensions.FirstMethod(typeof(Tokenizer),
                    (MethodInfo x) => x.Name == "TryResolve");
            }

            [HarmonyPostfix]
            public static void Postfix(ref IResolveResult __result)
            {
                StackFrame? frame = new StackTrace().GetFrame(2);
                if (frame?.GetMethod()?.Name == "GetSourcePath")
                {
                    __result.ResolvedTokens.Add(Tokenizer.SOURCE_TOKEN);
                }
            }
        }
    }
}
