/*
 * Reaches into an MTextLine by reflection: its m_BottomPanel field through a getter and setter
 * pair of extension methods, and its raise_TextUpdated method through a cached MethodInfo. Both
 * are looked up once, when the class is first used, on the type in InnerType.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "DialogPluginUI, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null" :: "LSDialogPlugin.MTextLine" ("DialogPluginUI", "LSDialogPlugin.MTextLine")
    /// </summary>
    public static class Snag_MTextLine
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("DialogPluginUI, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSDialogPlugin.MTextLine");
        public static System.Windows.Forms.FlowLayoutPanel m_BottomPanel(this LSDialogPlugin.MTextLine self){ return (System.Windows.Forms.FlowLayoutPanel)(FieldInfo_m_BottomPanel.GetValue(self)); } public static void m_BottomPanel(this LSDialogPlugin.MTextLine self, System.Windows.Forms.FlowLayoutPanel value){ FieldInfo_m_BottomPanel.SetValue(self, value); }
        public static System.Reflection.FieldInfo FieldInfo_m_BottomPanel = HarmonyLib.AccessToolsExtensions.Field(Snag_MTextLine.InnerType, "m_BottomPanel");
        /// <summary>
        /// The sender and EventArgs go into a two-item argument array in that order. Any exception
        /// thrown by the target comes back wrapped in a TargetInvocationException.
        /// </summary>
        public static void raise_TextUpdated(this LSDialogPlugin.MTextLine self, System.Object value0, System.EventArgs value1){ MethodInfo_raise_TextUpdated.Invoke(self, new object[] { value0, value1 }); }
        public static System.Reflection.MethodInfo MethodInfo_raise_TextUpdated = HarmonyLib.AccessToolsExtensions.Method(Snag_MTextLine.InnerType, "raise_TextUpdated", null, null);
        }
}
