// Stand-in for the toolkit: the translated-string helpers (namespace LSFrameworkPluginCSharp.FrameworkPlugin.TranslatedStrings). They sit
// in this assembly, not LSFrameworkPluginCSharp, because they take LSFrameworkPlugin.MTranslatedString (built after LSFrameworkPluginCSharp).
namespace LSFrameworkPluginCSharp.FrameworkPlugin.TranslatedStrings
{
    public static class LocalizationHelpers
    {
        public static bool GetShouldUpdate(LSFrameworkPlugin.MTranslatedString translated)
        {
            return translated != null && translated.IsDirty;
        }
    }
}
