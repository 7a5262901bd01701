// Stand-in for the toolkit: the generation wizard's parameters page.
using System.Runtime.CompilerServices;

namespace TimelineEditor.Dialogs.Wizard.GenerationWizard.Pages
{
    public class ParametersPageVM
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateScene(LSCSharpCore.Path scenePath)
        {
            return LSCSharpCore.IO.File.Exists(scenePath);
        }
    }
}
