/*
 * A fixed-size dialog that lists the given speaker wrappers in a drop-down and gives back the Id
 * of the chosen one. The constructor builds the whole layout by hand. OK and Cancel set
 * DialogResult, and Enter and Escape map to them through AcceptButton and CancelButton. After the
 * dialog closes, the caller reads GetSelectedSpeakerId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MoonGlasses.Patches.Dialog.DialogEditor.UIDialogs
{
    public class SelectSpeakerDialog : Form
    {
        private readonly Label lblSpeaker = new();
        private readonly ComboBox cmbSpeaker = new();
        private readonly Button btnOK = new();
        private readonly Button btnCancel = new();

        public SelectSpeakerDialog(ICollection<MSpeakerWrapper> speakers)
        {
            lblSpeaker.Text = "Select Speaker:";
            lblSpeaker.Location = new System.Drawing.Point(12, 20);
            lblSpeaker.AutoSize = true;
            Controls.Add(lblSpeaker);

            cmbSpeaker.Location = new System.Drawing.Point(120, 17);
            cmbSpeaker.Size = new System.Drawing.Size(285, 21);
            // DropDownList stops free typing, so SelectedItem is either one of the added items or
            // null.
            cmbSpeaker.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the wrapper objects themselves, and the list shows each one's ToString
            // text; Cast<object> is needed because AddRange takes an object array.
            cmbSpeaker.Items.AddRange(speakers.Cast<object>().ToArray());
            // With an empty collection nothing is selected, and GetSelectedSpeakerId then gives
            // null.
            if (cmbSpeaker.Items.Count > 0)
                cmbSpeaker.SelectedIndex = 0;
            Controls.Add(cmbSpeaker);

            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(249, 50);
            btnOK.Text = "OK";
            Controls.Add(btnOK);

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(330, 50);
            btnCancel.Text = "Cancel";
            Controls.Add(btnCancel);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(420, 85);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Speaker";
        }

        public string? GetSelectedSpeakerId()
        {
            // This does not look at DialogResult, so after Cancel it still gives the selected Id.
            // It gives null when nothing is selected or the item is not a wrapper.
            return (cmbSpeaker.SelectedItem as MSpeakerWrapper)?.Id;
        }
    }
}
