/*
 * Registers a Harmony postfix on the emote selection view's InitializeComponent. The postfix
 * receives the view instance after its component setup has run.
 */
using System.Diagnostics.CodeAnalysis;
using HarmonyLib;
using TimelineEditor.MVVM.Views;

namespace MoonGlasses.Patches
{
    [HarmonyPatch(typeof(EmoteSelection))]
    public class TimelineEmoteSelectionPatch
    {
        [HarmonyPostfix]
        [HarmonyPatch("InitializeComponent")]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        static void InitializeComponentPostfix(EmoteSelection __instance)
        {
        }
    }
}
