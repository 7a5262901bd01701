/*
 * Wraps a ScriptIntelliSense instance and exposes its m_Lexer field as a typed property, read and
 * written by reflection on the wrapped Inner object.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null" :: "EoCPlugin.ScriptIntelliSense" ("EoCPlugin", "EoCPlugin.ScriptIntelliSense")
    /// </summary>
    public static class Snag_ScriptIntelliSense
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "EoCPlugin.ScriptIntelliSense");
        public static System.Reflection.FieldInfo FieldInfo_m_Lexer = HarmonyLib.AccessToolsExtensions.Field(Snag_ScriptIntelliSense.InnerType, "m_Lexer");
        public class ScriptIntelliSense : SnagBox<Snag_ScriptIntelliSense.ScriptIntelliSense>
        {
            public override System.Type BoxedType { get { return Snag_ScriptIntelliSense.InnerType; } }
            /// <summary>
            /// The lexer read here can be passed to the Restyle extension in the ScintillaLexer
            /// shortcuts, since both use the same EoCPlugin.ScintillaLexer type.
            /// </summary>
            public EoCPlugin.ScintillaLexer m_Lexer { get { return (EoCPlugin.ScintillaLexer)Snag_ScriptIntelliSense.FieldInfo_m_Lexer.GetValue(this.Inner) ; } set { Snag_ScriptIntelliSense.FieldInfo_m_Lexer.SetValue(this.Inner, value); } }
        }
    }
}
