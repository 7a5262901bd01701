/*
 * Lets outside code create dialog editor forms through the dialog plugin's
 * CreateDialogEditorInstance method, and read or replace its m_DialogInstances list, both through
 * reflection. Members are looked up once, when the class is first used.
 */
using AddonFramework;
using EoCPlugin;
using HarmonyLib;
using LocaService;
using LSDialogPlugin;
using LSFramework.Common;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using UiLibrary.WinForms;
using UiLibrary.WinForms.Controls;

namespace MoonGlasses.Snag {
	public static class Snag_DialogPlugin {
		public static Type InnerType = Snag.GetTypeFromAssembly("DialogPlugin, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", "LSDialogPlugin.DialogPlugin");

		public static MethodInfo MethodInfo_CreateDialogEditorInstance = InnerType.Method("CreateDialogEditorInstance", null, null);
		public static MMainDialogForm CreateDialogEditorInstance(this DialogPlugin self, bool modal) {
			// The modal flag is boxed into the argument array, and the returned object is cast to
			// MMainDialogForm.
			return (MMainDialogForm)MethodInfo_CreateDialogEditorInstance.Invoke(self, new object[] { modal });
		}

		public static FieldInfo FieldInfo_m_DialogInstances = InnerType.Field("m_DialogInstances");
		public static List<MMainDialogForm> m_DialogInstances(this DialogPlugin self) {
			// Returns the plugin's own list, so adding or removing forms changes the plugin's
			// state directly.
			return (List<MMainDialogForm>)FieldInfo_m_DialogInstances.GetValue(self);
		}
		public static void m_DialogInstances(this DialogPlugin self, List<MMainDialogForm> value) {
			FieldInfo_m_DialogInstances.SetValue(self, value);
		}
	}
}
