/*
 * Calls the file access object's HasDeveloperPermissions method and reads or sets its
 * IsBuildExternal property through reflection. The lookups use the null-conditional operator, so
 * if the type is not found the members stay null and the static constructor logs the missing
 * method.
 */
using HarmonyLib;
using AddonFramework;
using EoCPlugin;
using EditorFramework.IO;
using System.Reflection;
using System;

namespace MoonGlasses.Snag {
	public static class Snag_FileAccess {

		public static Type InnerType = Snag.GetTypeFromAssembly("EditorFramework, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "EditorFramework.IO.FileAccess");

		public static MethodInfo MethodInfo_HasDeveloperPermissions = InnerType?.Method("HasDeveloperPermissions", null, null);
		public static PropertyInfo PropertyInfo_IsBuildExternal = InnerType?.Property("IsBuildExternal");

		static Snag_FileAccess() {
			// Runs after the static field initializers, so the lookup result is already set;
			// Log?.Error writes nothing when there is no log.
			if (MethodInfo_HasDeveloperPermissions == null)
				BaseToolkitAddon<Addon,Addon.Config>.Log?.Error($"Snag_FileAccess: MethodInfo_HasDeveloperPermissions is null!");
		}

		public static bool HasDeveloperPermissions(this FileAccess self) {
			return (bool)MethodInfo_HasDeveloperPermissions.Invoke(self, Array.Empty<object>());
		}

		public static bool IsBuildExternal(this FileAccess self) {
			return (bool)PropertyInfo_IsBuildExternal.GetValue(self);
		}
		public static void IsBuildExternal(this FileAccess self, bool value) {
			PropertyInfo_IsBuildExternal.SetValue(self, value);
		}
	}
}
