/*
 * A fixed-size dialog with one text box for a string handle. SetText preloads the box before the
 * dialog is shown, and afterwards GetText gives the trimmed entry only when the dialog closed with
 * OK. The layout and the OK/Cancel wiring match the speaker picker, with Enter and Escape bound
 * through AcceptButton and CancelButton.
 */
using System.Windows.Forms;

namespace MoonGlasses.Patches.Dialog.DialogEditor.UIDialogs
{
    public class SetCustomHandleDialog : Form
    {
        private readonly Label lblHandle = new();
        private readonly TextBox txtHandle = new();
        private readonly Button btnOK = new();
        private readonly Button btnCancel = new();

        public SetCustomHandleDialog()
        {
            lblHandle.Text = "Handle:";
            lblHandle.Location = new System.Drawing.Point(12, 20);
            lblHandle.AutoSize = true;
            Controls.Add(lblHandle);

            txtHandle.Location = new System.Drawing.Point(70, 17);
            txtHandle.Size = new System.Drawing.Size(335, 20);
            Controls.Add(txtHandle);

            // A button's DialogResult makes a click close a dialog shown with ShowDialog and set
            // the form's DialogResult, which GetText reads.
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
            Text = "Custom Handle";
        }

        public void SetText(string text)
        {
            // The text goes into the box unchanged; trimming happens only when GetText reads it
            // back.
            txtHandle.Text = text;
        }

        /// <summary>
        /// The handle entered, or an empty string when the dialog was cancelled.
        /// </summary>
        public string GetText()
        {
            // DialogResult is None while the form is still open, so a call at that point also
            // gives an empty string. For example, "  abc " with OK gives "abc", but OK on a box
            // holding only spaces gives "", which a caller cannot tell apart from Cancel.
            return DialogResult == DialogResult.OK ? txtHandle.Text.Trim() : string.Empty;
        }
    }
}
