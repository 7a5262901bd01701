/*
 * Extends the dialog editor's text-line control through Harmony. A transpiler on
 * MTextLine.InitializeComponent injects a call to PostInitialize, which adds 'Custom Handle' and
 * 'Add Voice' buttons to the control's bottom panel. Custom Handle stores a user-given
 * 37-character handle as StringHandle and writes it into the inner text as '$CustomHandle$' plus
 * the handle. A postfix on MTaggedTextLine's Text setter turns that prefix back into a
 * translated-string handle. Add Voice runs speaker and file dialogs, copies the voice and any
 * animation files into the active mod's English localization folders, and adds or updates the
 * matching entry in the speaker's soundbank metadata.
 */
using HarmonyLib;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;

using LSFrameworkPlugin;

using EditorFramework;

using LSDialogPlugin;

using AudioUtils;


namespace MoonGlasses.Patches.Dialog
{
    [HarmonyPatch]
    public static class MTaggedTextLinePatches
    {
        /// <summary>
        /// The type is looked up by name at runtime, and the patch targets the setter of its Text
        /// property, so the postfix runs after every assignment.
        /// </summary>
        static MethodBase TargetMethod()
        {
            Type type = AccessTools.TypeByName("LSDialogPlugin.MTaggedTextLine");
            return AccessTools.PropertySetter(type, "Text");
        }
        [HarmonyPostfix]
        public static void Postfix(object __instance)
        {
            // Any failure in the reflection steps below is swallowed, including a missing type,
            // field or property or a null value, and the text stays as it was set.
            try
            {
                var textProp = AccessTools.Property(__instance.GetType(), "Text");
                string text = (string)textProp.GetValue(__instance);
                // "$CustomHandle$" is 14 characters long, so Substring(14) keeps only what follows
                // it. For example, the prefix followed by a 37-character handle starting with 'h'
                // yields exactly that handle. This prefix matches the text written by
                // SetHandleButton_Click.
                if (text.StartsWith("$CustomHandle$"))
                {
                    string customHandle = text.Substring(14);
                    var translatedString = AccessTools.Field(__instance.GetType(), "m_TranslatedString");
                    object translatedStringValue = translatedString.GetValue(__instance);
                    // A new MTranslatedStringHandle is built from the custom handle and assigned
                    // to m_TranslatedString.Handle, so the line's translated string points at that
                    // handle.
                    Type mTranslatedStringType = AccessTools.TypeByName("MTranslatedStringHandle");
                    var constructor = AccessTools.Constructor(mTranslatedStringType, new Type[] { typeof(string) });
                    object instance = constructor.Invoke(new object[] { customHandle });
                    var hanlde = AccessTools.Property(translatedStringValue.GetType(), "Handle");
                    hanlde.SetValue(translatedStringValue, instance);
                }
            }catch{} // Ignore if not found 
        }
    }

    [HarmonyPatch]
    public static class MTextLinePatches
    {
        /// <summary>
        /// The Transpiler below rewrites this method, and its injected call to PostInitialize is
        /// what adds both buttons.
        /// </summary>
        static MethodBase TargetMethod()
        {
            return AccessTools.Method(AccessTools.TypeByName("LSDialogPlugin.MTextLine"), "InitializeComponent");
        }


        /// <summary>
        /// Opens SetCustomHandleDialog, prefilled with the current StringHandle. When the user
        /// enters a different valid handle, three updates follow: the StringHandle property,
        /// m_Text's Text set to the prefixed handle, and a TextUpdated notification.
        /// </summary>
        private static void SetHandleButton_Click(object sender, EventArgs e)
        {
            Button clickedButton = sender as Button;
            if (clickedButton == null) return;

            // The button lives in the bottom panel filled by PostInitialize, so its parent's
            // parent is taken to be the text-line control that owns StringHandle and m_Text.
            Control controlCollection = clickedButton.Parent; // Get the parent control
            Control self = controlCollection.Parent; // Get the grandparent control

            var prop = AccessTools.Property(self.GetType(), "StringHandle");
            string oldValue = prop.GetValue(self) as string;

            var fieldInfo = AccessTools.Field(self.GetType(), "m_Text");
            object fieldObject = fieldInfo.GetValue(self);
            var textProp = AccessTools.Property(fieldObject.GetType(), "Text");

            using SetCustomHandleDialog setCustomHandleDialog = new SetCustomHandleDialog();
            if (oldValue != null)
            {
                setCustomHandleDialog.SetText(oldValue);
            }
            setCustomHandleDialog.ShowDialog();
            // When the dialog is closed, get the text
            string result = setCustomHandleDialog.GetText();
            // An empty result or the unchanged handle returns without touching anything.
            if (string.IsNullOrEmpty(result) || result == oldValue)
            {
                return;
            }
            // Only the leading 'h' and the exact length of 37 are checked; the other characters
            // are not validated.
            if (result.StartsWith("h") && result.Length == 37)
            {
                prop.SetValue(self, result); // Set the string handle
                string fullResult = "$CustomHandle$" + result;
                // The '$CustomHandle$' prefix is what MTaggedTextLinePatches.Postfix looks for
                // when a tagged line's Text is set.
                textProp.SetValue(fieldObject, fullResult); // Set the text to the new handle
                var methodInfo = AccessTools.Method(self.GetType(), "raise_TextUpdated");
                // The control's raise_TextUpdated method is called by reflection with the control
                // itself as sender, so listeners see the new text.
                methodInfo.Invoke(self, new object[] { self, new EventArgs() }); // Invoke the TextUpdated event
            }
            else
            {
                MessageBox.Show("Invalid handle string. Must be 37 characters long and start with 'h'.");
            }
        }

        private static void AddAnimTemplates(string templatesPath, string fullModPath, string speakerId, string stringHandleValue)
        {
            string animationPath = Path.Combine(fullModPath.ToString(), "Localization/English/Animation");

            string facePath = Path.Combine(animationPath, "FaceFXActors");
            DirectoryInfo faceDir = new DirectoryInfo(facePath);

            if (!faceDir.Exists)
            {
                faceDir.Create();
            }

            string actorTemplatePath = Path.Combine(templatesPath, "{spk_id}.ffxactor");
            bool actorTemplateExists = File.Exists(actorTemplatePath);
            if (!actorTemplateExists)
            {
                MessageBox.Show("FaceFX Actor placeholder file not found.");
                return;
            }

            string boneTemplatePath = Path.Combine(templatesPath, "{spk_id}.ffxbones");
            bool boneTemplateExists = File.Exists(boneTemplatePath);
            if (!boneTemplateExists)
            {
                MessageBox.Show("FaceFX Bones placeholder file not found.");
                return;
            }

            string animTemplatePath = Path.Combine(templatesPath, "FX_v{spk_short_id}_{handle}.ffxanim");
            bool animTemplateExists = File.Exists(animTemplatePath);
            if (!animTemplateExists)
            {
                MessageBox.Show("FaceFX Animation placeholder file not found.");
                return;
            }

            string gr2TemplatePath = Path.Combine(templatesPath, "MC_v{spk_short_id}_{handle}.gr2");
            bool gr2TemplateExists = File.Exists(gr2TemplatePath);
            if (!gr2TemplateExists)
            {
                MessageBox.Show("GR2 placeholder file not found.");
                return;
            }

            // Speaker Template
            string actorDestPath = Path.Combine(facePath, speakerId + ".ffxactor");
            File.Copy(actorTemplatePath, actorDestPath, true);

            // Bone Template
            string boneDestPath = Path.Combine(facePath, speakerId + ".ffxbones");
            File.Copy(boneTemplatePath, boneDestPath, true);

            // Animation Template
            string animTemplateName = Path.GetFileName(animTemplatePath).Replace("{spk_short_id}", speakerId.Replace("-", "")).Replace("{handle}", stringHandleValue);
            string animDestPath = Path.Combine(animationPath, animTemplateName);
            File.Copy(animTemplatePath, animDestPath, true);

            // GR2 Template
            string gr2TemplateName = Path.GetFileName(gr2TemplatePath).Replace("{spk_short_id}", speakerId.Replace("-", "")).Replace("{handle}", stringHandleValue);
            string gr2DestPath = Path.Combine(animationPath, gr2TemplateName);
            File.Copy(gr2TemplatePath, gr2DestPath, true);
        }



        private static Dictionary<string, string> templatePaths = new Dictionary<string, string>
        {
            { "FFxAnim", "/Localization/English/Animation/FX_v{spk_short_id}_{handle}.ffxanim" },
            { "GR2", "/Localization/English/Animation/MC_v{spk_short_id}_{handle}.gr2" },
            { "Voice", "/Localization/English/Soundbanks/v{spk_short_id}_{handle}.wem" }
        };

        // Delegate method for the new button
        private static void AddVoiceButton_Click(object sender, EventArgs e)
        {
            // Runs a chain of checks and modal dialogs. Any cancel or failed check before the file
            // copies returns without writing anything.
            Button clickedButton = sender as Button;
            if (clickedButton == null) return;

            Control controlCollection = clickedButton.Parent; // Get the parent control
            // This relies on the same parent-of-parent layout as SetHandleButton_Click.
            Control self = controlCollection.Parent; // Get the grandparent control

            var prop = AccessTools.Property(self.GetType(), "StringHandle");
            // The metadata entry and the copied file names are keyed by this handle, so it must
            // meet the same 'h'-plus-37-characters rule used when a custom handle is set.
            string stringHandleValue = prop.GetValue(self) as string;

            // Validate input
            if (string.IsNullOrEmpty(stringHandleValue) || !stringHandleValue.StartsWith("h") || stringHandleValue.Length != 37)
            {
                MessageBox.Show("Invalid handle string. Must be 37 characters long and start with 'h'.");
                return;
            }

            // Get The list of speakers
            // From the static getter in GrabSpeakersInfoPatch
            var allSpeakers = GrabSpeakersInfoPatch.GetAllSpeakers();
            // The list holds whatever the GrabSpeakersInfoPatch prefix captured on the last
            // SetRecordedSpeakers call; before any such call it is empty and the flow stops here.
            if (allSpeakers == null || allSpeakers.Count == 0)
            {
                MessageBox.Show("No speakers available.");
                return;
            }


            using SelectSpeakerDialog speakerDialog = new SelectSpeakerDialog(allSpeakers);
            if (speakerDialog.ShowDialog() != DialogResult.OK)
                return;
            string speakerId = speakerDialog.GetSelectedSpeakerId(); // Get the selected speaker ID
            if (speakerId == null)
                return;
            if (speakerId.Length != 36 && !speakerId.Contains("-"))
            {
                MessageBox.Show("Invalid speaker id. Must be 36 characters long. Example: 5bc43df4-6274-4b73-baed-c7f5268b2fc7");
                return;
            }

            // The mod root is the game data path plus "Mods/" and the active mod folder name; for
            // example, a folder "MyMod" gives "<GameData>/Mods/MyMod". Every copy below lands
            // under this root.
            var modName = FrameworkPlugin.MModManager.GetActiveModFolder();
            LSCSharpCore.Path GameDataPath = new LSCSharpCore.Path(FrameworkClass.Instance.GameDataPath);
            string fullModPath = Path.Combine(GameDataPath.ToString(),"Mods/" + modName);
            // This dialog produces the SpeakerInfo used below: short id, soundbank metadata path
            // and default voice, GR2 and FaceFX file paths.
            using var speakerInfoDialog = new ConfigureSpeakerInfoDialog(fullModPath, speakerId);
            if (speakerInfoDialog.ShowDialog() != DialogResult.OK)
                return;

            var speakerInfo = speakerInfoDialog.GetSpeakerInfo();
            if (speakerInfo == null)
                return;

            FileLog.Debug("Speaker: " + speakerInfo.SpeakerId + ", " + speakerInfo.ShortId + ", " + speakerInfo.SoundBankPath);
            FileLog.Debug("Voice: " + speakerInfo.DefaultVoiceLinePath);
            FileLog.Debug("GR2: " + speakerInfo.DefaultGR2Path);
            FileLog.Debug("FaceFXAnim: " + speakerInfo.DefaultFaceFXAnimPath);

            using var voiceDialog = new AddVoiceDialog(speakerInfo);
            if (voiceDialog.ShowDialog() != DialogResult.OK)
                return;

            // A null path and a path to a file that does not exist are both rejected with the same
            // message.
            string metaPath = speakerInfo.SoundBankPath;
            if (metaPath == null)
            {
                MessageBox.Show("Speaker soundbank file not found.");
                return;
            }

            if (!File.Exists(metaPath))
            {
                MessageBox.Show("Speaker soundbank file not found.");
                return;
            }

            VoiceLineInfo voiceLineInfo = voiceDialog.GetVoiceLineInfo();
            if (voiceLineInfo == null)
            {
                MessageBox.Show("No voice line info.");
                return;
            }

            FileLog.Debug("VoiceLine: " + voiceLineInfo.VoiceLinePath + " | " + voiceLineInfo.GR2Path + " | " + voiceLineInfo.FaceFXAnimPath);

            // The voice file picked in the dialog wins; otherwise the speaker's default is used,
            // and if neither exists the flow stops.
            string srcVoicePath = voiceLineInfo.VoiceLinePath;
            if(srcVoicePath == null)
            {
                if(voiceLineInfo.SpeakerInfo.DefaultVoiceLinePath == null)
                {
                    MessageBox.Show("No Voice file selected.");
                    return;
                }
                srcVoicePath = voiceLineInfo.SpeakerInfo.DefaultVoiceLinePath;
            }

            // The extension check is case-sensitive, so a name ending in ".WEM" is rejected.
            if (!srcVoicePath.EndsWith(".wem"))
            {
                MessageBox.Show("Invalid voice file. Must be a WEM file: " + srcVoicePath);
                return;
            }


            // GR2 and FaceFX sources are optional. They fall back to the speaker defaults, and if
            // both the pick and the default are missing they stay null and are not copied.
            string srcGR2Path = voiceLineInfo.GR2Path;
            if (srcGR2Path == null)
            {
                if (voiceLineInfo.SpeakerInfo.DefaultGR2Path != null)
                {
                    srcGR2Path = voiceLineInfo.SpeakerInfo.DefaultGR2Path;
                }
            }
            string srcFaceFXAnimPath = voiceLineInfo.FaceFXAnimPath;
            if (srcFaceFXAnimPath == null) 
            {
                if (voiceLineInfo.SpeakerInfo.DefaultFaceFXAnimPath != null)
                {
                    srcFaceFXAnimPath = voiceLineInfo.SpeakerInfo.DefaultFaceFXAnimPath;
                }
            }

            // For example, ShortId "1a2b" with handle "h…" gives "v1a2b_h…". This name is used
            // both as the .wem file name under Soundbanks and as the Source of a new metadata
            // entry.
            string voiceHandle = "v" + speakerInfo.ShortId + "_" + stringHandleValue;

            string modVoicePath = Path.Combine(fullModPath, "Localization/English/Soundbanks/" + voiceHandle + ".wem");

            float duration = 0;

            // Duration comes from the WEM headers. A malformed file makes WemUtils throw here,
            // before any file is copied or metadata changed.
            duration = WemUtils.GetDuration(srcVoicePath);

            // A zero duration, as from an empty data chunk, is replaced by a fixed default length.
            if (duration == 0)
            {
                duration = 3.323f; // Default
            }

            string priority = voiceDialog.GetSelectedPriority();
            if (string.IsNullOrEmpty(priority))
            {
                priority = "P1_StoryDialog"; // Default
            }

            var metadata = new VoiceMetaData();
            metadata.Load(metaPath);
            // The speaker is matched by MapKey. If the soundbank already lists other speakers but
            // not this one, the flow stops. If it lists none, a new speaker entry with this id is
            // added.
            var voiceSpeaker = metadata.Speakers.Find(s => s.MapKey == speakerId);
            if (voiceSpeaker == null)
            {
                if (metadata.Speakers.Count > 0)
                {
                    MessageBox.Show("Speaker ID not found: " + speakerId);
                    return;
                }
                else
                {
                    voiceSpeaker = new VoiceSpeakerMetaData();
                    voiceSpeaker.MapKey = speakerId;
                    metadata.Speakers.Add(voiceSpeaker);
                }

            }
            if (voiceSpeaker.MapKey != speakerId)
            {
                MessageBox.Show("Speaker ID mismatch. Expected: " + speakerId + ", Found: " + voiceSpeaker.MapKey);
                return;
            }
            // A loaded speaker may have no entry list yet, so one is created before the lookups
            // below.
            if (voiceSpeaker.TextEntries == null)
            {
                voiceSpeaker.TextEntries = new List<VoiceTextMetaData>();
            }

            bool ret = false;
            // An existing entry for this handle needs confirmation: Yes marks an update in ret,
            // and No returns before any file is copied.
            if(voiceSpeaker.TextEntries.Any(t => t.MapKey == stringHandleValue))
            {
                DialogResult dialogResult = MessageBox.Show("Voice already exists for speaker: " + speakerId + " with handle: " + stringHandleValue + ". Rewrite?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dialogResult == DialogResult.Yes)
                {
                    ret = true;
                }
                else
                {
                    return;
                }
            }


            // Write Files
            File.Copy(srcVoicePath, modVoicePath, true);

            // By this point the voice file has already overwritten any earlier copy. The GR2 file
            // is copied to Animation/MC_v<ShortId>_<handle>.gr2 only when a source was resolved.
            if (srcGR2Path != null)
            {
                string modGR2Path = Path.Combine(fullModPath, "Localization/English/Animation/MC_v" + speakerInfo.ShortId + "_" + stringHandleValue + ".gr2");
                File.Copy(srcGR2Path, modGR2Path, true);
            }

            // The FaceFX animation goes to Animation/FX_v<ShortId>_<handle>.ffxanim, with the same
            // overwrite and only when a source exists.
            if (srcFaceFXAnimPath != null)
            {
                string modFaceFXAnimPath = Path.Combine(fullModPath, "Localization/English/Animation/FX_v" + speakerInfo.ShortId + "_" + stringHandleValue + ".ffxanim");
                File.Copy(srcFaceFXAnimPath, modFaceFXAnimPath, true);
            }

            // An update refreshes only Length and Priority, leaving the existing Codec and Source
            // as they were. If the entry or its value is missing, the flow stops without saving,
            // but the files copied above stay in place.
            if (ret)
            {
                var entry = voiceSpeaker.TextEntries.Find(t => t.MapKey == stringHandleValue);
                if (entry == null)
                {
                    MessageBox.Show("Voice for speaker: " + speakerId + " with handle: " + stringHandleValue + " not found.");
                    return;
                }
                var textEntry = entry.MapValue;
                if (textEntry == null)
                {
                    MessageBox.Show("Voice for speaker: " + speakerId + " with handle: " + stringHandleValue + " not found.");
                    return;
                }
                textEntry.Length = duration;
                textEntry.Priority = priority;
                metadata.Save(metaPath);
                MessageBox.Show("Voice for speaker: " + speakerId + " with handle: " + stringHandleValue + " updated.");
            }
            else
            {
                // A new entry gets the fixed codec "VORBIS" and a Source equal to the copied .wem
                // file name without its extension.
                var voiceTextMapValue = new VoiceTextMapValue()
                {
                    Codec = "VORBIS",
                    Length = duration,
                    Priority = priority,
                    Source = voiceHandle
                };
                voiceSpeaker.TextEntries.Add(new VoiceTextMetaData()
                {
                    MapKey = stringHandleValue,
                    MapValue = voiceTextMapValue
                });
                // The whole metadata object, including the new entry, is written back to the
                // soundbank path.
                metadata.Save(metaPath);
                MessageBox.Show($"Voice added to speaker: {speakerId} with handle: {stringHandleValue} successfully.\nCurrent Number of Voices: {voiceSpeaker.TextEntries.Count}");
            }
        }

        /// <summary>
        /// Runs from inside the rewritten InitializeComponent with the control instance as
        /// argument. It reads m_BottomPanel by reflection and appends the two buttons. If that
        /// field does not hold a FlowLayoutPanel, no buttons are added.
        /// </summary>
        static void PostInitialize(object instance)
        {
            var linkLabelField = AccessTools.Field(instance.GetType(), "m_LinkLabel");
            LinkLabel linkLabel = linkLabelField.GetValue(instance) as LinkLabel;

            var panelField = AccessTools.Field(instance.GetType(), "m_BottomPanel");
            // Get the bottom panel
            FlowLayoutPanel panel = panelField.GetValue(instance) as FlowLayoutPanel;
            if (panel == null) return;


            // Create button
            Button setHandleButton = new Button
            {
                Text = "Custom Handle",
                Size = new Size(100, 23),
                Location = new Point(0, 0)
            };
            // Both click handlers find the control through the button's Parent.Parent, so the
            // buttons must stay direct children of this panel. The FlowLayoutPanel positions them,
            // so the Location values set above are not where they end up.
            setHandleButton.Click += SetHandleButton_Click;
            panel.Controls.Add(setHandleButton);

            Button addVoiceButton = new Button
            {
                Text = "Add Voice",
                Size = new Size(100, 23),
                Location = new Point(0, 0)
            };
            addVoiceButton.Click += AddVoiceButton_Click;
            panel.Controls.Add(addVoiceButton);
        }

        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // The first call to a method named ResumeLayout is the anchor. If there is none,
            // FindIndex returns -1, the insert index becomes -3, and InsertRange throws.
            var code = new List<CodeInstruction>(instructions);

            // Find the `ResumeLayout` call
            var resumeLayoutIndex = code.FindIndex(ci => ci.opcode == OpCodes.Call && ci.operand is MethodInfo mi && mi.Name == "ResumeLayout");
            // Insert before ResumeLayout call
            int resumeLayoutIndexInsert = resumeLayoutIndex -2;
            // The two new instructions push argument 0, the control being initialized, and pass it
            // to PostInitialize. They are placed two instructions before the ResumeLayout call, so
            // the buttons are added before layout resumes.
            code.InsertRange(resumeLayoutIndexInsert, new[]
            {
                new CodeInstruction(OpCodes.Ldarg_0), // Load the instance
                new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(MTextLinePatches), nameof(PostInitialize))), // Call the PostInitialize method
            });

            // The rest of the original instructions are returned unchanged, apart from the two
            // inserted ones.
            return code.AsEnumerable();
        }
    }
}
