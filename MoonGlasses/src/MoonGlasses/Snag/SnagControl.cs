/*
 * Reaches the WinForms Control.DoubleBuffered property, which is protected, so code outside a
 * Control subclass can read or set it on any control.
 */
using System;
using System.Reflection;
using HarmonyLib;
using System.Windows.Forms;

namespace MoonGlasses.Snag {
    public static class Snag_Control {

		public static Type InnerType = Snag.GetTypeFromAssembly("System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKey=00000000000000000400000000000000", "System.Windows.Forms.Control");

        public static PropertyInfo PropertyInfo_DoubleBuffered = InnerType.Property("DoubleBuffered");
        public static bool DoubleBuffered(this Control self) {
            // The property is virtual, so GetValue on a derived control runs that control's
            // override.
            return (bool)PropertyInfo_DoubleBuffered.GetValue(self);
        }
        public static void DoubleBuffered(this Control self, bool value) {
            PropertyInfo_DoubleBuffered.SetValue(self, value);
        }
    }
}
