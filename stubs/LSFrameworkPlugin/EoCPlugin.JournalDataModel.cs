// Stand-in for the toolkit: the journal's localization interface (namespace EoCPlugin.JournalDataModel). It sits in this
// assembly, not EoCPlugin, because LocaService (built before EoCPlugin) implements it.
namespace EoCPlugin.JournalDataModel
{
    public interface IJournalLocalizationService
    {
        void LocalizeSync(IEnumerable<LSFrameworkPlugin.MTranslatedString> strings);
    }
}
