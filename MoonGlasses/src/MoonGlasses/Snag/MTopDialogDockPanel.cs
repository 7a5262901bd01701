/*
 * Resolves the MTopDialogDockPanel type by assembly and name and declares a wrapper for its
 * instances with no reflected members.
 */
using System;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "DialogPluginUI, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null" :: "LSDialogPlugin.MTopDialogDockPanel" ("DialogPluginUI", "LSDialogPlugin.MTopDialogDockPanel")
    /// </summary>
    public static class Snag_MTopDialogDockPanel
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("DialogPluginUI, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSDialogPlugin.MTopDialogDockPanel");
        /// <summary>
        /// The wrapper passes itself as SnagBox's type argument and reports InnerType as the type
        /// it boxes.
        /// </summary>
        public class MTopDialogDockPanel : SnagBox<Snag_MTopDialogDockPanel.MTopDialogDockPanel>
        {
            public override System.Type BoxedType { get { return Snag_MTopDialogDockPanel.InnerType; } }
        }
    }
}
