/*
 * Reads and sets the FallbackScene property of a default scene container through reflection, using
 * a pair of same-named extension methods.
 */
using EoCPlugin;
using HarmonyLib;
using LSFramework.Common;
using LSFrameworkPlugin;
using SystemWinFormsTimer = System.Windows.Forms.Timer;
using System;
using System.Reflection;
using static TimelineEditor.Generation.DefaultSceneContainer;

namespace MoonGlasses.Snag {
	public static class Snag_DefaultSceneContainer {

		public static System.Type InnerType = Snag.GetTypeFromAssembly("TimelineEditor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TimelineEditor.Generation.DefaultSceneContainer");

		public static PropertyInfo PropertyInfo_FallbackScene = InnerType.Property("FallbackScene");
		public static DefaultScene FallbackScene(this TimelineEditor.Generation.DefaultSceneContainer self) {
			return (DefaultScene)PropertyInfo_FallbackScene.GetValue(self);
		}
		public static void FallbackScene(this TimelineEditor.Generation.DefaultSceneContainer self, DefaultScene value) {
			// SetValue goes through the property's set accessor, so any logic in that setter still
			// runs.
			PropertyInfo_FallbackScene.SetValue(self, value);
		}
	}
}
