/*
 * Gives reflective get and set access to two controls of the content browser: its tree image list
 * and its package tree view. Each field is looked up once, when the class is first used, and
 * reused by every call.
 */
using HarmonyLib;
using System.Reflection;
using LSFrameworkPlugin;
using System.Windows.Forms;
using System;

namespace MoonGlasses.Snag {

    public static class Snag_ContentBrowser {

		public static Type InnerType = Snag.GetTypeFromAssembly("LSFrameworkPlugin, Version=1.0.0.1, Culture=neutral, PublicKeyToken=null", "LSFrameworkPlugin.ContentBrowser");

        public static FieldInfo FieldInfo_ilTreeview = InnerType.Field("ilTreeview");
        public static ImageList ilTreeview(this ContentBrowser self) {
            return (ImageList)FieldInfo_ilTreeview.GetValue(self);
        }
        public static void ilTreeview(this ContentBrowser self, ImageList value) {
            FieldInfo_ilTreeview.SetValue(self, value);
        }

        public static FieldInfo FieldInfo_tvPackages = InnerType.Field("tvPackages");
        /// <summary>
        /// The returned TreeView is the browser's own control, not a copy.
        /// </summary>
        public static TreeView tvPackages(this ContentBrowser self) {
            return (TreeView)FieldInfo_tvPackages.GetValue(self);
        }
        public static void tvPackages(this ContentBrowser self, TreeView value) {
            FieldInfo_tvPackages.SetValue(self, value);
        }
    }
}
