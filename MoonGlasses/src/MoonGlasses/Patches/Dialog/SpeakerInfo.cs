/*
 * Immutable records for voice data. SpeakerInfo is built from a speaker id and a map of named
 * asset paths, and VoiceLineInfo ties one voice line's paths to its speaker.
 */
using HarmonyLib;
using System.Collections.Generic;

namespace MoonGlasses.Patches.Dialog {
    public class SpeakerInfo {
        public string SpeakerId { get; private set; }
        public string ShortId { get; private set; }
        public string SoundBankPath { get; private set; }
        public string FaceFXActorPath { get; private set; }
        public string FaceFXBonesPath { get; private set; }
        public string DefaultGR2Path { get; private set; }
        public string DefaultVoiceLinePath { get; private set; }
        public string DefaultFaceFXAnimPath { get; private set; }

        /// <summary>
        /// "SoundBank" is the only required key; the indexer throws if it is absent. Every other
        /// path is optional and stays null when its key is missing.
        /// </summary>
        public SpeakerInfo(string speakerId, Dictionary<string, string> pathMap) {
            SpeakerId = speakerId;
            ShortId = GenerateShortId(speakerId);
            SoundBankPath = pathMap["SoundBank"];
            FaceFXActorPath = pathMap.ContainsKey("FaceFXActor") ? pathMap["FaceFXActor"] : null;
            FaceFXBonesPath = pathMap.ContainsKey("FaceFXBones") ? pathMap["FaceFXBones"] : null;
            DefaultGR2Path = pathMap.ContainsKey("DefaultGR2") ? pathMap["DefaultGR2"] : null;
            DefaultVoiceLinePath = pathMap.ContainsKey("DefaultVoiceLine") ? pathMap["DefaultVoiceLine"] : null;
            DefaultFaceFXAnimPath = pathMap.ContainsKey("DefaultFaceFXAnim") ? pathMap["DefaultFaceFXAnim"] : null;
        }

        /// <summary>
        /// Strips every hyphen, so "ab-cd-ef" gives "abcdef". An id without hyphens is returned
        /// unchanged.
        /// </summary>
        private string GenerateShortId(string speakerId) {
            return speakerId.Replace("-", "");
        }
    }

    /// <summary>
    /// Pairs a speaker with the paths of one voice line. The constructor checks none of its
    /// arguments, so any of them may be null.
    /// </summary>
    public class VoiceLineInfo {
        public SpeakerInfo SpeakerInfo { get; private set; }
        public string VoiceLinePath { get; private set; }
        public string GR2Path { get; private set; }
        public string FaceFXAnimPath { get; private set; }
        public VoiceLineInfo(SpeakerInfo speakerInfo, string voiceLinePath, string gr2Path, string faceFXAnimPath) {
            SpeakerInfo = speakerInfo;
            VoiceLinePath = voiceLinePath;
            GR2Path = gr2Path;
            FaceFXAnimPath = faceFXAnimPath;
        }
    }
}
