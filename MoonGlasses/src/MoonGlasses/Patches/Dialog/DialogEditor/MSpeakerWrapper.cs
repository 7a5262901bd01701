/*
 * Wraps an MSpeaker so it displays as its display name followed by its id in parentheses.
 */
using LSDialogPlugin;

namespace MoonGlasses.Patches.Dialog.DialogEditor
{
    public class MSpeakerWrapper
    {
        public MSpeaker Speaker { get; set; }

        public string Id => Speaker.m_ID;

        public string DisplayName => Speaker.DisplayName;

        public override string ToString()
        {
            return DisplayName + " (" + Id + ")";
        }
    }
}
