/*
 * Reads and sets two Color fields of the WinForms ListView through reflection, with one pair of
 * same-named extension methods per field.
 */
using System;
using System.Drawing;
using System.Reflection;
using HarmonyLib;
using System.Windows.Forms;

namespace MoonGlasses.Snag {
	public static class Snag_ListView {

		public static Type InnerType = Snag.GetTypeFromAssembly("System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKey=00000000000000000400000000000000", "System.Windows.Forms.ListView");

		public static FieldInfo FieldInfo_odCacheForeColor = InnerType.Field("odCacheForeColor");
		/// <summary>
		/// Color is a struct, so the getter returns a copy, and changing the field needs the
		/// setter.
		/// </summary>
		public static Color odCacheForeColor(this ListView self) {
			return (Color)FieldInfo_odCacheForeColor.GetValue(self);
		}
		public static void odCacheForeColor(this ListView self, Color value) {
			// The Color is boxed for SetValue and then copied into the field.
			FieldInfo_odCacheForeColor.SetValue(self, value);
		}
		
		public static FieldInfo FieldInfo_odCacheBackColor = InnerType.Field("odCacheBackColor");
		public static Color odCacheBackColor(this ListView self) {
			return (Color)FieldInfo_odCacheBackColor.GetValue(self);
		}
		public static void odCacheBackColor(this ListView self, Color value) {
			FieldInfo_odCacheBackColor.SetValue(self, value);
		}
	}
}
