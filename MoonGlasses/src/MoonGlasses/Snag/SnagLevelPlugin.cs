/*
 * Gives reflective get and set access to the level plugin's selection manager and level manager
 * fields. Static initializers run in textual order the first time the class is used, so InnerType
 * is resolved before either FieldInfo lookup needs it.
 */
using EditorFramework.Selection;
using EoCPlugin;
using HarmonyLib;
using LSFramework.Common;
using LSFrameworkPlugin;
using MoonGlasses.Snag;
using SystemWinFormsTimer = System.Windows.Forms.Timer;
using System;
using System.Reflection;

namespace MoonGlasses.Snag {
	public static class Snag_LevelPlugin {

		public static System.Type InnerType = Snag.GetTypeFromAssembly("EoCPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "EoCPlugin.LevelPlugin");

		public static FieldInfo FieldInfo_m_SelectionManager = InnerType.Field("m_SelectionManager");
		/// <summary>
		/// Returns the plugin's own SelectionManager, so calls on it act on the same object the
		/// plugin uses.
		/// </summary>
		public static SelectionManager m_SelectionManager(this LevelPlugin self) {
			return (SelectionManager)FieldInfo_m_SelectionManager.GetValue(self);
		}
		public static void m_SelectionManager(this LevelPlugin self, SelectionManager value) {
			FieldInfo_m_SelectionManager.SetValue(self, value);
		}

		public static FieldInfo FieldInfo_m_LevelManager = InnerType.Field("m_LevelManager");
		public static MLevelManager m_LevelManager(this LevelPlugin self) {
			return (MLevelManager)FieldInfo_m_LevelManager.GetValue(self);
		}
		public static void m_LevelManager(this LevelPlugin self, MLevelManager value) {
			FieldInfo_m_LevelManager.SetValue(self, value);
		}
	}
}
