// Stand-in for the toolkit: the LocaService.Local namespace (the local localization context that versions handles and keeps translations).
namespace LocaService.Local
{
    public class LocalLocalizationContext
    {
        // Key: handle and version ("h...;2"); value: the content.
        public Dictionary<string, string> Translations { get; } = new Dictionary<string, string>();

        // What the last SerializeTranslations wrote.
        public Dictionary<string, string> SerializedTranslations { get; private set; } = new Dictionary<string, string>();

        public LSFrameworkPlugin.MTranslatedStringHandle GetIncrementedVersionOrGenerate(LSFrameworkPlugin.MTranslatedStringHandle handle)
        {
            if (handle == null || string.IsNullOrEmpty(handle.Handle))
            {
                return new LSFrameworkPlugin.MTranslatedStringHandle("h" + Guid.NewGuid().ToString().Replace('-', 'g'), 1);
            }
            return new LSFrameworkPlugin.MTranslatedStringHandle(handle.Handle, handle.Version + 1);
        }

        public LSFrameworkPlugin.MTranslatedStringHandle AddTranslation(LSFrameworkPlugin.MTranslatedStringHandle handle, string content)
        {
            Translations[handle.Handle + ";" + handle.Version] = content;
            return handle;
        }

        public void SerializeTranslations()
        {
            SerializedTranslations = new Dictionary<string, string>(Translations);
        }
    }
}
