/*
 * Reaches the message panel view's ClearButton field by reflection, typed as a WPF Button, and
 * exposes it as a getter and setter pair of extension methods.
 */
using System;
using System.Reflection;
using HarmonyLib;
using MessagePlugin.MVVM.Views;
using System.Windows.Controls;

namespace MoonGlasses.Snag {
    public static class Snag_MessagePanelView {

		public static Type InnerType = Snag.GetTypeFromAssembly("MessagePlugin, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MessagePlugin.MVVM.Views.MessagePanelView");

        public static FieldInfo FieldInfo_ClearButton = InnerType.Field("ClearButton");
        public static Button ClearButton(this MessagePanelView self) {
            return (Button)FieldInfo_ClearButton.GetValue(self);
        }
        /// <summary>
        /// Only the field reference changes, and this call updates nothing else in the view.
        /// </summary>
        public static void ClearButton(this MessagePanelView self, Button value) {
            FieldInfo_ClearButton.SetValue(self, value);
        }
    }
}
