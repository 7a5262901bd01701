/*
 * Adds voice and custom-handle tools to the dialog editor's text-line control through Harmony
 * patches. A transpiler splices a call to PostInitialize into InitializeComponent, which adds two
 * buttons to the control's bottom panel, and a postfix on SetHTMLText repaints the text white
 * after every update. The Custom Handle button replaces the line's StringHandle after a shape
 * check. The Add Voice button runs three dialogs in turn (speaker, speaker info, files). It then
 * copies the chosen WEM and optional GR2/FaceFX files into the active mod's Localization folders
 * and adds or updates the handle's entry in the speaker's soundbank metadata file.
 */
using HarmonyLib;
using MoonGlasses.Patches.Dialog.DialogEditor.UIDialogs;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoonGlasses.Patches.Dialog.DialogEditor
{
    /// <summary>
    /// Contains all the patches required for <see cref="LSDialogPlugin.MTextLine"/>
    /// </summary>
    [HarmonyPatch(typeof(LSDialogPlugin.MTextLine))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class MTextLinePatches
    {
        // Implement custom handle logic instead of just html encoded text

        public static readonly string CustomDialogPrefix = "$CustomHandle$"; // internal prefix for custom handle mods

        /// <summary>
        /// MatchStartForward leaves the matcher on the first ResumeLayout(false) call, and Insert
        /// places `this` plus the PostInitialize call before it, so the new buttons join the panel
        /// while layout is still suspended.
        /// </summary>
        [HarmonyTranspiler]
        [HarmonyPatch("InitializeComponent")]
        static IEnumerable<CodeInstruction> InitializeComponent_Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var matcher = new CodeMatcher(instructions);


            return matcher
                .MatchStartForward(
                    CodeMatch.Calls((System.Windows.Forms.Control c) => c.ResumeLayout(false))
                    )
                .Insert(
                    CodeInstruction.LoadArgument(0),
                    CodeInstruction.Call((LSDialogPlugin.MTextLine obj) => PostInitialize(obj))
                )
                .InstructionEnumeration();
        }

        /// <summary>
        /// Both click handlers reach the MTextLine through btn.Parent.Parent, so the buttons must
        /// stay direct children of m_BottomPanel, and that panel a direct child of the text line;
        /// otherwise the handlers return without doing anything.
        /// </summary>
        static void PostInitialize(LSDialogPlugin.MTextLine instance)
        {
            FlowLayoutPanel bottomPanel = instance.m_BottomPanel();
            // Uses the dark-style selected-text colour for text typed later; SetHTMLText_Postfix
            // separately forces loaded text to white.
            instance.RichTextBox.ForeColor = UiLibrary.Styles.DarkStyle.Instance.SelectedTextForeColor;

            // Custom Handle button
            var btn = new Button
            {
                Text = "Custom Handle",
                Size = new System.Drawing.Size(100, 23),
                Dock = DockStyle.Left,
            };
            btn.Dock = DockStyle.Left;
            btn.Click += SetHandleButton_Click;
            bottomPanel.Controls.Add(btn);
            // Add Voice button
            var vbtn = new Button
            {
                Text = "Add Voice",
                Size = new System.Drawing.Size(100, 23),
                Dock = DockStyle.Left,
            };
            vbtn.Click += AddVoiceButton_Click;
            bottomPanel.Controls.Add(vbtn);
        }

        /// <summary>
        /// Runs after every SetHTMLText call, so any colour the HTML conversion applied is
        /// overwritten each time.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(LSDialogPlugin.MTextLine.SetHTMLText))]
        static void SetHTMLText_Postfix(LSDialogPlugin.MTextLine __instance)
        {
            // Sometimes the text is colored black (Might be a devil thing, no idea why)
            // This is a workaround to set the color to white
            var box = __instance.RichTextBox;

            box.SelectAll();
            box.SelectionColor = System.Drawing.Color.White;
            // Collapses the selection to a caret at the end so the recoloured text is not left
            // highlighted.
            box.Select(box.TextLength, 0); // Deselect all text
            // Without this, the recolour would sit on the undo stack and an undo could bring the
            // old colours back.
            box.ClearUndo();
        }

        /// <summary>
        /// Keyed by file kind; the placeholders match the names built inline in
        /// AddVoiceButton_Click, e.g. short id 12 and handle hX gives v12_hX.wem in Soundbanks.
        /// </summary>
        static readonly Dictionary<string, string> templatePaths = new Dictionary<string, string>
        {
            { "FFxAnim", "/Localization/English/Animation/FX_v{spk_short_id}_{handle}.ffxanim" },
            { "GR2", "/Localization/English/Animation/MC_v{spk_short_id}_{handle}.gr2" },
            { "Voice", "/Localization/English/Soundbanks/v{spk_short_id}_{handle}.wem" }
        };

        private static void SetHandleButton_Click(object sender, EventArgs e)
        {
            if (!(sender is Button btn)) return;
            if (!(btn.Parent.Parent is LSDialogPlugin.MTextLine textLine)) return;

            // A null handle leaves the dialog's text box at its initial value.
            var handleString = textLine.StringHandle;
            using var dlg = new SetCustomHandleDialog();
            if (handleString != null)
            {
                dlg.SetText(handleString);
            }
            // The dialog's result is not checked; only the text it returns decides what happens
            // next.
            dlg.ShowDialog();
            var str = dlg.GetText();
            // An empty string or an unchanged handle ends the click with no message.
            if (str.Length == 0 || str == handleString)
                return;

            // Only the first character and the length are checked, e.g. "h" followed by a
            // 36-character GUID gives 37 and passes.
            if (str.StartsWith("h") && str.Length == 37)
            {
                textLine.StringHandle = str;

                // The visible text becomes the prefix plus the handle, e.g. "$CustomHandle$h…",
                // and raising TextUpdated lets the editor's listeners pick up the new value.
                textLine.RichTextBox.Text = CustomDialogPrefix + str;
                textLine.raise_TextUpdated(textLine, EventArgs.Empty);
            }
            else 
                MessageBox.Show("Invalid handle string. Must be 37 characters long and start with 'h'.");

        }

        private static void AddVoiceButton_Click(object sender, EventArgs e)
        {
            if (!(sender is Button btn)) return;
            if (!(btn.Parent.Parent is LSDialogPlugin.MTextLine textLine)) return;

            var stringHandleValue = textLine.StringHandle;

            // Same shape rule as the Custom Handle button; a line with no handle cannot take a
            // voice.
            if (stringHandleValue == null || !stringHandleValue.StartsWith("h") || stringHandleValue.Length != 37)
            {
                MessageBox.Show("Invalid handle string. Must be 37 characters long and start with 'h'.");
                return;
            }

            var allSpeakers = GrabSpeakersInfoPatch.GetAllSpeakers();
            if (allSpeakers.Count == 0)
            {
                MessageBox.Show("No speakers available.");
                return;
            }
            using var speakerSelectDlg = new SelectSpeakerDialog(allSpeakers);
            if (speakerSelectDlg.ShowDialog() != DialogResult.OK)
                return;

            var speakerId = speakerSelectDlg.GetSelectedSpeakerId();
            if (speakerId == null)
                return;

            // The id is refused only when it both differs from 36 characters and has no '-', so
            // any id containing a dash passes this check.
            if (speakerId.Length != 36 && !speakerId.Contains("-"))
            {
                MessageBox.Show("Invalid speaker id. Must be 36 characters long. Example: 5bc43df4-6274-4b73-baed-c7f5268b2fc7");
                return;
            }

            var modName = LSFrameworkPlugin.FrameworkPlugin.MModManager.GetActiveModFolder();
            // The mod root is GameDataPath joined with "Mods/<active mod folder>"; every copy
            // destination below is built under it.
            var modBasePath = LSCSharpCore.Path.Combine(new LSCSharpCore.Path(EditorFramework.FrameworkClass.Instance.GameDataPath).ToString(), "Mods/" + modName);
            using var speakerInfoDlg = new ConfigureSpeakerInfoDialog(modBasePath, speakerId);
            if (speakerInfoDlg.ShowDialog() != DialogResult.OK)
                return;

            var speakerInfo = speakerInfoDlg.GetSpeakerInfo();

            // Show files selector dialog
            using var addVoiceDlg = new AddVoiceDialog(speakerInfo);
            if (addVoiceDlg.ShowDialog() != DialogResult.OK)
                return;

            string outSoundBankPath = speakerInfo.SoundBankPath;
            // The soundbank file must already exist, because the metadata is loaded from it and
            // saved back to it.
            if (!LSCSharpCore.IO.File.Exists(outSoundBankPath))
            {
                MessageBox.Show("Speaker soundbank file not found.");
                return;
            }

            var voiceLineInfo = addVoiceDlg.GetVoiceLineInfo();
            string voicePath = voiceLineInfo.VoiceLinePath;
            // An empty voice path falls back to the speaker's default, and the click is abandoned
            // only when that default is null too.
            if (voicePath == "")
            {
                if(voiceLineInfo.SpeakerInfo.DefaultVoiceLinePath == null)
                {
                    MessageBox.Show("No Voice file selected.");
                    return;
                }
                voicePath = voiceLineInfo.SpeakerInfo.DefaultVoiceLinePath;
            }
            // The check is case-sensitive, so a file ending in ".WEM" is refused.
            if(!voicePath.EndsWith(".wem"))
            {
                MessageBox.Show($"Invalid voice file. Must be a WEM file: {voicePath}");
                return;
            }

            // GR2 and FaceFX paths are optional; when neither a choice nor a default exists they
            // stay null and are not copied.
            string? gr2Path = voiceLineInfo.GR2Path;
            if(gr2Path == null && voiceLineInfo.SpeakerInfo.DefaultGR2Path != null)
            {
                gr2Path = voiceLineInfo.SpeakerInfo.DefaultGR2Path;
            }
            string? animPath = voiceLineInfo.FaceFXAnimPath;
            if(animPath == null && voiceLineInfo.SpeakerInfo.DefaultFaceFXAnimPath != null)
            {
                animPath = voiceLineInfo.SpeakerInfo.DefaultFaceFXAnimPath;
            }

            // For example, short id 12 and handle hX give v12_hX, stored as Soundbanks/v12_hX.wem
            // and recorded as the entry's Source.
            var voiceHandle = $"v{speakerInfo.ShortId}_{stringHandleValue}";
            var destVoicePath = LSCSharpCore.Path.Combine(modBasePath, $"Localization/English/Soundbanks/{voiceHandle}.wem");

            var duration = Utils.WemUtils.GetDuration(voicePath);
            // A reported duration of 0 is replaced by a fixed 3.323 seconds.
            if(duration == 0)
            {
                duration = 3.323f;
            }

            string? priority = addVoiceDlg.GetSelectedPriority();
            if(string.IsNullOrEmpty(priority))
            {
                priority = "P1_StoryDialog"; // Default value
            }

            VoiceMetaData meta = new VoiceMetaData();
            meta.Load(outSoundBankPath);
            // Speakers are matched by MapKey against the chosen speaker id.
            var speaker = meta.Speakers.Find(s => s.MapKey == speakerId);
            if(speaker == null)
            {
                // A speaker is created only when the metadata lists no speakers at all; a file
                // that already names other speakers is refused.
                if(meta.Speakers.Count > 0)
                {
                    MessageBox.Show($"Speaker ID not found: {speakerId}");
                    return;
                }
                speaker = new VoiceSpeakerMetaData()
                {
                    MapKey = speakerId
                };
                meta.Speakers.Add(speaker);
            }

            if (speaker.MapKey != speakerId)
            {
                MessageBox.Show($"Speaker ID mismatch. Expected: {speakerId}, Found: {speaker.MapKey}");
                return;
            }
            bool replaceEntry = false;
            // An existing entry for this handle needs a Yes before anything is written; the flag
            // then sends the flow to the update branch.
            if (speaker.TextEntries.Any(t => t.MapKey == stringHandleValue))
            {
                if(MessageBox.Show($"Voice already exists for speaker: {speakerId} with handle: {stringHandleValue}. Rewrite?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
                replaceEntry = true;
            }

            // Files are copied with overwrite before the metadata changes, so if the update branch
            // aborts later, the copied files stay in place.
            LSCSharpCore.IO.File.Copy(voicePath, destVoicePath, true);
            if(gr2Path != null)
            {
                string destGR2Path = LSCSharpCore.Path.Combine(modBasePath, $"Localization/English/Animation/MC_v{speakerInfo.ShortId}_{stringHandleValue}.gr2");
                LSCSharpCore.IO.File.Copy(gr2Path, destGR2Path, true);
            }
            if(animPath != null)
            {
                string destAnimPath = LSCSharpCore.Path.Combine(modBasePath, $"Localization/English/Animation/FX_v{speakerInfo.ShortId}_{stringHandleValue}.ffxanim");
                LSCSharpCore.IO.File.Copy(animPath, destAnimPath, true);
            }

            // Replacing changes only Length and Priority; the entry's Codec and Source keep their
            // earlier values.
            if (replaceEntry)
            {
                var voiceEntry = speaker.TextEntries.Find(t => t.MapKey == stringHandleValue);
                if(voiceEntry == null)
                {
                    MessageBox.Show($"Voice for speaker: {speakerId} with handle: {stringHandleValue} not found.");
                    return;
                }
                var val = voiceEntry.MapValue;
                if(val == null)
                {
                    MessageBox.Show($"Voice for speaker: {speakerId} with handle: {stringHandleValue} not found.");
                    return;
                }
                val.Length = duration;
                val.Priority = priority;
                meta.Save(outSoundBankPath);
                MessageBox.Show($"Voice for speaker: {speakerId} with handle: {stringHandleValue} updated.");
                return;
            }

            // A new entry always records the VORBIS codec and the voice handle as its source.
            VoiceTextMapValue metaValue = new VoiceTextMapValue
            {
                Codec = "VORBIS",
                Length = duration,
                Priority = priority,
                Source = voiceHandle
            };

            speaker.TextEntries.Add(new VoiceTextMetaData()
            {
                MapKey = stringHandleValue,
                MapValue = metaValue
            });
            meta.Save(outSoundBankPath);

            // The count shown includes the entry just added.
            MessageBox.Show($"Voice added to speaker: {speakerId} with handle: {stringHandleValue} successfully.\nCurrent Number of Voices: {speaker.TextEntries.Count}");
        }
    }
}
