/*
 * Reads and replaces the property grid held by an animation property panel, reaching the field by
 * reflection through a getter and setter pair of extension methods.
 */
using System;
using System.Reflection;
using HarmonyLib;
using LSFrameworkPlugin;
using VisualHint.SmartPropertyGrid;

namespace MoonGlasses.Snag {
    public static class Snag_AnimationPropertyPanel {

		public static Type InnerType = Snag.GetTypeFromAssembly("LSFrameworkPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSFrameworkPlugin.AnimationPropertyPanel");

        public static FieldInfo FieldInfo_propertyGrid1 = InnerType.Field("propertyGrid1");
        /// <summary>
        /// PropertyGrid here is the VisualHint type, since System.Windows.Forms is not imported.
        /// </summary>
        public static PropertyGrid propertyGrid1(this AnimationPropertyPanel self) {
            return (PropertyGrid)FieldInfo_propertyGrid1.GetValue(self);
        }
        public static void propertyGrid1(this AnimationPropertyPanel self, PropertyGrid value) {
            FieldInfo_propertyGrid1.SetValue(self, value);
        }
    }
}
