/*
 * Exercises the dialog editor patches through xUnit: opening dialogs found only in a .pak folder,
 * a text line's Custom Handle and Add Voice buttons, WEM durations and soundbank .lsf round trips,
 * the main form's layout and colours, and the local localization service's handle versions. Each
 * test applies its patch classes with TestSetup.Patch inside a using block, so they are removed
 * when the block ends. Modal forms are driven by queuing answers with Answers before the click
 * that opens them. The static helpers in DialogEditorTestFiles, imported with using static, write
 * source files, build small WEM files, render a soundbank as one string and chain the scripted
 * answers. Classes that touch the game data folder or the active mod set them in the constructor
 * and restore or delete them in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EditorFramework;
using HarmonyLib;
using LocaService;
using LocaService.Local;
using LSDialogPlugin;
using LSFrameworkPlugin;
using MoonGlasses.Patches.DarkMode;
using MoonGlasses.Patches.Dialog;
using MoonGlasses.Patches.Dialog.DialogEditor;
using MoonGlasses.Patches.Dialog.DialogEditor.UIDialogs;
using MoonGlasses.Patches.Dialog.Localization;
using UiLibrary.Styles;
using Xunit;
using static MoonGlasses.Tests.DialogEditorTestFiles;
using WemUtils = MoonGlasses.Utils.WemUtils;

namespace MoonGlasses.Tests
{
    /// <summary>M8: the dialog plugin opening dialogs that exist only in a .pak.</summary>
    public class DialogEditorOpenTests : IDisposable
    {
        /// <summary>
        /// A directory whose name ends in .pak. The test expects a dialog written inside it to be
        /// treated as packed and opened read-only.
        /// </summary>
        private readonly string pak = Path.Combine(TestSetup.GameData, "T5Dialogs.pak");
        /// <summary>
        /// A loose dialog in its own mod folder, outside the .pak directory. Dispose removes the
        /// whole T5Loose folder.
        /// </summary>
        private readonly string loose = Path.Combine(TestSetup.GameData, "Mods", "T5Loose", "Story", "Dialogs", "Loose.lsj");
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test starts with a fresh
        /// plugin and an empty editor list.
        /// </summary>
        private readonly DialogPlugin plugin = new();

        public DialogEditorOpenTests()
        {
            // The discard forces TestSetup.Addon to be evaluated before the configuration is
            // changed.
            _ = TestSetup.Addon;
            // Relative dialog paths passed to the plugin are looked up under this game data path.
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
            // The content "{}" is enough, because the tests check only the path and the read-only
            // flag of the opened dialog.
            Write(Path.Combine(pak, "Mods", "T5", "Story", "Dialogs", "Pak.lsj"), "{}");
            Write(loose, "{}");
        }

        /// <summary>
        /// Reads the plugin's private m_DialogInstances list by reflection. It is the live list, so
        /// Dispose can dispose every editor a test opened.
        /// </summary>
        private List<MMainDialogForm> Editors => (List<MMainDialogForm>)AccessTools.Field(typeof(DialogPlugin), "m_DialogInstances").GetValue(plugin);

        [Fact]
        public void PakOnlyDialogOpensReadOnlyOnceInAnEditor()
        {
            using (TestSetup.Patch(typeof(DialogPluginPatches)))
            {
                // Passes a path with surrounding spaces and no extension. The second call, with
                // the clean path plus .lsj, must land in the same editor, which Assert.Single
                // checks after the patch is removed.
                plugin.CreateOrSwitchToDialogEditor(" Mods/T5/Story/Dialogs/Pak ", false);
                plugin.CreateOrSwitchToDialogEditor("Mods/T5/Story/Dialogs/Pak.lsj", false);
            }

            var editor = Assert.Single(Editors);
            Assert.True(editor.Visible);
            // The stored path is expected trimmed, with the .lsj extension added.
            Assert.Equal("Mods/T5/Story/Dialogs/Pak.lsj", editor.ActiveDialog.FilePath);
            Assert.True(editor.ActiveDialog.ReadOnly);
        }

        [Fact]
        public void AlreadyOpenEditorIsReusedAndLooseDialogsAreLeftToTheToolkit()
        {
            // Invokes the private CreateDialogEditorInstance by reflection, so an editor already
            // holds the dialog before the patch is applied.
            var open = (MMainDialogForm)AccessTools.Method(typeof(DialogPlugin), "CreateDialogEditorInstance").Invoke(plugin, new object[] { false });
            // Opens the dialog under an upper-case, backslash path. The patched lookup must match
            // it to the forward-slash path below, so that no second editor is made.
            open.OpenDialog(new MDialog(@"MODS\T5\STORY\DIALOGS\PAK.LSJ", true));

            using (TestSetup.Patch(typeof(DialogPluginPatches)))
            {
                plugin.CreateOrSwitchToDialogEditor("Mods/T5/Story/Dialogs/Pak", false);
                // No editor is added, and the one made above is the one reused.
                Assert.Same(open, Assert.Single(Editors));

                // A loose file on disk and a path that exists nowhere. Each is expected to get its
                // own editor, not read-only.
                plugin.CreateOrSwitchToDialogEditor(loose, false);
                plugin.CreateOrSwitchToDialogEditor("Mods/T5/Story/Dialogs/Nowhere", false);
            }

            // Skip(1) passes over the reused editor. The remaining editors appear in the order of
            // the calls.
            Assert.Equal(new[] { (loose, false), ("Mods/T5/Story/Dialogs/Nowhere", false) },
                Editors.Skip(1).Select(e => (e.ActiveDialog.FilePath, e.ActiveDialog.ReadOnly)));
        }

        public void Dispose()
        {
            // The editors are disposed before their folders are deleted.
            Editors.ForEach(e => e.Dispose());
            Directory.Delete(pak, true);
            Directory.Delete(Path.Combine(TestSetup.GameData, "Mods", "T5Loose"), true);
        }
    }

    /// <summary>M9: the "Custom Handle" button of a dialog text line, and tagged lines taking that handle.</summary>
    public class DialogEditorCustomHandleTests
    {
        /// <summary>
        /// The handle that the Custom Handle dialog accepts as valid in these tests.
        /// </summary>
        private const string Handle = "h0123abcdg4567g89abgcdefg0123456789ab";

        [Fact]
        public void CustomHandleButtonSetsTheHandleAndTheTaggedLineTakesIt()
        {
            // Both patch classes are needed: MTextLinePatches adds the buttons, and
            // MTaggedTextLinePatches reads the tagged handle back.
            using (TestSetup.Patch(typeof(MTextLinePatches), typeof(MTaggedTextLinePatches)))
            {
                var line = new MTextLine();
                var updates = 0;
                // Counts TextUpdated events. Setting the handle must raise exactly one.
                line.TextUpdated += (_, _) => updates++;
                // Reads the private bottom panel. The patch is expected to add the two buttons in
                // this order.
                var panel = (FlowLayoutPanel)AccessTools.Field(typeof(MTextLine), "m_BottomPanel").GetValue(line);
                Assert.Equal(new[] { "Custom Handle", "Add Voice" }, panel.Controls.OfType<Button>().Select(b => b.Text));

                // The answer is queued before the click, because the click shows a modal form. The
                // step fills the form's only TextBox and presses OK.
                Answers(f => Type(f, Handle, "OK"));
                TestSetup.Click(line, "Custom Handle");

                Assert.Equal(Handle, line.StringHandle);
                // The handle reaches the text box as the "$CustomHandle$" prefix followed by the
                // handle, which is the form MTaggedTextLine reads.
                Assert.Equal("$CustomHandle$" + Handle, line.RichTextBox.Text);
                Assert.Equal(1, updates);

                var tagged = new MTaggedTextLine { Text = line.RichTextBox.Text };
                // A tagged line built from that text takes the handle at version 1.
                Assert.Equal((Handle, 1), (tagged.TranslatedString.Handle.Handle, tagged.TranslatedString.Handle.Version));

                // With a black fore colour, text set through SetHTMLText is still expected to come
                // out white. ToArgb is compared because Color equality also compares whether a
                // colour is a named one.
                line.RichTextBox.ForeColor = Color.Black;
                line.SetHTMLText("<b>Hi</b>");
                line.RichTextBox.SelectAll();
                Assert.Equal(Color.White.ToArgb(), line.RichTextBox.SelectionColor.ToArgb());
            }
        }

        [Fact]
        public void HandlesThatAreNotHAndThirtySixAreRefused()
        {
            using (TestSetup.Patch(typeof(MTextLinePatches), typeof(MTaggedTextLinePatches)))
            {
                // The line starts with a valid handle and the text "Before", so it can be seen
                // that refused answers leave both unchanged.
                var line = new MTextLine { StringHandle = Handle };
                line.SetHTMLText("Before");
                var messages = new List<string>();
                string offered = null;

                // "h0123" is too short. Its error box is recorded and dismissed with OK.
                Answers(f => Type(f, "h0123", "OK"), Ok(messages));
                TestSetup.Click(line, "Custom Handle");
                // Right length, but the first letter is 'x', so it is refused with the same
                // message.
                Answers(f => Type(f, "x" + Handle.Substring(1), "OK"), Ok(messages));
                TestSetup.Click(line, "Custom Handle");
                // Cancelled, so no validation message is shown. This is why only two messages are
                // expected below.
                Answers(f => Type(f, "h" + Handle, "Cancel"));
                TestSetup.Click(line, "Custom Handle");
                // The fourth opening reads what the box offers before pressing OK with it
                // unchanged. The line's text stays "Before" after this.
                Answers(f => { offered = f.Controls.OfType<TextBox>().Single().Text; TestSetup.Click(f, "OK"); });
                TestSetup.Click(line, "Custom Handle");

                Assert.Equal(Enumerable.Repeat("Invalid handle string. Must be 37 characters long and start with 'h'.", 2), messages);
                // The dialog offers the line's current handle.
                Assert.Equal(Handle, offered);
                Assert.Equal((Handle, "Before"), (line.StringHandle, line.RichTextBox.Text));

                // Text without the tag gives a tagged line with no handle at all.
                var plain = new MTaggedTextLine { Text = "Hello" };
                Assert.Null(plain.TranslatedString.Handle);
            }
        }

        /// <summary>
        /// Single throws unless the form has exactly one TextBox, so a change in the dialog's
        /// layout fails the test here.
        /// </summary>
        private static void Type(Form form, string text, string button)
        {
            form.Controls.OfType<TextBox>().Single().Text = text;
            TestSetup.Click(form, button);
        }
    }

    /// <summary>M10: the "Add Voice" button of a dialog text line, on a mod made for it.</summary>
    public class DialogEditorAddVoiceTests : IDisposable
    {
        /// <summary>
        /// SpeakerId is in GUID form. ShortId is the same value without dashes, which is the form
        /// used in file names.
        /// </summary>
        private const string SpeakerId = "5bc43df4-6274-4b73-baed-c7f5268b2fc7";
        private const string ShortId = "5bc43df462744b73baedc7f5268b2fc7";
        private const string Handle = "h11111111g2222g3333g4444g555555555555";
        /// <summary>
        /// The active mod before the test, put back in Dispose.
        /// </summary>
        private readonly MModule oldMod = FrameworkPlugin.MModManager.ActiveMod;
        /// <summary>
        /// Matches the Folder of the module made active in the constructor, so the add-voice output
        /// lands in this folder.
        /// </summary>
        private readonly string mod = Path.Combine(TestSetup.GameData, "Mods", "T5Voice");
        /// <summary>
        /// Source files for the flow are kept outside the game data folder.
        /// </summary>
        private readonly string sources = Path.Combine(TestSetup.Root, "T5Sources");
        private readonly List<string> messages = new();

        public DialogEditorAddVoiceTests()
        {
            _ = TestSetup.Addon;
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
            FrameworkPlugin.MModManager.ActiveMod = new MModule { Folder = "T5Voice" };
            Directory.CreateDirectory(mod);
            Directory.CreateDirectory(sources);
        }

        /// <summary>
        /// Voice files, animations and soundbanks are all checked under the mod's
        /// Localization/English folder.
        /// </summary>
        private string English(string path) => Path.Combine(mod, "Localization", "English", path);

        [Fact]
        public void AddVoiceAddsTheSoundbankEntryAndCopiesTheFilesThenRewritesAfterYes()
        {
            // 88200 data bytes at 44100 bytes per second make 2 seconds, the length expected in
            // the soundbank entry below.
            var wem = Wem(Path.Combine(sources, "line.wem"), 88200, 44100);
            var gr2 = Write(Path.Combine(sources, "face.gr2"), "gr2");
            var anim = Write(Path.Combine(sources, "face.ffxanim"), "anim");
            var speakers = new List<string>();
            var status = "";

            using (TestSetup.Patch(typeof(MTextLinePatches), typeof(GrabSpeakersInfoPatch)))
            {
                var line = Line(Handle);
                // The recorded speakers hold Narrator, and the other list holds Other. The speaker
                // combo lists Other first, so index 1 selects Narrator.
                line.SetRecordedSpeakers(new[] { new MSpeaker { m_ID = SpeakerId, DisplayName = "Narrator" } },
                    new[] { new MSpeaker { m_ID = "0a0a0a0a-0000-0000-0000-000000000000", DisplayName = "Other" } });
                // The steps answer, in turn, the speaker choice, the speaker info form (default
                // voice, GR2, FaceFX animation, then Create), the creation message, Next, the
                // priority choice and the result message.
                AddVoice(line,
                    f => { speakers.AddRange(Combo(f).Items.Cast<object>().Select(i => i.ToString())); Combo(f).SelectedIndex = 1; TestSetup.Click(f, "OK"); },
                    f => { Box(f, "tbDefaultVoiceLine").Text = wem; Box(f, "tbDefaultGR2").Text = gr2; Box(f, "tbDefaultFaceFXAnim").Text = anim; TestSetup.Click(f, "Create"); },
                    Ok(messages),
                    Press("Next"),
                    f => { Combo(f).SelectedItem = "P3_StoryDialog_AD"; TestSetup.Click(f, "OK"); },
                    Ok(messages));

                // Each speaker appears as its display name followed by its id in brackets.
                Assert.Equal(new[] { "Other (0a0a0a0a-0000-0000-0000-000000000000)", "Narrator (" + SpeakerId + ")" }, speakers);
                Assert.Equal(new[] { "Sound bank created successfully!",
                    $"Voice added to speaker: {SpeakerId} with handle: {Handle} successfully.\nCurrent Number of Voices: 1" }, messages);
                // The entry reads codec VORBIS, length 2, the chosen priority, and a source name
                // built from "v", ShortId and the handle.
                Assert.Equal($"{SpeakerId}: {Handle}=VORBIS/2/P3_StoryDialog_AD/v{ShortId}_{Handle}", Soundbank());
                // The voice file is copied byte for byte under Soundbanks.
                Assert.Equal(File.ReadAllBytes(wem), File.ReadAllBytes(English($"Soundbanks/v{ShortId}_{Handle}.wem")));
                // The animation files take the MC_ and FX_ prefixes in front of the same source
                // name.
                Assert.Equal("gr2", File.ReadAllText(English($"Animation/MC_v{ShortId}_{Handle}.gr2")));
                Assert.Equal("anim", File.ReadAllText(English($"Animation/FX_v{ShortId}_{Handle}.ffxanim")));

                // The user replaces the speaker's template voice, then adds the voice again for the same handle.
                Wem(English($"Animation/FaceFXActors/EDITOR_DEFAULTS/v{ShortId}_default.wem"), 22050, 44100);
                // Cleared so that only the second run's messages are compared.
                messages.Clear();
                // The second run has no Create step, because the soundbank already exists. It
                // reads the status box, picks P2_VoiceBark_AD, and answers Yes to the rewrite
                // question.
                AddVoice(line,
                    f => { Combo(f).SelectedIndex = 1; TestSetup.Click(f, "OK"); },
                    f => { status = Box(f, "tbSoundbankStatus").Text; TestSetup.Click(f, "Next"); },
                    f => { Combo(f).SelectedItem = "P2_VoiceBark_AD"; TestSetup.Click(f, "OK"); },
                    Click(messages, "Yes"),
                    Ok(messages));
            }

            // The status read in the second run counts the one voice added by the first.
            Assert.Equal("1 voices recorded", status);
            Assert.Equal(new[] { $"Voice already exists for speaker: {SpeakerId} with handle: {Handle}. Rewrite?",
                $"Voice for speaker: {SpeakerId} with handle: {Handle} updated." }, messages);
            // The entry is rewritten in place, not added. Its length is 0.5, which is 22050 /
            // 44100 from the replaced default voice.
            Assert.Equal($"{SpeakerId}: {Handle}=VORBIS/0.5/P2_VoiceBark_AD/v{ShortId}_{Handle}", Soundbank());
            // A Wem file without the extra chunk has a 44-byte header (RIFF 8, WAVE 4, fmt header
            // 8 plus 16, data header 8). So 22050 + 44 shows the replaced default was the file
            // copied.
            Assert.Equal(22050 + 44, new FileInfo(English($"Soundbanks/v{ShortId}_{Handle}.wem")).Length);
        }

        [Fact]
        public void AddVoiceChecksAnswerAsWritten()
        {
            // A speaker id with the right shape whose soundbank does not list it.
            var other = "0b0b0b0b-1111-1111-1111-111111111111";
            // Not a WEM file, so the add-voice dialog refuses it.
            var wav = Write(Path.Combine(sources, "line.wav"), "RIFF");
            // 4410 bytes at 44100 bytes per second make 0.1 seconds.
            var wem = Wem(Path.Combine(sources, "line.wem"), 4410, 44100);
            // A soundbank file named after the other speaker's id, whose only speaker is
            // SpeakerId. Adding a voice for that other speaker is expected to report "Speaker ID
            // not found".
            new VoiceMetaData { Speakers = { new VoiceSpeakerMetaData { MapKey = SpeakerId } } }
                .Save(Write(English("Soundbanks/0b0b0b0b111111111111111111111111.lsf"), ""));

            using (TestSetup.Patch(typeof(MTextLinePatches), typeof(GrabSpeakersInfoPatch)))
            {
                // The short handle is refused before any speaker is asked for.
                AddVoice(Line("h0123", new MSpeaker { m_ID = SpeakerId }), Ok(messages));
                // No recorded speakers: refused with "No speakers available."
                AddVoice(Line(Handle), Ok(messages));
                // A speaker id that is not 36 characters long is refused after the speaker choice
                // is confirmed.
                AddVoice(Line(Handle, new MSpeaker { m_ID = "narrator" }), Press("OK"), Ok(messages));
                // No voice file and no default: refused in the add-voice dialog (which Mono then closes with no result: nothing is added).
                var line = Line(Handle, new MSpeaker { m_ID = SpeakerId });
                // The first run creates the soundbank with empty fields, then presses OK in the
                // add-voice dialog with no voice file and no default.
                AddVoice(line, Press("OK"), Press("Create"), Ok(messages), Press("Next"), Press("OK"), Ok(messages));
                // The soundbank now exists, so there is no Create step. The browsed .wav file is
                // refused.
                AddVoice(line, Press("OK"), Press("Next"), f => Browse(f, wav), Ok(messages));
                // The WEM file is valid, but the speaker is missing from the soundbank that bears
                // its id.
                AddVoice(Line(Handle, new MSpeaker { m_ID = other }), Press("OK"), Press("Next"), f => Browse(f, wem), Ok(messages));

                // No voice file but a default one: Cancel on the placeholder warning keeps the dialog open.
                using var placeholder = new AddVoiceDialog(new SpeakerInfo(SpeakerId, new Dictionary<string, string> { ["SoundBank"] = "", ["DefaultVoiceLine"] = wem }));
                // The private selectedVoiceFile is cleared, so BtnOK_Click sees no file, while the
                // SpeakerInfo supplies a default voice line.
                AccessTools.Field(typeof(AddVoiceDialog), "selectedVoiceFile").SetValue(placeholder, null);
                Answers(Click(messages, "Cancel"));
                // The private handler is invoked by reflection with a null sender, as a click
                // would.
                AccessTools.Method(typeof(AddVoiceDialog), "BtnOK_Click").Invoke(placeholder, new object[] { null, EventArgs.Empty });
                // After Cancel, DialogResult None means the dialog was not closed.
                Assert.Equal(DialogResult.None, placeholder.DialogResult);
            }

            // The messages are listed in the order the runs above produced them.
            Assert.Equal(new[]
            {
                "Invalid handle string. Must be 37 characters long and start with 'h'.",
                "No speakers available.",
                "Invalid speaker id. Must be 36 characters long. Example: 5bc43df4-6274-4b73-baed-c7f5268b2fc7",
                "Sound bank created successfully!",
                "No Voice file selected. And the default is not set.",
                "Invalid voice file. Must be a WEM file: " + wav,
                "Speaker ID not found: " + other,
                "No Voice file selected. Placeholder sound will be used.",
            }, messages);
            // Create added the speaker with no entries, and no refused run added one.
            Assert.Equal(SpeakerId + ": ", Soundbank());
            // Only the prepared soundbank and the one created for SpeakerId exist. Sorting by name
            // makes the order stable.
            Assert.Equal(new[] { "0b0b0b0b111111111111111111111111.lsf", ShortId + ".lsf" },
                Directory.GetFiles(English("Soundbanks")).Select(Path.GetFileName).OrderBy(n => n));
        }

        /// <summary>
        /// Queues the answers first, because clicking Add Voice opens the first modal form
        /// synchronously.
        /// </summary>
        private static void AddVoice(MTextLine line, params Action<Form>[] steps)
        {
            Answers(steps);
            TestSetup.Click(line, "Add Voice");
        }

        /// <summary>
        /// Builds a line whose recorded speakers are the given ones, with an empty second speaker
        /// list.
        /// </summary>
        private static MTextLine Line(string handle, params MSpeaker[] recorded)
        {
            var line = new MTextLine { StringHandle = handle };
            line.SetRecordedSpeakers(recorded, new MSpeaker[0]);
            return line;
        }

        /// <summary>
        /// Loads SpeakerId's soundbank from the mod and renders it with Describe.
        /// </summary>
        private string Soundbank()
        {
            var meta = new VoiceMetaData();
            meta.Load(English($"Soundbanks/{ShortId}.lsf"));
            return Describe(meta);
        }

        /// <summary>
        /// Single makes the step fail unless the form has exactly one ComboBox.
        /// </summary>
        private static ComboBox Combo(Form form) => form.Controls.OfType<ComboBox>().Single();

        // The speaker info dialog's boxes; the browse buttons put the file the user picks there (their file dialogs are not opened here).
        private static TextBox Box(Form form, string field) => (TextBox)AccessTools.Field(form.GetType(), field).GetValue(form);

        // What the add-voice dialog's browse button keeps of the file the user picks.
        private static void Browse(Form form, string file)
        {
            AccessTools.Field(form.GetType(), "selectedVoiceFile").SetValue(form, file);
            // OK then checks the file set above as if it had been browsed.
            TestSetup.Click(form, "OK");
        }

        public void Dispose()
        {
            // The mod is restored before the folders are deleted.
            FrameworkPlugin.MModManager.ActiveMod = oldMod;
            Directory.Delete(mod, true);
            Directory.Delete(sources, true);
        }
    }

    /// <summary>The rules the Add Voice flow rests on: WEM durations and the speaker soundbank's .lsf tree.</summary>
    public class DialogEditorVoiceFileTests
    {
        [Fact]
        public void WemDurationIsDataSizeOverBytesPerSecondAndBadFilesAreRefused()
        {
            var dir = Directory.CreateDirectory(Path.Combine(TestSetup.Root, "T5Wem")).FullName;
            // 66150 / 44100 = 1.5 seconds. The extra chunk checks that a fmt chunk longer than 16
            // bytes and a JUNK chunk before data are both stepped over.
            Assert.Equal(1.5f, WemUtils.GetDuration(Wem(Path.Combine(dir, "a.wem"), 66150, 44100, extraChunk: true)));

            // A blank path throws ArgumentException, and a missing file throws
            // FileNotFoundException.
            Assert.Throws<ArgumentException>(() => WemUtils.GetDuration(" "));
            Assert.Throws<FileNotFoundException>(() => WemUtils.GetDuration(Path.Combine(dir, "missing.wem")));
            // Each content has one fault: the first id is not RIFF, the form type is not WAVE, or
            // the only chunk after WAVE is a 2-byte JUNK with no data.
            var bad = new Dictionary<string, string>
            {
                ["RIFX\0\0\0\0WAVE"] = "Invalid WEM file: Missing 'RIFF' header.",
                ["RIFF\0\0\0\0AVI "] = "Invalid WEM file: Missing 'WAVE' format.",
                ["RIFF\0\0\0\0WAVEJUNK\u0002\0\0\0ab"] = "Invalid WEM file: Missing 'data' chunk.",
            };
            foreach (var (content, message) in bad.Select(kv => (kv.Key, kv.Value)))
            {
                // Every case rewrites the same bad.wem. Write uses UTF-8 without a BOM, so each
                // character here is one byte.
                var file = Write(Path.Combine(dir, "bad.wem"), content);
                Assert.Equal(message, Assert.Throws<FormatException>(() => WemUtils.GetDuration(file)).Message);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SoundbankWithSeveralSpeakersAndEntriesReadsBackAsWritten()
        {
            // Builds an entry whose source is "v_" followed by the handle, so the rendered line
            // shows which entry is which.
            static VoiceTextMetaData Entry(string handle, float length, string priority) =>
                new() { MapKey = handle, MapValue = new VoiceTextMapValue { Codec = "VORBIS", Length = length, Priority = priority, Source = "v_" + handle } };
            // Three speakers, with one entry, none and two, so the round trip also covers an empty
            // speaker and several entries.
            var meta = new VoiceMetaData
            {
                Speakers =
                {
                    new VoiceSpeakerMetaData { MapKey = "s1", TextEntries = { Entry("h1", 1.25f, "P1_StoryDialog") } },
                    new VoiceSpeakerMetaData { MapKey = "s2" },
                    new VoiceSpeakerMetaData { MapKey = "s3", TextEntries = { Entry("h2", 3.323f, "P2_VoiceBark_AD"), Entry("h3", 0.1f, "P4_RepeatingDialog_AD") } },
                }
            };
            var file = Path.Combine(TestSetup.Root, "T5Soundbank.lsf");
            meta.Save(file);
            var back = new VoiceMetaData();
            back.Load(file);
            File.Delete(file);

            // The empty speaker renders as "s2: " followed by the separator. Lengths are printed
            // with the invariant culture.
            Assert.Equal("s1: h1=VORBIS/1.25/P1_StoryDialog/v_h1 | s2:  | s3: h2=VORBIS/3.323/P2_VoiceBark_AD/v_h2, h3=VORBIS/0.1/P4_RepeatingDialog_AD/v_h3",
                Describe(back));
        }
    }

    /// <summary>M11: the dialog editor's main form, laid out and coloured by its patch.</summary>
    public class DialogEditorMainFormTests
    {
        [Fact]
        public void TopPanelIsATableAndTabsAreFlatWithDarkPropertyColours()
        {
            // The form is disposed when the using ends, after the patch block has been opened.
            using (TestSetup.Patch(typeof(MMainDialogFormPatches)))
            using (var form = new MMainDialogForm())
            {
                // A local helper that reads the form's private fields by their names.
                T Field<T>(string name) => (T)AccessTools.Field(typeof(MMainDialogForm), name).GetValue(form);

                // The property tabs are expected to be a FlatTabControl without close buttons.
                Assert.False(Assert.IsType<FlatTabControl>(Field<TabControl>("m_PropertyTabs")).ShowTabCloseButton);
                // The top content is expected to be a TableLayoutPanel placed directly in the dock
                // panel.
                var content = Assert.IsType<TableLayoutPanel>(Field<Panel>("m_TopDialogContent"));
                Assert.Same(Field<MTopDialogDockPanel>("m_TopDialogDockPanel"), content.Parent);
                // TestSetup.All is searched, so these controls may sit at any depth inside the
                // table.
                foreach (var name in new[] { "m_lblWriter", "m_SpeakerList", "m_EditSpeakers", "m_Synopsis", "m_HowToTrigger", "m_DialogProperties2" })
                    Assert.Contains(Field<Control>(name), TestSetup.All(content));
                Assert.Equal(WinformsDarkMode.DarkModeOSColors.Control, Field<Control>("m_NodeProperties").BackColor);

                // CheckDefaultValue maps white to the dark control colour and yellow to the
                // bookmark colour, and leaves red unchanged. Select is lazy, so the invocations
                // run when Assert.Equal enumerates, while the form is still alive.
                var colours = new[] { Color.White, Color.Yellow, Color.Red }.Select(c =>
                {
                    var property = new VisualHint.SmartPropertyGrid.Property { BackColor = c };
                    AccessTools.Method(typeof(MMainDialogForm), "CheckDefaultValue").Invoke(form, new object[] { new VisualHint.SmartPropertyGrid.PropertyEnumerator(property) });
                    return property.BackColor;
                });
                Assert.Equal(new[] { WinformsDarkMode.DarkModeOSColors.Control, DarkStyle.Instance.RequiredModuleBookmarkColor, Color.Red }, colours);
            }
        }
    }

    /// <summary>M12: the local localization service giving new handle versions, then saving.</summary>
    public class DialogEditorLocalizationTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh service and context.
        /// </summary>
        private readonly LocalLocalizationService service = new();

        /// <summary>
        /// The service's private context, whose translation dictionaries are checked after each
        /// run.
        /// </summary>
        private LocalLocalizationContext Context => (LocalLocalizationContext)AccessTools.Field(typeof(LocalLocalizationService), "m_LocalLocalizationContext").GetValue(service);

        /// <summary>
        /// The content is set to "old" before the handle and only replaced after it. A string given
        /// content therefore counts as changed since its handle, and one without does not.
        /// </summary>
        private static MTranslatedString Existing(string handle, int version, string content = null)
        {
            var translated = new MTranslatedString { Content = "old" };
            translated.Handle = new MTranslatedStringHandle(handle, version);
            if (content != null)
                translated.Content = content;
            return translated;
        }

        /// <summary>
        /// The same order as Existing, applied to a tagged line's text.
        /// </summary>
        private static MTaggedTextLine Line(string handle, int version, string content = null)
        {
            var line = new MTaggedTextLine { Text = "old" };
            line.TranslatedString.Handle = new MTranslatedStringHandle(handle, version);
            if (content != null)
                line.Text = content;
            return line;
        }

        /// <summary>
        /// Each array becomes one tagged text of the node. The texts are set without notifications.
        /// </summary>
        private static MBaseTaggedNode Node(params MTaggedTextLine[][] texts)
        {
            var props = new MBaseTaggedNodeProperties();
            props.SetTaggedTextsNoNotify(texts.Select(lines => new MTaggedText { TextLines = lines.ToList() }).ToList());
            return new MBaseTaggedNode { Properties = props };
        }

        [Fact]
        public void SavingADialogGivesChangedLinesNewHandleVersions()
        {
            // A line with no handle, which must receive a new one at version 1.
            var added = new MTaggedTextLine { Text = "Hello" };
            // Changed after getting version 3, so it must move to version 4.
            var changed = Line("hchanged", 3, "Changed");
            var kept = Line("hkept", 1);
            // An advantage reason with content but no handle, which is expected to receive a
            // handle at version 1.
            var roll = new MActiveRollNodeProperties();
            roll.AdvantageReason.Content = "Advantage";
            var dialog = new MDialog("Mods/T5/Story/Dialogs/Loca.lsj", false);
            // Two changed lines of one tagged text: the text is renewed once, each line's version moves by one.
            // A node's other tagged texts stay with it.
            var node = Node(new[] { added, changed }, new[] { Line("hother", 2) });
            // Three nodes: the changed tagged node, an unchanged one, and an active roll node.
            dialog.Nodes.AddRange(new MDialogNode[] { node, Node(new[] { kept }), new MDialogNode { Properties = roll } });

            // The patch is applied only for this call. Wait blocks until the async localization
            // finishes.
            using (TestSetup.Patch(typeof(LocalLocalizationServicePatches)))
                ((IDialogLocalizationService)service).LocalizeDialogAsync(dialog).Wait();

            var handle = added.TranslatedString.Handle;
            // A new handle is 'h' followed by 36 characters drawn from 0-9, a-f and g.
            Assert.Matches("^h[0-9a-fg]{36}$", handle.Handle);
            Assert.Equal(1, handle.Version);
            Assert.Equal(("hchanged", 4), (changed.TranslatedString.Handle.Handle, changed.TranslatedString.Handle.Version));
            Assert.Equal(("hkept", 1), (kept.TranslatedString.Handle.Handle, kept.TranslatedString.Handle.Version));
            // The node keeps both of its tagged texts after being localized.
            Assert.Equal(2, ((MBaseTaggedNodeProperties)node.Properties).TaggedTexts.Count);
            Assert.Equal(1, roll.AdvantageReason.Handle.Version);
            // Only new and changed strings are written, keyed as handle;version. The untouched
            // "hother" and "hkept" lines are absent.
            Assert.Equal(new Dictionary<string, string>
            {
                [handle.Handle + ";1"] = "Hello",
                ["hchanged;4"] = "Changed",
                [roll.AdvantageReason.Handle.Handle + ";1"] = "Advantage",
            }, Context.SerializedTranslations);
        }

        [Fact]
        public void JournalStringsAndTagsAreVersionedOnlyWhenChangedAndSavedOnlyThen()
        {
            var journal = new[] { Existing("hjournal", 2, "New entry"), Existing("hsame", 5) };
            // The tag's display name has content but no handle, so it must receive one.
            var tag = new MTag();
            tag.DisplayNameString.Content = "Tag name";

            using (TestSetup.Patch(typeof(LocalLocalizationServicePatches)))
            {
                ((EoCPlugin.JournalDataModel.IJournalLocalizationService)service).LocalizeSync(journal);
                ((IFrameworkLocalizationService)service).LocalizeFlagsSync(new List<MFlagBase> { tag, new MFlagBase() });
                // Snapshot of what the first pass serialized.
                var saved = new Dictionary<string, string>(Context.SerializedTranslations);
                // A translation added directly to Translations. Since the second pass changes
                // nothing, it must not reach SerializedTranslations.
                Context.Translations["hunsaved;1"] = "x";
                ((EoCPlugin.JournalDataModel.IJournalLocalizationService)service).LocalizeSync(journal);
                ((IFrameworkLocalizationService)service).LocalizeFlagsSync(new List<MFlagBase> { tag });

                Assert.Equal(saved, Context.SerializedTranslations);
                // Across both passes "hjournal" moved only once, from 2 to 3, and "hsame" kept
                // version 5.
                Assert.Equal(new[] { ("hjournal", 3), ("hsame", 5) }, journal.Select(s => (s.Handle.Handle, s.Handle.Version)));
                Assert.Equal(new Dictionary<string, string> { ["hjournal;3"] = "New entry", [tag.DisplayNameString.Handle.Handle + ";1"] = "Tag name" }, saved);
                // The tooltip had no content, so it received no handle.
                Assert.Null(tag.TooltipString.Handle);
            }
        }
    }

    /// <summary>Files and dialog answers the dialog editor tests make.</summary>
    public static class DialogEditorTestFiles
    {
        /// <summary>
        /// Creates the folders first. UTF-8 without a BOM keeps the bytes equal to ASCII content.
        /// Returns the path so calls can be nested.
        /// </summary>
        public static string Write(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content, new UTF8Encoding(false));
            return path;
        }

        // A RIFF/WAVE file as Wwise writes it: a "fmt " chunk longer than 16 bytes, maybe another chunk, then "data".
        public static string Wem(string path, int dataSize, int bytesPerSecond, bool extraChunk = false)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var writer = new BinaryWriter(File.Create(path));
            // Writes a 4-byte ASCII chunk id and a 32-bit size. BinaryWriter writes the size
            // little-endian.
            void Chunk(string id, int size) { writer.Write(Encoding.ASCII.GetBytes(id)); writer.Write(size); }
            Chunk("RIFF", 0);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            // The fmt chunk size is 16, or 24 when extraChunk adds 8 padding bytes below.
            Chunk("fmt ", extraChunk ? 24 : 16);
            // Format tag 0xFFFF, 2 channels, sample rate, byte rate, block align 4 and 16 bits.
            // Two 16-bit channels make 4 bytes per frame, so the sample rate is the byte rate / 4:
            // 44100 gives 11025.
            writer.Write((ushort)0xFFFF);
            writer.Write((short)2);
            writer.Write(bytesPerSecond / 4);
            writer.Write(bytesPerSecond);
            writer.Write((short)4);
            writer.Write((short)16);
            // Fills the fmt chunk to 24 bytes, then adds a 4-byte JUNK chunk that must be stepped
            // over to reach data.
            if (extraChunk)
            {
                writer.Write(new byte[8]);
                Chunk("JUNK", 4);
                writer.Write(new byte[4]);
            }
            // The data chunk holds dataSize zero bytes. Without the extra chunk, the header before
            // them is 44 bytes.
            Chunk("data", dataSize);
            writer.Write(new byte[dataSize]);
            return path;
        }

        /// <summary>
        /// Speakers are joined with " | " and entries with ", ". The invariant culture prints 1.25
        /// with a dot on any machine.
        /// </summary>
        public static string Describe(VoiceMetaData meta) => string.Join(" | ", meta.Speakers.Select(s => s.MapKey + ": " + string.Join(", ",
            s.TextEntries.Select(t => $"{t.MapKey}={t.MapValue.Codec}/{t.MapValue.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)}/{t.MapValue.Priority}/{t.MapValue.Source}"))));

        /// <summary>Answers the next modal forms in turn, each step as a user would.</summary>
        public static void Answers(params Action<Form>[] steps)
        {
            // An empty list ends the recursion, and no handler is queued.
            if (steps.Length == 0)
                return;
            TestSetup.AnswerNextDialog(form =>
            {
                // The rest of the steps are queued before this step runs, because its click can
                // open the next modal form synchronously, which then finds its handler waiting.
                Answers(steps.Skip(1).ToArray());
                steps[0](form);
            });
        }

        /// <summary>Notes a message box's text, then clicks one of its buttons.</summary>
        public static Action<Form> Click(List<string> messages, string button) => form =>
        {
            // Reads the message box form's private msgbox_text field.
            messages.Add((string)AccessTools.Field(form.GetType(), "msgbox_text").GetValue(form));
            TestSetup.Click(form, button);
        };

        /// <summary>
        /// The usual answer to an information box: record its text and press OK.
        /// </summary>
        public static Action<Form> Ok(List<string> messages) => Click(messages, "OK");

        /// <summary>
        /// Clicks a button without recording anything.
        /// </summary>
        public static Action<Form> Press(string button) => form => TestSetup.Click(form, button);
    }
}
