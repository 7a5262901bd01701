/*
 * Gives typed read and write access to the m_DataErrors grid of a ScriptErrorPanel through a
 * same-named getter and setter pair of extension methods over one cached FieldInfo.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null" :: "EoCPlugin.ScriptErrorPanel" ("EoCPlugin", "EoCPlugin.ScriptErrorPanel")
    /// </summary>
    public static class Snag_ScriptErrorPanel
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "EoCPlugin.ScriptErrorPanel");
        /// <summary>
        /// The setter replaces only the field reference. It does not touch any control collection
        /// that already holds the old grid.
        /// </summary>
        public static System.Windows.Forms.DataGridView m_DataErrors(this EoCPlugin.ScriptErrorPanel self){ return (System.Windows.Forms.DataGridView)(FieldInfo_m_DataErrors.GetValue(self)); } public static void m_DataErrors(this EoCPlugin.ScriptErrorPanel self, System.Windows.Forms.DataGridView value){ FieldInfo_m_DataErrors.SetValue(self, value); }
        public static System.Reflection.FieldInfo FieldInfo_m_DataErrors = HarmonyLib.AccessToolsExtensions.Field(Snag_ScriptErrorPanel.InnerType, "m_DataErrors");
    }
}
