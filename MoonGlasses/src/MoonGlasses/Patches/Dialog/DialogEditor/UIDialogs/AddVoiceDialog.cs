/*
 * A modal form that gathers a dialog priority, a voice WEM file and, for speakers set up for
 * FaceFX, optional GR2 and FaceFX animation files. The constructor builds the controls, prefills
 * the fields from the speaker's default paths, and lets the browse buttons overwrite those fields.
 * OK validates the voice choice and keeps the form open when it fails. After the form closes, the
 * caller reads GetSelectedPriority and GetVoiceLineInfo; the getters fall back to the speaker
 * defaults for any empty selection.
 */
using ModUtilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MoonGlasses.Patches.Dialog.DialogEditor.UIDialogs
{
    public class AddVoiceDialog : Form
    {
        private Label lblSelectPriority;
        private ComboBox cmbPriority;
        /// <summary>
        /// Set only by the priority combo's SelectedIndexChanged handler; GetSelectedPriority turns
        /// null into an empty string, and the caller then uses P1_StoryDialog.
        /// </summary>
        private string? selectedPriority;
        private Label lblSelectVF;
        private TextBox txtVoiceFile;
        private Button btnBrowse;
        private Label lblSelectAnim;
        private TextBox txtAnimFile;
        private Button btnBrowseAnim;
        private Label lblSelectGR2;
        private TextBox txtGR2File;
        private Button btnBrowseGR2;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The three selected paths start as the speaker defaults and are replaced only when a file
        /// dialog returns OK.
        /// </summary>
        private string? selectedVoiceFile;
        private string? selectedAnimFile;
        private string? selectedGR2File;
        private readonly SpeakerInfo speakerInfo;

        public AddVoiceDialog(SpeakerInfo info)
        {
            this.speakerInfo = info;

            lblSelectPriority = new Label();
            cmbPriority = new ComboBox();
            lblSelectVF = new Label();
            txtVoiceFile = new TextBox();
            btnBrowse = new Button();
            lblSelectAnim = new Label();
            txtAnimFile = new TextBox();
            btnBrowseAnim = new Button();
            lblSelectGR2 = new Label();
            txtGR2File = new TextBox();
            btnBrowseGR2 = new Button();
            btnOK = new Button();
            btnCancel = new Button();

            try
            {
                InitializeComponent();
                PopulatePriority();

                if(!string.IsNullOrEmpty(speakerInfo.DefaultVoiceLinePath))
                {
                    selectedVoiceFile = speakerInfo.DefaultVoiceLinePath;
                    txtVoiceFile.Text = selectedVoiceFile;
                }
                if (!string.IsNullOrEmpty(speakerInfo.DefaultGR2Path))
                {
                    selectedGR2File = speakerInfo.DefaultGR2Path;
                    txtGR2File.Text = selectedGR2File;
                }
                if (!string.IsNullOrEmpty(speakerInfo.DefaultFaceFXAnimPath))
                {
                    selectedAnimFile = speakerInfo.DefaultFaceFXAnimPath;
                    txtAnimFile.Text = selectedAnimFile;
                }

            }
            catch
            {
                // If the layout or prefill throws, the form and the controls it already holds are
                // disposed before the exception is rethrown.
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Returns an empty string, never null, when neither a choice nor a default exists; the Add
        /// Voice handler tests for that empty string.
        /// </summary>
        private string GetSelectedVoiceFile()
        {
            if (string.IsNullOrEmpty(selectedVoiceFile))
            {
                return speakerInfo.DefaultVoiceLinePath ?? string.Empty;
            }
            return selectedVoiceFile ?? string.Empty;
        }

        public string GetSelectedPriority()
        {
            return selectedPriority ?? string.Empty;
        }

        /// <summary>
        /// Returns null when neither a choice nor a default exists, so the caller skips that copy.
        /// </summary>
        private string? GetSelectedAnimFile()
        {
            if(string.IsNullOrEmpty(selectedAnimFile))
            {
                return speakerInfo.DefaultFaceFXAnimPath;
            }
            return selectedAnimFile;
        }

        private string? GetSelectedGR2File()
        {
            if (string.IsNullOrEmpty(selectedGR2File))
            {
                return speakerInfo.DefaultGR2Path;
            }
            return selectedGR2File;
        }

        public VoiceLineInfo GetVoiceLineInfo()
        {
            return new VoiceLineInfo(speakerInfo, GetSelectedVoiceFile(), GetSelectedGR2File(), GetSelectedAnimFile());
        }

        /// <summary>
        /// Only a speaker with both FaceFX actor and bones paths gets GR2 and anim rows (rows at y
        /// 20, 60, 100, 140); otherwise only priority and voice rows appear, at y 20 and 60. In the
        /// short layout, GR2 and anim defaults set by the constructor still reach GetVoiceLineInfo
        /// even though no row shows them.
        /// </summary>
        private void InitializeComponent()
        {
            if (string.IsNullOrEmpty(speakerInfo.FaceFXActorPath) || string.IsNullOrEmpty(speakerInfo.FaceFXBonesPath))
            {
                lblSelectPriority.Text = "Select Priority:";
                lblSelectPriority.Location = new System.Drawing.Point(12, 20);
                Controls.Add(lblSelectPriority);

                cmbPriority.Location = new System.Drawing.Point(120, 17);
                cmbPriority.Size = new System.Drawing.Size(285, 21);
                cmbPriority.SelectedIndexChanged += CmbPriority_SelectedIndexChanged;
                Controls.Add(cmbPriority);

                lblSelectVF.Text = "Select Voice File:";
                lblSelectVF.Location = new System.Drawing.Point(12, 60);
                Controls.Add(lblSelectVF);

                txtVoiceFile.Location = new System.Drawing.Point(120, 57);
                txtVoiceFile.Size = new System.Drawing.Size(200, 20);
                txtVoiceFile.ReadOnly = true;
                Controls.Add(txtVoiceFile);

                btnBrowse.Location = new System.Drawing.Point(330, 55);
                btnBrowse.Text = "Browse...";
                btnBrowse.Click += BtnBrowse_Click;
                Controls.Add(btnBrowse);
            }
            else
            {
                lblSelectPriority.Text = "Select Priority:";
                lblSelectPriority.Location = new System.Drawing.Point(12, 20);
                Controls.Add(lblSelectPriority);


                cmbPriority.Location = new System.Drawing.Point(120, 17);
                cmbPriority.Size = new System.Drawing.Size(285, 21);
                cmbPriority.SelectedIndexChanged += CmbPriority_SelectedIndexChanged;
                Controls.Add(cmbPriority);

                lblSelectGR2.Text = "Select GR2 File:";
                lblSelectGR2.Location = new System.Drawing.Point(12, 60);
                Controls.Add(lblSelectGR2);

                txtGR2File.Location = new System.Drawing.Point(120, 57);
                txtGR2File.Size = new System.Drawing.Size(200, 20);
                txtGR2File.ReadOnly = true;
                Controls.Add(txtGR2File);

                btnBrowseGR2.Location = new System.Drawing.Point(330, 55);
                btnBrowseGR2.Text = "Browse...";
                btnBrowseGR2.Click += BtnBrowseGR2_Click;
                Controls.Add(btnBrowseGR2);

                lblSelectAnim.Text = "Select FaceFX Anim:";
                lblSelectAnim.Location = new System.Drawing.Point(12, 100);
                Controls.Add(lblSelectAnim);

                txtAnimFile.Location = new System.Drawing.Point(120, 97);
                txtAnimFile.Size = new System.Drawing.Size(200, 20);
                txtAnimFile.ReadOnly = true;
                Controls.Add(txtAnimFile);

                btnBrowseAnim.Location = new System.Drawing.Point(330, 95);
                btnBrowseAnim.Text = "Browse...";
                btnBrowseAnim.Click += BtnBrowseAnim_Click;
                Controls.Add(btnBrowseAnim);

                lblSelectVF.Text = "Select Voice File:";
                lblSelectVF.Location = new System.Drawing.Point(12, 140);
                Controls.Add(lblSelectVF);

                txtVoiceFile.Location = new System.Drawing.Point(120, 137);
                txtVoiceFile.Size = new System.Drawing.Size(200, 20);
                txtVoiceFile.ReadOnly = true;
                Controls.Add(txtVoiceFile);

                btnBrowse.Location = new System.Drawing.Point(330, 135);
                btnBrowse.Text = "Browse...";
                btnBrowse.Click += BtnBrowse_Click;
                Controls.Add(btnBrowse);
            }

            ToolTip tt = new ToolTip();
            string priorityTooltip = "P1_StoryDialog (Cutscene/Conversation dialog)\nP2_VoiceBark_AD (Combat/Voicebarks automatic dialogs)\nP3_StoryDialog_AD (Story overworld automatic dialogs)\nP4_RepeatingDialog_AD (Repeating/ambient overworld automatic dialogs)";
            tt.SetToolTip(cmbPriority, priorityTooltip);
            tt.SetToolTip(lblSelectPriority, priorityTooltip);
            // Base ones
            tt.SetToolTip(txtVoiceFile, "Select a WEM file for the voice line (Required)");
            tt.SetToolTip(lblSelectVF, "Select a WEM file for the voice line (Required)");
            if (!string.IsNullOrEmpty(speakerInfo.FaceFXActorPath) && !string.IsNullOrEmpty(speakerInfo.FaceFXBonesPath))
            {
                tt.SetToolTip(txtGR2File, "Select a GR2 file for the speaker (Optional)");
                tt.SetToolTip(lblSelectGR2, "Select a GR2 file for the speaker (Optional)");
                tt.SetToolTip(txtAnimFile, "Select a FaceFX Anim file for the speaker (Optional)");
                tt.SetToolTip(lblSelectAnim, "Select a FaceFX Anim file for the speaker (Optional)");
            }

            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(249, 180);
            btnOK.Text = "OK";
            btnOK.Click += BtnOK_Click;
            Controls.Add(btnOK);

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(330, 180);
            btnCancel.Text = "Cancel";
            Controls.Add(btnCancel);

            ClientSize = new System.Drawing.Size(420, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add Voice";
        }

        private void PopulatePriority()
        {
            var priorities = new List<string>
            {
                "P1_StoryDialog",
                "P2_VoiceBark_AD",
                "P3_StoryDialog_AD",
                "P4_RepeatingDialog_AD"
            };
            // Binding the list fills the combo with these four strings, which match the names in
            // the priority tooltip.
            cmbPriority.DataSource = priorities;
        }

        private void CmbPriority_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Any item that is not a string clears the stored priority.
            if (cmbPriority.SelectedItem is string priority)
            {
                selectedPriority = priority;
            }
            else
            {
                selectedPriority = null;
            }
        }

        private void BtnBrowse_Click(object? sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "WEM Files (*.wem)|*.wem";
                ofd.Title = "Select WEM File";
                // Cancelling the file dialog keeps the previous path.
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    selectedVoiceFile = ofd.FileName;
                    txtVoiceFile.Text = selectedVoiceFile;
                }
            }
        }

        private void BtnBrowseGR2_Click(object? sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "GR2 Files (*.gr2)|*.gr2";
                ofd.Title = "Select GR2 File";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    selectedGR2File = ofd.FileName;
                    txtGR2File.Text = selectedGR2File;
                }
            }
        }

        private void BtnBrowseAnim_Click(object? sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "FaceFX Anim Files (*.ffxanim)|*.ffxanim";
                ofd.Title = "Select FaceFX Anim File";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    selectedAnimFile = ofd.FileName;
                    txtAnimFile.Text = selectedAnimFile;
                }
            }
        }

        /// <summary>
        /// btnOK closes the form with OK unless this handler resets DialogResult to None. Because
        /// the constructor prefills the default path, a default voice file is also checked for
        /// existence here.
        /// </summary>
        private void BtnOK_Click(object? sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(selectedVoiceFile))
            {
                if (string.IsNullOrEmpty(speakerInfo.DefaultVoiceLinePath))
                {
                    MessageBox.Show("No Voice file selected. And the default is not set.", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.DialogResult = DialogResult.None; // Prevent dialog from closing
                    return;
                } 
                if(MessageBox.Show("No Voice file selected. Placeholder sound will be used.", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    this.DialogResult = DialogResult.None; // Prevent dialog from closing
                    return;
                }
            } else if(!System.IO.File.Exists(selectedVoiceFile))
            {
                MessageBox.Show("The selected Voice file does not exist.", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = DialogResult.None; // Prevent dialog from closing
                return;
            }
        }
    }
}
