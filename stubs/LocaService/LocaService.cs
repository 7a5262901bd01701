// Stand-in for the toolkit: the LocaService namespace (the local localization service and dialog localization).
using System.Runtime.CompilerServices;

namespace LocaService
{
    public class LocalLocalizationService : LSDialogPlugin.IDialogLocalizationService, LSFrameworkPlugin.IFrameworkLocalizationService, EoCPlugin.JournalDataModel.IJournalLocalizationService
    {
        private Local.LocalLocalizationContext m_LocalLocalizationContext = new Local.LocalLocalizationContext();

        [MethodImpl(MethodImplOptions.NoInlining)]
        System.Threading.Tasks.Task LSDialogPlugin.IDialogLocalizationService.LocalizeDialogAsync(LSDialogPlugin.MDialog dialog)
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LSFrameworkPlugin.IFrameworkLocalizationService.OpenStringInBrowser(string stringhandle)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LSFrameworkPlugin.IFrameworkLocalizationService.LocalizeFlagsSync(List<LSFrameworkPlugin.MFlagBase> flags)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void EoCPlugin.JournalDataModel.IJournalLocalizationService.LocalizeSync(IEnumerable<LSFrameworkPlugin.MTranslatedString> strings)
        {
        }
    }

    public class DialogLocalization
    {
        // The stand-in has no one to ask about lines sharing a handle: they are kept and the localization goes on.
        internal static bool ResolveDuplicates(List<(LSDialogPlugin.MBaseTaggedNode, LSDialogPlugin.MTaggedText, LSDialogPlugin.MTaggedTextLine)> lines)
        {
            return true;
        }
    }
}
