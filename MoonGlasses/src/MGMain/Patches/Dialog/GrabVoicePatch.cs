/*
 * Captures the speaker lists that a dialog text line receives and exposes them, wrapped for
 * display, to the voice tools. A Harmony prefix on MTextLine.SetRecordedSpeakers stores both
 * incoming collections in static fields, replacing those from any earlier call. The getters read
 * those fields later, so they return empty lists until the prefix has run at least once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using LSDialogPlugin;
using System.Windows.Forms;

public class MSpeakerWrapper
{
    public MSpeaker Speaker { get; set; }
    public string m_ID { get { return Speaker.m_ID; } }
    public string m_DisplayName { get { return Speaker.DisplayName; } }
    public override string ToString()
    {
        // Puts the display name first and the id in brackets; for example, DisplayName "Guard"
        // with m_ID "x1" gives "Guard (x1)".
        return m_DisplayName + " (" + m_ID + ")";
    }
}

namespace MoonGlasses.Patches.Dialog
{
    [HarmonyPatch]
    public static class GrabSpeakersInfoPatch
    {
        public static ICollection<MSpeaker> UnrecordedSpeakers;
        public static ICollection<MSpeaker> RecordedSpeakers;

        static MethodBase TargetMethod()
        {
            return AccessTools.Method(AccessTools.TypeByName("LSDialogPlugin.MTextLine"), "SetRecordedSpeakers");
        }

        public static ICollection<MSpeakerWrapper> GetUnrecordedSpeakers()
        {
            if (UnrecordedSpeakers == null)
            {
                return new List<MSpeakerWrapper>();
            }
            // Each call builds a new list of fresh wrappers, so callers can change the result
            // without touching the stored collection.
            return UnrecordedSpeakers.Select(s => new MSpeakerWrapper { Speaker = s }).ToList() as ICollection<MSpeakerWrapper>;
        }

        public static ICollection<MSpeakerWrapper> GetRecordedSpeakers()
        {
            if (RecordedSpeakers == null)
            {
                return new List<MSpeakerWrapper>();
            }
            return RecordedSpeakers.Select(s => new MSpeakerWrapper { Speaker = s }).ToList() as ICollection<MSpeakerWrapper>;
        }

        public static ICollection<MSpeakerWrapper> GetAllSpeakers()
        {
            // Unrecorded speakers come first, then recorded ones. No de-duplication is done, so a
            // speaker present in both lists appears twice.
            List<MSpeakerWrapper> speakers = new List<MSpeakerWrapper>();
            if (UnrecordedSpeakers != null)
            {
                speakers.AddRange(GetUnrecordedSpeakers());
            }
            if (RecordedSpeakers != null)
            {
                speakers.AddRange(GetRecordedSpeakers());
            }
            return speakers as ICollection<MSpeakerWrapper>;
        }

        [HarmonyPrefix]
        public static bool SetRecordedSpeakers_Prefix(ICollection<MSpeaker> recordedSpeakers, ICollection<MSpeaker> unrecordedSpeakers)
        {
            FileLog.Debug($"SetRecordedSpeakers_Prefix: {recordedSpeakers.Count}, {unrecordedSpeakers.Count}");
            UnrecordedSpeakers = unrecordedSpeakers;
            RecordedSpeakers = recordedSpeakers;
            // Returning true lets the original SetRecordedSpeakers run after the collections have
            // been captured.
            return true;
        }


    }
}
