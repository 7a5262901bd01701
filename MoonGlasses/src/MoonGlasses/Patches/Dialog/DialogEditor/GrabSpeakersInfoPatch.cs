/*
 * Records the speaker collections passed to MTextLine.SetRecordedSpeakers so other code can read
 * them later. The Harmony prefix stores both references in static fields and then lets the
 * original method run. GetAllSpeakers wraps each stored speaker in a new MSpeakerWrapper,
 * unrecorded ones first. The fields are shared by all MTextLine instances and hold only the most
 * recent call's collections.
 */
using HarmonyLib;
using LSCSharpCore.IO;
using LSDialogPlugin;
using LSFrameworkPlugin;
using LSFrameworkPluginCSharp;
using LSCSharpCore;
using AddonFramework;
using System;
using Guid = System.Guid;

namespace MoonGlasses.Patches.Dialog.DialogEditor;

[HarmonyPatch(typeof(MTextLine))]
public static class GrabSpeakersInfoPatch
{
    private static ICollection<MSpeaker>? UnrecordedSpeakers;
    private static ICollection<MSpeaker>? RecordedSpeakers;

    /// <summary>
    /// Returns an empty collection until the prefix has run, and a freshly built list on every call
    /// after that.
    /// </summary>
    private static ICollection<MSpeakerWrapper> GetUnrecordedSpeakers()
    {
        return UnrecordedSpeakers == null
            ? []
            : UnrecordedSpeakers.Select(s => new MSpeakerWrapper { Speaker = s }).ToList();
    }

    private static ICollection<MSpeakerWrapper> GetRecordedSpeakers()
    {
        return RecordedSpeakers == null
            ? []
            : RecordedSpeakers.Select(s => new MSpeakerWrapper { Speaker = s }).ToList();
    }

    public static ICollection<MSpeakerWrapper> GetAllSpeakers()
    {
        var all = new List<MSpeakerWrapper>();
        all.AddRange(GetUnrecordedSpeakers());
        all.AddRange(GetRecordedSpeakers());
        return all;
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(MTextLine.SetRecordedSpeakers))]
    public static bool SetRecordedSpeakers_Prefix(ICollection<MSpeaker> recordedSpeakers,
        ICollection<MSpeaker> unrecordedSpeakers)
    {
        UnrecordedSpeakers = unrecordedSpeakers;
        RecordedSpeakers = recordedSpeakers;
        // Returning true lets the original SetRecordedSpeakers run after the values are captured.
        return true;
    }
}
