/*
 * Reaches the progress dialog's lblProgressText label by reflection, so outside code can read it
 * or swap in another Label through two same-named extension methods.
 */
using HarmonyLib;
using System.Reflection;
using StoryPlugin;
using System.Windows.Forms;
using System;

namespace MoonGlasses.Snag {
    public static class Snag_BuildProgressDialog {

		public static Type InnerType = Snag.GetTypeFromAssembly("StoryPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "StoryPlugin.BuildProgressDialog");

        public static FieldInfo FieldInfo_lblProgressText = InnerType.Field("lblProgressText");
        public static Label lblProgressText(this BuildProgressDialog self) {
            // Returns the dialog's own Label object, so edits to it act on the dialog's control.
            return (Label)FieldInfo_lblProgressText.GetValue(self);
        }
        public static void lblProgressText(this BuildProgressDialog self, Label value) {
            FieldInfo_lblProgressText.SetValue(self, value);
        }
    }
}
