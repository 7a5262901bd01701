/*
 * Gives typed access to the m_ViewModel field of a ProjectSettingsWindow through a pair of
 * extension methods that share one name, told apart by whether a value argument is given.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "EoCUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" :: "EoCUI.ProjectSettings.ProjectSettingsWindow" ("EoCUI", "EoCUI.ProjectSettings.ProjectSettingsWindow")
    /// </summary>
    public static class Snag_ProjectSettingsWindow
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("EoCUI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "EoCUI.ProjectSettings.ProjectSettingsWindow");
        public static EoCUI.ProjectSettings.ViewModels.ProjectSettingsWindowViewModel m_ViewModel(this EoCUI.ProjectSettings.ProjectSettingsWindow self){ return (EoCUI.ProjectSettings.ViewModels.ProjectSettingsWindowViewModel)(FieldInfo_m_ViewModel.GetValue(self)); } public static void m_ViewModel(this EoCUI.ProjectSettings.ProjectSettingsWindow self, EoCUI.ProjectSettings.ViewModels.ProjectSettingsWindowViewModel value){ FieldInfo_m_ViewModel.SetValue(self, value); }
        /// <summary>
        /// Looked up once on the type resolved above. It has to stay after InnerType because static
        /// initializers run in declaration order.
        /// </summary>
        public static System.Reflection.FieldInfo FieldInfo_m_ViewModel = HarmonyLib.AccessToolsExtensions.Field(Snag_ProjectSettingsWindow.InnerType, "m_ViewModel");
    }
}
