// Stand-in for the toolkit: the class LSDialogPlugin.DialogPlugin of the DialogPlugin assembly (opens dialogs in dialog editors).
using System.Runtime.CompilerServices;

namespace LSDialogPlugin
{
    public class DialogPlugin : DialogPluginUI.IDialogPluginInterface
    {
        private readonly List<MMainDialogForm> m_DialogInstances = new List<MMainDialogForm>();

        public DialogPluginUI.IDialogPluginInterface GetDialogPluginInterface()
        {
            return this;
        }

        public MDialog CreateDialogInstanceFrom(string path, bool asReadonly)
        {
            return new MDialog(path, asReadonly);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateOrSwitchToDialogEditor(string dialogPath, bool asReadonly)
        {
            var editor = m_DialogInstances.Find(f => f.ActiveDialog != null && string.Equals(f.ActiveDialog.FilePath, dialogPath, StringComparison.OrdinalIgnoreCase));
            if (editor == null)
            {
                editor = CreateDialogEditorInstance(false);
                editor.OpenDialog(CreateDialogInstanceFrom(dialogPath, asReadonly));
            }
            editor.BringToFront();
            editor.Activate();
        }

        private MMainDialogForm CreateDialogEditorInstance(bool modal)
        {
            var editor = new MMainDialogForm();
            m_DialogInstances.Add(editor);
            if (!modal)
            {
                editor.Show();
            }
            return editor;
        }
    }
}
