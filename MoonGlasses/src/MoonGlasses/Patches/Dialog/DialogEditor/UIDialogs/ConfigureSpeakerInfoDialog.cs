/*
 * Builds a fixed-size modal form for one speaker of the active mod, where the user checks whether
 * the speaker's soundbank exists and picks optional FaceFX actor, FaceFX bones, default GR2,
 * default voice line and default FaceFX animation files. The constructor sets fixed target paths
 * from the mod path and speaker id, and InitializeDialog sets the text boxes and buttons from what
 * exists on disk. Browse handlers only put a chosen path into a text box. Create or Next copies
 * the files to the targets, and the X buttons delete targets. GetSpeakerInfo reports the targets
 * whose files exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AddonFramework;
using MoonGlasses.Patches.DarkMode;

namespace MoonGlasses.Patches.Dialog.DialogEditor.UIDialogs
{
    public sealed class ConfigureSpeakerInfoDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Inputs and derived target paths, all set once in the constructor; every copy, delete and
        /// save in this form writes to one of these fixed locations.
        /// </summary>
        private readonly string activeModPath;
        private readonly string speakerId;
        private readonly string soundBankPath;
        private readonly string faceFxActorPath;
        private readonly string faceFxBonesPath;
        private readonly string defaultGR2Path;
        private readonly string defaultVoiceLinePath;
        private readonly string defaultFaceFXAnimPath;

        /// <summary>
        /// The path boxes are read-only, so only Browse handlers, Clean handlers and
        /// InitializeDialog change their text. A box holds either a full source path picked with
        /// Browse or the bare file name of a target that already exists.
        /// </summary>
        private System.Windows.Forms.TextBox tbSoundbankStatus;
        private System.Windows.Forms.TextBox tbFaceFXActor;
        private System.Windows.Forms.Button btnBrowseFaceFXActor;
        private System.Windows.Forms.TextBox tbFaceFXBones;
        private System.Windows.Forms.Button btnBrowseFaceFXBones;
        private System.Windows.Forms.TextBox tbDefaultGR2;
        private System.Windows.Forms.Button btnBrowseDefaultGR2;
        private System.Windows.Forms.TextBox tbDefaultVoiceLine;
        private System.Windows.Forms.Button btnBrowseDefaultVoiceLine;
        private System.Windows.Forms.TextBox tbDefaultFaceFXAnim;
        private System.Windows.Forms.Button btnBrowseDefaultFaceFXAnim;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnNext;

        /// <summary>
        /// X buttons delete the matching target file; each is shown only while that file exists.
        /// </summary>
        private System.Windows.Forms.Button btnCleanFaceFXActor;
        private System.Windows.Forms.Button btnCleanFaceFXBones;
        private System.Windows.Forms.Button btnCleanGR2;
        private System.Windows.Forms.Button btnCleanVoiceLine;
        private System.Windows.Forms.Button btnCleanFaceFXAnim;

        /// <summary>
        /// Derives all target paths, builds the controls at fixed pixel positions and wires their
        /// handlers, then calls InitializeDialog last, because it sets the text and visibility of
        /// the controls created here.
        /// </summary>
        public ConfigureSpeakerInfoDialog(string activeModPath, string speakerId)
        {
            this.activeModPath = activeModPath;
            this.speakerId = speakerId;

            // Construct the paths
            string speakerGuidWithoutDashes = speakerId.Replace("-", "");
            // The soundbank and EDITOR_DEFAULTS files use the id with dashes removed, while the
            // actor and bones files keep the id as given. For an id ab-12 this gives
            // Soundbanks\ab12.lsf, FaceFXActors\ab-12.ffxactor and
            // EDITOR_DEFAULTS\MC_vab12_default.gr2.
            soundBankPath = Path.Combine(activeModPath, "Localization", "English", "Soundbanks", speakerGuidWithoutDashes + ".lsf");
            faceFxActorPath = Path.Combine(activeModPath, "Localization", "English", "Animation", "FaceFXActors", speakerId + ".ffxactor");
            faceFxBonesPath = Path.Combine(activeModPath, "Localization", "English", "Animation", "FaceFXActors", speakerId + ".ffxbones");
            defaultGR2Path = Path.Combine(activeModPath, "Localization", "English", "Animation", "FaceFXActors", "EDITOR_DEFAULTS", "MC_v" + speakerGuidWithoutDashes + "_default.gr2");
            defaultFaceFXAnimPath = Path.Combine(activeModPath, "Localization", "English", "Animation", "FaceFXActors", "EDITOR_DEFAULTS", "FX_v" + speakerGuidWithoutDashes + "_default.ffxanim");
            defaultVoiceLinePath = Path.Combine(activeModPath, "Localization", "English", "Animation", "FaceFXActors", "EDITOR_DEFAULTS", "v" + speakerGuidWithoutDashes + "_default.wem");


            new WinformsDarkMode(this);
            Text = "Speaker Info - " + this.speakerId;
            Size = new Size(600, 350);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            // Controls
            System.Windows.Forms.Label lblSoundBank = new System.Windows.Forms.Label { Text = "Soundbank Status:", AutoSize = true, Location = new Point(30, 30) };
            // Status box: InitializeDialog fills it with the voice count for this speaker, or with
            // a not-exists message when there is no soundbank.
            tbSoundbankStatus = new System.Windows.Forms.TextBox { Location = new Point(185, 27), Width = 300, ReadOnly = true };

            System.Windows.Forms.Label lblFaceFXActor = new System.Windows.Forms.Label { Text = "FaceFX Actor:", AutoSize = true, Location = new Point(30, 70) };
            tbFaceFXActor = new System.Windows.Forms.TextBox { Location = new Point(185, 67), Width = 300, ReadOnly = true };
            btnBrowseFaceFXActor = new System.Windows.Forms.Button { Text = "Browse...", Location = new Point(495, 65), Size = new Size(60, 25) };
            btnBrowseFaceFXActor.Click += BtnBrowseFaceFXActor_Click;

            System.Windows.Forms.Label lblFaceFXBones = new System.Windows.Forms.Label { Text = "FaceFX Bones:", AutoSize = true, Location = new Point(30, 110) };
            tbFaceFXBones = new System.Windows.Forms.TextBox { Location = new Point(185, 107), Width = 300, ReadOnly = true };
            btnBrowseFaceFXBones = new System.Windows.Forms.Button { Text = "Browse...", Location = new Point(495, 105), Size = new Size(60, 25) };
            btnBrowseFaceFXBones.Click += BtnBrowseFaceFXBones_Click;

            System.Windows.Forms.Label lblDefaultGR2 = new System.Windows.Forms.Label { Text = "Default GR2:", AutoSize = true, Location = new Point(30, 150) };
            tbDefaultGR2 = new System.Windows.Forms.TextBox { Location = new Point(185, 147), Width = 300, ReadOnly = true };
            btnBrowseDefaultGR2 = new System.Windows.Forms.Button { Text = "Browse...", Location = new Point(495, 145), Size = new Size(60, 25) };
            btnBrowseDefaultGR2.Click += BtnBrowseDefaultGR2_Click;

            System.Windows.Forms.Label lblDefaultFaceFXAnim = new System.Windows.Forms.Label { Text = "Default FaceFX Anim:", AutoSize = true, Location = new Point(30, 190) };
            tbDefaultFaceFXAnim = new System.Windows.Forms.TextBox { Location = new Point(185, 187), Width = 300, ReadOnly = true };
            btnBrowseDefaultFaceFXAnim = new System.Windows.Forms.Button { Text = "Browse...", Location = new Point(495, 185), Size = new Size(60, 25) };
            btnBrowseDefaultFaceFXAnim.Click += BtnBrowseDefaultFaceFXAnim_Click;

            System.Windows.Forms.Label lblDefaultVoiceLine = new System.Windows.Forms.Label { Text = "Default Voice Line:", AutoSize = true, Location = new Point(30, 230) };
            tbDefaultVoiceLine = new System.Windows.Forms.TextBox { Location = new Point(185, 227), Width = 300, ReadOnly = true };
            btnBrowseDefaultVoiceLine = new System.Windows.Forms.Button { Text = "Browse...", Location = new Point(495, 225), Size = new Size(60, 25) };
            btnBrowseDefaultVoiceLine.Click += BtnBrowseDefaultVoiceLine_Click;

            // Create and Next sit at the same point (400, 275). All three bottom buttons start
            // hidden, and InitializeDialog shows exactly one of Create and Next, depending on
            // whether the soundbank exists.
            btnCreate = new System.Windows.Forms.Button { Text = "Create", Location = new Point(400, 275), Size = new Size(80, 25), Visible = false };
            btnCreate.Click += BtnCreate_Click;

            btnClose = new System.Windows.Forms.Button { Text = "Close", Location = new Point(490, 275), Size = new Size(80, 25), Visible = false };
            btnClose.Click += BtnClose_Click;

            btnNext = new System.Windows.Forms.Button { Text = "Next", Location = new Point(400, 275), Size = new Size(80, 25), Visible = false };
            btnNext.Click += BtnNext_Click;


            // Clean buttons
            btnCleanFaceFXActor = new System.Windows.Forms.Button { Text = "X", Location = new Point(565, 65), Size = new Size(15, 25), Visible = false };
            btnCleanFaceFXActor.Click += BtnCleanFaceFXActor_Click;

            btnCleanFaceFXBones = new System.Windows.Forms.Button { Text = "X", Location = new Point(565, 105), Size = new Size(15, 25), Visible = false };
            btnCleanFaceFXBones.Click += BtnCleanFaceFXBones_Click;

            btnCleanGR2 = new System.Windows.Forms.Button { Text = "X", Location = new Point(565, 145), Size = new Size(15, 25), Visible = false };
            btnCleanGR2.Click += BtnCleanGR2_Click;

            btnCleanVoiceLine = new System.Windows.Forms.Button { Text = "X", Location = new Point(565, 225), Size = new Size(15, 25), Visible = false };
            btnCleanVoiceLine.Click += BtnCleanVoiceLine_Click;

            btnCleanFaceFXAnim = new System.Windows.Forms.Button { Text = "X", Location = new Point(565, 185), Size = new Size(15, 25), Visible = false };
            btnCleanFaceFXAnim.Click += BtnCleanFaceFXAnim_Click;

            System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
            toolTip.SetToolTip(btnBrowseFaceFXActor, "FaceFX Actor file (Not required)");
            toolTip.SetToolTip(lblFaceFXActor, "Used for FaceFX animations (Not required)");

            toolTip.SetToolTip(btnBrowseFaceFXBones, "FaceFX Bones file (Not required)");
            toolTip.SetToolTip(lblFaceFXBones, "Used for FaceFX animations (Not required)");

            toolTip.SetToolTip(btnBrowseDefaultGR2, "Default GR2 file (Not required)");
            toolTip.SetToolTip(lblDefaultGR2, "Default GR2 file, will be used as a default value when adding a voice line. (Not required)");

            toolTip.SetToolTip(btnBrowseDefaultVoiceLine, "Default Voice Line file (Not required)");
            toolTip.SetToolTip(lblDefaultVoiceLine, "Default Voice Line file, will be used as a default value when adding a voice line. (Not required)");

            toolTip.SetToolTip(btnBrowseDefaultFaceFXAnim, "Default FaceFX Anim file (Not required)");
            toolTip.SetToolTip(lblDefaultFaceFXAnim, "Default FaceFX Anim file, will be used as a default value when adding a voice line. (Not required)");

            toolTip.SetToolTip(btnCreate, "Create the speaker soundbank and set the optional default files.\nDefault files will be used when adding a voice line, that way you can just add a template voice to each dialog node and then update it.\nThat way you will not have to reload the Editor every time you want to test a new voice.");


            // Add controls to the form
            Controls.Add(lblSoundBank);
            Controls.Add(tbSoundbankStatus);

            Controls.Add(lblFaceFXActor);
            Controls.Add(tbFaceFXActor);
            Controls.Add(btnBrowseFaceFXActor);
            Controls.Add(btnCleanFaceFXActor);
            Controls.Add(lblFaceFXBones);
            Controls.Add(tbFaceFXBones);
            Controls.Add(btnBrowseFaceFXBones);
            Controls.Add(btnCleanFaceFXBones);

            Controls.Add(lblDefaultGR2);
            Controls.Add(tbDefaultGR2);
            Controls.Add(btnBrowseDefaultGR2);
            Controls.Add(btnCleanGR2);
            Controls.Add(lblDefaultVoiceLine);
            Controls.Add(tbDefaultVoiceLine);
            Controls.Add(btnBrowseDefaultVoiceLine);
            Controls.Add(btnCleanVoiceLine);
            Controls.Add(lblDefaultFaceFXAnim);
            Controls.Add(tbDefaultFaceFXAnim);
            Controls.Add(btnBrowseDefaultFaceFXAnim);
            Controls.Add(btnCleanFaceFXAnim);

            Controls.Add(btnCreate);
            Controls.Add(btnClose);
            Controls.Add(btnNext);

            // Initialize the dialog based on the files' existence
            InitializeDialog();
        }


        /// <summary>
        /// Puts the form into one of two states by checking the soundbank file. With a soundbank
        /// (edit state) it counts the recorded voices, shows the file names of existing targets,
        /// shows X buttons for them and offers Next. Without one (setup state) it clears every box,
        /// hides the X buttons and offers Create. It runs again after a successful Create to switch
        /// to the edit state.
        /// </summary>
        private void InitializeDialog()
        {
            if (File.Exists(soundBankPath))
            {
                // The soundbank is loaded only to count this speaker's entries; nothing is written
                // back here.
                var voiceMetaData = new VoiceMetaData();
                voiceMetaData.Load(soundBankPath);

                // The lookup is by MapKey. A soundbank without this speaker gives null, the count
                // falls back to 0, and the box reads "0 voices recorded".
                VoiceSpeakerMetaData speakerMetaData = voiceMetaData.Speakers.Find(s => s.MapKey == speakerId);
                tbSoundbankStatus.Text = $"{speakerMetaData?.TextEntries.Count ?? 0} voices recorded";

                // Only the file name is shown, not the full path. CopyOptionalDefaults skips these
                // entries because their targets already exist.
                tbFaceFXActor.Text = File.Exists(faceFxActorPath) ? GetFileNameFromPath(faceFxActorPath) : string.Empty;
                tbFaceFXBones.Text = File.Exists(faceFxBonesPath) ? GetFileNameFromPath(faceFxBonesPath) : string.Empty;
                tbDefaultGR2.Text = File.Exists(defaultGR2Path) ? GetFileNameFromPath(defaultGR2Path) : string.Empty;
                tbDefaultVoiceLine.Text = File.Exists(defaultVoiceLinePath) ? GetFileNameFromPath(defaultVoiceLinePath) : string.Empty;
                tbDefaultFaceFXAnim.Text = File.Exists(defaultFaceFXAnimPath) ? GetFileNameFromPath(defaultFaceFXAnimPath) : string.Empty;

                // Enable browse buttons for optional files
                btnBrowseFaceFXActor.Enabled = true;
                btnBrowseFaceFXBones.Enabled = true;
                btnBrowseDefaultGR2.Enabled = true;
                btnBrowseDefaultVoiceLine.Enabled = true;
                btnBrowseDefaultFaceFXAnim.Enabled = true;

                // Each X button follows its file's existence at load time; the Clean handlers hide
                // it again after a delete.
                btnCleanFaceFXActor.Visible = File.Exists(faceFxActorPath);
                btnCleanFaceFXBones.Visible = File.Exists(faceFxBonesPath);
                btnCleanGR2.Visible = File.Exists(defaultGR2Path);
                btnCleanVoiceLine.Visible = File.Exists(defaultVoiceLinePath);
                btnCleanFaceFXAnim.Visible = File.Exists(defaultFaceFXAnimPath);


                btnClose.Visible = true;
                btnCreate.Visible = false;
                btnNext.Visible = true;

                return;
            }

            

            // In the setup state the optional boxes start empty even when target files already
            // exist, because their display is tied to the soundbank's existence.
            tbSoundbankStatus.Text = "Not exists";
            tbFaceFXActor.Text = string.Empty;
            tbFaceFXBones.Text = string.Empty;
            tbDefaultGR2.Text = string.Empty;
            tbDefaultVoiceLine.Text = string.Empty;
            tbDefaultFaceFXAnim.Text = string.Empty;

            // Enable buttons for new setup
            btnBrowseFaceFXActor.Enabled = true;
            btnBrowseFaceFXBones.Enabled = true;
            btnBrowseDefaultGR2.Enabled = true;
            btnBrowseDefaultVoiceLine.Enabled = true;
            btnBrowseDefaultFaceFXAnim.Enabled = true;

            btnCleanFaceFXActor.Visible = false;
            btnCleanFaceFXBones.Visible = false;
            btnCleanGR2.Visible = false;
            btnCleanVoiceLine.Visible = false;
            btnCleanFaceFXAnim.Visible = false;
            

            btnClose.Visible = true;
            btnCreate.Visible = true;
            btnNext.Visible = false;
        }


        /// <summary>
        /// Used by Next in the edit state. For each optional slot it copies the box's path to the
        /// target only when the box is not blank, no target exists yet, the source exists, and the
        /// source and target differ. Boxes filled by InitializeDialog name existing targets, so
        /// they are skipped. Picking a new file for a target that already exists has no effect
        /// until the X button deletes that target.
        /// </summary>
        private void CopyOptionalDefaults()
        {
            if (!string.IsNullOrWhiteSpace(tbFaceFXActor.Text) 
                && !File.Exists(faceFxActorPath) 
                && File.Exists(tbFaceFXActor.Text) 
                && tbFaceFXActor.Text != faceFxActorPath) 
                    File.Copy(tbFaceFXActor.Text, faceFxActorPath, true);

            if (!string.IsNullOrWhiteSpace(tbFaceFXBones.Text) 
                && !File.Exists(faceFxBonesPath) 
                && File.Exists(tbFaceFXBones.Text) 
                && tbFaceFXBones.Text != faceFxBonesPath)
                    File.Copy(tbFaceFXBones.Text, faceFxBonesPath, true);

            if (!string.IsNullOrWhiteSpace(tbDefaultGR2.Text) 
                && !File.Exists(defaultGR2Path) 
                && File.Exists(tbDefaultGR2.Text) 
                && tbDefaultGR2.Text != defaultGR2Path) 
                    File.Copy(tbDefaultGR2.Text, defaultGR2Path, true);

            if (!string.IsNullOrWhiteSpace(tbDefaultVoiceLine.Text)
                && !File.Exists(defaultVoiceLinePath)
                && File.Exists(tbDefaultVoiceLine.Text)
                && tbDefaultVoiceLine.Text != defaultVoiceLinePath)
                    File.Copy(tbDefaultVoiceLine.Text, defaultVoiceLinePath, true);

            if (!string.IsNullOrWhiteSpace(tbDefaultFaceFXAnim.Text) 
                && !File.Exists(defaultFaceFXAnimPath) 
                && File.Exists(tbDefaultFaceFXAnim.Text) 
                && tbDefaultFaceFXAnim.Text != defaultFaceFXAnimPath)
                    File.Copy(tbDefaultFaceFXAnim.Text, defaultFaceFXAnimPath, true);
        }

        private void BtnCleanFaceFXActor_Click(object sender, EventArgs e)
        {
            // Needs the target to exist and then a confirmation; any answer other than No
            // proceeds. Clearing the box afterwards leaves a later Next nothing to copy for this
            // slot unless a new file is browsed.
            if (File.Exists(faceFxActorPath) && MessageBox.Show("Are you sure you want to this file?", "Delete File", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
            {
                File.Delete(faceFxActorPath);
                tbFaceFXActor.Text = string.Empty;
                btnCleanFaceFXActor.Visible = false;
            }
        }

        private void BtnCleanFaceFXBones_Click(object sender, EventArgs e)
        {
            // Same confirm-and-delete flow as the actor slot, for the bones target.
            if (File.Exists(faceFxBonesPath) && MessageBox.Show("Are you sure you want to this file?", "Delete File", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
            {
                File.Delete(faceFxBonesPath);
                tbFaceFXBones.Text = string.Empty;
                btnCleanFaceFXBones.Visible = false;
            }
        }

        private void BtnCleanGR2_Click(object sender, EventArgs e)
        {
            // Same confirm-and-delete flow, for the default GR2 target in EDITOR_DEFAULTS.
            if (File.Exists(defaultGR2Path) && MessageBox.Show("Are you sure you want to this file?", "Delete File", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
            {
                File.Delete(defaultGR2Path);
                tbDefaultGR2.Text = string.Empty;
                btnCleanGR2.Visible = false;
            }
        }

        private void BtnCleanVoiceLine_Click(object sender, EventArgs e)
        {
            // Same confirm-and-delete flow, for the default voice line target.
            if (File.Exists(defaultVoiceLinePath) && MessageBox.Show("Are you sure you want to this file?", "Delete File", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
            {
                File.Delete(defaultVoiceLinePath);
                tbDefaultVoiceLine.Text = string.Empty;
                btnCleanVoiceLine.Visible = false;
            }
        }


        private void BtnCleanFaceFXAnim_Click(object sender, EventArgs e)
        {
            // Same confirm-and-delete flow, for the default FaceFX anim target.
            if (File.Exists(defaultFaceFXAnimPath) && MessageBox.Show("Are you sure you want to this file?", "Delete File", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
            {
                File.Delete(defaultFaceFXAnimPath);
                tbDefaultFaceFXAnim.Text = string.Empty;
                btnCleanFaceFXAnim.Visible = false;
            }
        }

        /// <summary>
        /// Keeps only the last path segment, so a target path ending in
        /// EDITOR_DEFAULTS\MC_vab12_default.gr2 shows as MC_vab12_default.gr2.
        /// </summary>
        private string GetFileNameFromPath(string path)
        {
            return Path.GetFileName(path);
        }


        /// <summary>
        /// Builds the result from disk, not from the text boxes. SoundBank is always included, even
        /// if that file does not exist yet, while each optional key is added only when its target
        /// exists. A file picked with Browse but not yet copied by Create or Next is therefore left
        /// out.
        /// </summary>
        public SpeakerInfo GetSpeakerInfo()
        {
            var paths = new Dictionary<string, string>
            {
                ["SoundBank"] = soundBankPath
            };

            if (File.Exists(faceFxActorPath))
                paths["FaceFXActor"] = faceFxActorPath;

            if (File.Exists(faceFxBonesPath))
                paths["FaceFXBones"] = faceFxBonesPath;

            if (File.Exists(defaultGR2Path))
                paths["DefaultGR2"] = defaultGR2Path;

            if (File.Exists(defaultVoiceLinePath))
                paths["DefaultVoiceLine"] = defaultVoiceLinePath;

            if (File.Exists(defaultFaceFXAnimPath))
                paths["DefaultFaceFXAnim"] = defaultFaceFXAnimPath;

            return new SpeakerInfo(speakerId, paths);
        }


        // Combined Browse Methods
        private string BrowseForFile(string title, string filter)
        {
            // Shows a single-file open dialog with the given filter. It returns the chosen full
            // path, or an empty string on cancel, and the using block disposes the dialog on both
            // paths.
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = title;
                openFileDialog.Filter = filter;
                openFileDialog.Multiselect = false;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    return openFileDialog.FileName;
                }
            }
            return string.Empty;
        }

        // Individual Browse Button Handlers
        private void BtnBrowseFaceFXActor_Click(object sender, EventArgs e)
        {
            // An empty result means the user cancelled and leaves the box unchanged, so cancelling
            // never clears an earlier choice; the other Browse handlers follow the same rule.
            string filePath = BrowseForFile("Select FaceFX Actor File", "FaceFX Actor Files (*.ffxactor)|*.ffxactor");
            if (!string.IsNullOrEmpty(filePath))
            {
                tbFaceFXActor.Text = filePath;
            }
        }

        private void BtnBrowseFaceFXBones_Click(object sender, EventArgs e)
        {
            string filePath = BrowseForFile("Select FaceFX Bones File", "FaceFX Bones Files (*.ffxbones)|*.ffxbones");
            if (!string.IsNullOrEmpty(filePath))
            {
                tbFaceFXBones.Text = filePath;
            }
        }

        private void BtnBrowseDefaultGR2_Click(object sender, EventArgs e)
        {
            string filePath = BrowseForFile("Select Default GR2 File", "GR2 Files (*.gr2)|*.gr2");
            if (!string.IsNullOrEmpty(filePath))
            {
                tbDefaultGR2.Text = filePath;
            }
        }

        private void BtnBrowseDefaultVoiceLine_Click(object sender, EventArgs e)
        {
            string filePath = BrowseForFile("Select Default Voice Line File", "Voice Line Files (*.wem)|*.wem");
            if (!string.IsNullOrEmpty(filePath))
            {
                tbDefaultVoiceLine.Text = filePath;
            }
        }

        private void BtnBrowseDefaultFaceFXAnim_Click(object sender, EventArgs e)
        {
            string filePath = BrowseForFile("Select Default FaceFX Anim File", "FaceFX Anim Files (*.ffxanim)|*.ffxanim"); 
            if (!string.IsNullOrEmpty(filePath))
            {
                tbDefaultFaceFXAnim.Text = filePath;
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Unlike Next, this copies nothing and does not set DialogResult to OK.
            Close();
        }

        /// <summary>
        /// Makes sure the target folders exist before any save or copy. The soundbank's directory
        /// and the Soundbanks folder are the same path, so the last check finds it already present.
        /// Creating EDITOR_DEFAULTS also creates the FaceFXActors folder above it, where the actor
        /// and bones files go.
        /// </summary>
        private void createDirs()
        {
            string soundbankDirectory = Path.GetDirectoryName(soundBankPath);
            string faceFXDefaultsDirectory = Path.Combine(activeModPath, "Localization", "English", "Animation", "FaceFXActors", "EDITOR_DEFAULTS");
            string soundBanksDirectory = Path.Combine(activeModPath, "Localization", "English", "Soundbanks");

            if (soundbankDirectory != null && !Directory.Exists(soundbankDirectory))
                Directory.CreateDirectory(soundbankDirectory);

            if (!Directory.Exists(faceFXDefaultsDirectory))
                Directory.CreateDirectory(faceFXDefaultsDirectory);

            if (!Directory.Exists(soundBanksDirectory))
                Directory.CreateDirectory(soundBanksDirectory);
        }



        // Next and Create Button Click Handlers
        private void BtnNext_Click(object sender, EventArgs e)
        {
            // Folders come first, because File.Copy in CopyOptionalDefaults needs each target
            // folder to exist.
            createDirs();

            CopyOptionalDefaults();

            // Setting OK before Close lets a caller of ShowDialog tell Next apart from Close.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Setup-state handler. It creates the folders, then the soundbank with an entry for this
        /// speaker, then copies every non-blank optional box to its target. If the soundbank step
        /// fails, the inner catch logs and reports it and returns before any copy. A folder or copy
        /// failure reaches the outer catch and is shown with its message.
        /// </summary>
        private void BtnCreate_Click(object sender, EventArgs e)
        {
            try
            {
                createDirs();

                try
                {
                    // Creates the empty soundbank file and closes the returned handle at once;
                    // only the file's existence is needed before it is opened and saved below.
                    LSCSharpCore.IO.File.CreateNew(new LSCSharpCore.Path(soundBankPath)).Close();

                    EditorFramework.IO.FileAccess.Instance.OpenFile(new LSCSharpCore.Path(soundBankPath), true);
                    var voiceMetaData = new VoiceMetaData();
                    // If Find returns no entry for speakerId, one is added with MapKey set to it;
                    // the metadata is then saved to the soundbank path.
                    VoiceSpeakerMetaData speakerMetaData = voiceMetaData.Speakers.Find(s => s.MapKey == speakerId);

                    if (speakerMetaData == null)
                    {
                        speakerMetaData = new VoiceSpeakerMetaData { MapKey = speakerId };
                        voiceMetaData.Speakers.Add(speakerMetaData);
                    }

                    voiceMetaData.Save(soundBankPath);
                }
                catch(Exception ex) 
                {
                    Addon.Log.Debug("Error creating speaker soundbank file: " + ex.Message);
                    MessageBox.Show("Error creating speaker soundbank file.");
                    return;
                }

                // Unlike CopyOptionalDefaults, only a blank box is skipped, and the copy
                // overwrites an existing target. In this state the boxes hold only paths picked
                // with Browse, since InitializeDialog cleared them.
                if (!string.IsNullOrWhiteSpace(tbFaceFXActor.Text))
                    File.Copy(tbFaceFXActor.Text, faceFxActorPath, true);

                if (!string.IsNullOrWhiteSpace(tbFaceFXBones.Text))
                    File.Copy(tbFaceFXBones.Text, faceFxBonesPath, true);

                if (!string.IsNullOrWhiteSpace(tbDefaultGR2.Text))
                    File.Copy(tbDefaultGR2.Text, defaultGR2Path, true);

                if (!string.IsNullOrWhiteSpace(tbDefaultVoiceLine.Text))
                    File.Copy(tbDefaultVoiceLine.Text, defaultVoiceLinePath, true);

                if (!string.IsNullOrWhiteSpace(tbDefaultFaceFXAnim.Text))
                    File.Copy(tbDefaultFaceFXAnim.Text, defaultFaceFXAnimPath, true);



                MessageBox.Show("Sound bank created successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Re-reads the disk, so the status shows the voice count, the boxes show target
                // file names, the X buttons appear, and Next replaces Create.
                InitializeDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while creating the sound bank:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
