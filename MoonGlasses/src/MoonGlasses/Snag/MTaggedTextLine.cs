/*
 * Gives typed read and write access, by reflection, to the m_TranslatedString field of an
 * MTaggedTextLine, looked up by name on the type resolved from its assembly.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "DialogPluginUI, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null" :: "LSDialogPlugin.MTaggedTextLine" ("DialogPluginUI", "LSDialogPlugin.MTaggedTextLine")
    /// </summary>
    public static class Snag_MTaggedTextLine
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("DialogPluginUI, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSDialogPlugin.MTaggedTextLine");
        public static LSFrameworkPlugin.MTranslatedString m_TranslatedString(this LSDialogPlugin.MTaggedTextLine self){ return (LSFrameworkPlugin.MTranslatedString)(FieldInfo_m_TranslatedString.GetValue(self)); } public static void m_TranslatedString(this LSDialogPlugin.MTaggedTextLine self, LSFrameworkPlugin.MTranslatedString value){ FieldInfo_m_TranslatedString.SetValue(self, value); }
        /// <summary>
        /// Static initializers run in textual order, so this must stay below InnerType; placed
        /// above it, the lookup would read InnerType before it is assigned.
        /// </summary>
        public static System.Reflection.FieldInfo FieldInfo_m_TranslatedString = HarmonyLib.AccessToolsExtensions.Field(Snag_MTaggedTextLine.InnerType, "m_TranslatedString");
    }
}
