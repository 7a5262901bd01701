/*
 * Gets and sets the editor browser's m_TabControl field through reflection. The field is typed as
 * a WPF TabControl from System.Windows.Controls.
 */
using HarmonyLib;
using LSFrameworkPluginCSharp;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace MoonGlasses.Snag {
	public static class Snag_EditorBrowser {

		public static System.Type InnerType = Snag.GetTypeFromAssembly("LSFrameworkPluginCSharp, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LSFrameworkPluginCSharp.EditorBrowser");

		public static FieldInfo FieldInfo_m_TabControl = InnerType.Field("m_TabControl");
		/// <summary>
		/// A null field passes the cast; any other control type throws InvalidCastException.
		/// </summary>
		public static TabControl m_TabControl(this EditorBrowser self) {
			return (TabControl)FieldInfo_m_TabControl.GetValue(self);
		}
		public static void m_TabControl(this EditorBrowser self, TabControl value) {
			FieldInfo_m_TabControl.SetValue(self, value);
		}
	}
}
