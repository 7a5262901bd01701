/*
 * Reads and writes two properties of a ScintillaNET editor, ColorBag and Styles, through extension
 * methods backed by PropertyInfos cached at type load. Each property has a getter that takes only
 * the editor and a setter overload that also takes the new value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "ScintillaNET, Version=2.5.3.0, Culture=neutral, PublicKey=00240000048000009400000006020000002400005253413100040000010001009901d462dbb449895b155042e828e83947b5322c792fef68ae9881d1dca1fddfdbbc8795652f7a15e02e6f62d2bdad3945da0d58223c20a243b689afe35090e7f5a34253fc55778f275afa0f5fdfcaf1eb2ea71b84686cb95d5bbd7d5169144b38e91c25b86bcdd77973d93263d8718625e640f9149a84cc82ffd9e80a0ac8dc" :: "ScintillaNET.Scintilla" ("ScintillaNET", "ScintillaNET.Scintilla")
    /// </summary>
    public static class Snag_Scintilla
    {
        /// <summary>
        /// The assembly is named here with a full public key rather than a token, and that whole
        /// identity string is handed to GetTypeFromAssembly exactly as written.
        /// </summary>
        public static System.Type InnerType = Snag.GetTypeFromAssembly("ScintillaNET, Version=2.5.3.0, Culture=neutral, PublicKey=00240000048000009400000006020000002400005253413100040000010001009901d462dbb449895b155042e828e83947b5322c792fef68ae9881d1dca1fddfdbbc8795652f7a15e02e6f62d2bdad3945da0d58223c20a243b689afe35090e7f5a34253fc55778f275afa0f5fdfcaf1eb2ea71b84686cb95d5bbd7d5169144b38e91c25b86bcdd77973d93263d8718625e640f9149a84cc82ffd9e80a0ac8dc", "ScintillaNET.Scintilla");
        /// <summary>
        /// The getter casts straight to Dictionary&lt;string, Color&gt;, so a property value of
        /// another runtime type would throw InvalidCastException here.
        /// </summary>
        public static System.Collections.Generic.Dictionary<System.String, System.Drawing.Color> ColorBag(this ScintillaNET.Scintilla self){ return (System.Collections.Generic.Dictionary<System.String, System.Drawing.Color>)(PropertyInfo_ColorBag.GetValue(self)); } public static void ColorBag(this ScintillaNET.Scintilla self, System.Collections.Generic.Dictionary<System.String, System.Drawing.Color> value){ PropertyInfo_ColorBag.SetValue(self, value); }
        public static System.Reflection.PropertyInfo PropertyInfo_ColorBag = HarmonyLib.AccessToolsExtensions.Property(Snag_Scintilla.InnerType, "ColorBag");
        /// <summary>
        /// Styles follows the same pattern. Its cached PropertyInfo is declared below, so it is
        /// assigned after InnerType.
        /// </summary>
        public static ScintillaNET.StyleCollection Styles(this ScintillaNET.Scintilla self){ return (ScintillaNET.StyleCollection)(PropertyInfo_Styles.GetValue(self)); } public static void Styles(this ScintillaNET.Scintilla self, ScintillaNET.StyleCollection value){ PropertyInfo_Styles.SetValue(self, value); }
        public static System.Reflection.PropertyInfo PropertyInfo_Styles = HarmonyLib.AccessToolsExtensions.Property(Snag_Scintilla.InnerType, "Styles");
    }
}
