/*
 * Lets code trigger Restyle on an EoCPlugin ScintillaLexer by reflection, through an extension
 * method that invokes a MethodInfo cached when the class is first used.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null" :: "EoCPlugin.ScintillaLexer" ("EoCPlugin", "EoCPlugin.ScintillaLexer")
    /// </summary>
    public static class Snag_ScintillaLexer
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "EoCPlugin.ScintillaLexer");
        /// <summary>
        /// No arguments are passed and no result is returned. Exceptions from Restyle surface
        /// wrapped in TargetInvocationException.
        /// </summary>
        public static void Restyle(this EoCPlugin.ScintillaLexer self){ MethodInfo_Restyle.Invoke(self, new object[] {  }); }
        public static System.Reflection.MethodInfo MethodInfo_Restyle = HarmonyLib.AccessToolsExtensions.Method(Snag_ScintillaLexer.InnerType, "Restyle", null, null);
        }
}
