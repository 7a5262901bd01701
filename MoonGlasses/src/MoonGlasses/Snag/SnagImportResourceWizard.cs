/*
 * Exposes four fields of the import resource wizard as same-named getter and setter extension
 * methods backed by reflection: its package combo box, two labels and an options property grid.
 * Each FieldInfo is looked up once, when the class is first used.
 */
using EoCPlugin;
using HarmonyLib;
using LSFramework.Common;
using LSFrameworkPlugin;
using SystemWinFormsTimer = System.Windows.Forms.Timer;
using System;
using System.Reflection;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace MoonGlasses.Snag {
	public static class Snag_ImportResourceWizard {

		public static Type InnerType = Snag.GetTypeFromAssembly("LSFrameworkPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSFrameworkPlugin.ImportResourceWizard");

		public static FieldInfo FieldInfo_cbPackage = InnerType.Field("cbPackage");
		/// <summary>
		/// ComboBox and Label come from System.Windows.Forms, and the cast fails if the field holds
		/// another type.
		/// </summary>
		public static ComboBox cbPackage(this ImportResourceWizard self) {
			return (ComboBox)FieldInfo_cbPackage.GetValue(self);
		}
		public static void cbPackage(this ImportResourceWizard self, ComboBox value) {
			FieldInfo_cbPackage.SetValue(self, value);
		}

		public static FieldInfo FieldInfo_lblName = InnerType.Field("lblName");
		public static Label lblName(this ImportResourceWizard self) {
			return (Label)FieldInfo_lblName.GetValue(self);
		}
		public static void lblName(this ImportResourceWizard self, Label value) {
			FieldInfo_lblName.SetValue(self, value);
		}

		public static FieldInfo FieldInfo_lblPackage = InnerType.Field("lblPackage");
		public static Label lblPackage(this ImportResourceWizard self) {
			return (Label)FieldInfo_lblPackage.GetValue(self);
		}
		public static void lblPackage(this ImportResourceWizard self, Label value) {
			FieldInfo_lblPackage.SetValue(self, value);
		}

		/// <summary>
		/// PropertyGrid is aliased to the VisualHint type because both that namespace and
		/// System.Windows.Forms are imported, and each defines a PropertyGrid.
		/// </summary>
		public static FieldInfo FieldInfo_pgOptions = InnerType.Field("pgOptions");
		public static PropertyGrid pgOptions(this ImportResourceWizard self) {
			return (PropertyGrid)FieldInfo_pgOptions.GetValue(self);
		}
		public static void pgOptions(this ImportResourceWizard self, PropertyGrid value) {
			FieldInfo_pgOptions.SetValue(self, value);
		}
	}
}
