/*
 * Gives outside code get and set access to the animation preview panel's m_AnimationControl field
 * through reflection. The access is exposed as two same-named extension methods, told apart by
 * their parameter count.
 */
using EoCPlugin;
using HarmonyLib;
using LSFramework.Common;
using LSFrameworkPlugin;
using SystemWinFormsTimer = System.Windows.Forms.Timer;
using System;
using System.Reflection;
using System.Windows.Forms;
using UiLibrary.WinForms.Synchronization.Controls;

namespace MoonGlasses.Snag {
	public static class Snag_AnimationPreviewToolPanel {

		/// <summary>
		/// Resolved once, when the class is first used; Assembly.GetType returns null if the name
		/// is not found.
		/// </summary>
		public static Type InnerType = Snag.GetTypeFromAssembly("LSFrameworkPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSFrameworkPlugin.AnimationPreviewToolPanel");

		public static FieldInfo FieldInfo_m_AnimationControl = InnerType.Field("m_AnimationControl");
		public static SynchControl m_AnimationControl(this AnimationPreviewToolPanel self) {
			return (SynchControl)FieldInfo_m_AnimationControl.GetValue(self);
		}
		public static void m_AnimationControl(this AnimationPreviewToolPanel self, SynchControl value) {
			FieldInfo_m_AnimationControl.SetValue(self, value);
		}
	}
}
