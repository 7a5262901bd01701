/*
 * Calls two event handlers of the animations dialog by reflection, so outside code can run them
 * with any sender and event arguments it chooses.
 */
using EditorFramework.Documents;
using EoCPlugin;
using HarmonyLib;
using LSFramework.Common;
using LSFrameworkPlugin;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MoonGlasses.Snag {
    public static class Snag_AnimationsDialog {

		public static Type InnerType = Snag.GetTypeFromAssembly("LSFrameworkPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSFrameworkPlugin.AnimationsDialog");

		public static MethodInfo MethodInfo_OnModifiedStatus = InnerType.Method("OnModifiedStatus", null, null);
		public static void OnModifiedStatus(this AnimationsDialog self, object sender, ModifiedStatusEventArgs e) {
			// Arguments must be in the handler's parameter order; any exception the handler throws
			// arrives wrapped in TargetInvocationException.
			MethodInfo_OnModifiedStatus.Invoke(self, new object[] { sender, e });
		}

		public static MethodInfo MethodInfo_OnSnapToAnimFramesClick = InnerType.Method("OnSnapToAnimFramesClick", null, null);
		public static void OnSnapToAnimFramesClick(this AnimationsDialog self, object sender, EventArgs e) {
			MethodInfo_OnSnapToAnimFramesClick.Invoke(self, new object[] { sender, e });
		}
	}
}
