/*
 * Lets code call GetScrollViewer on an Xceed PropertyGrid by reflection, through an extension
 * method over a MethodInfo cached at type load.
 */
using System;
using System.Reflection;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "Xceed.Wpf.Toolkit, Version=3.7.0.0, Culture=neutral, PublicKeyToken=null" :: "Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid" ("Xceed.Wpf.Toolkit", "Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid")
    /// </summary>
    public static class Snag_PropertyGrid
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("Xceed.Wpf.Toolkit, Version=3.7.0.0, Culture=neutral, PublicKeyToken=null", "Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid");
        /// <summary>
        /// Invoked with an empty argument array, matching a method that takes no parameters. The
        /// returned object is cast to a WPF ScrollViewer.
        /// </summary>
        public static System.Windows.Controls.ScrollViewer GetScrollViewer(this Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid self){ return (System.Windows.Controls.ScrollViewer)(MethodInfo_GetScrollViewer.Invoke(self, new object[] {  })); }
        public static System.Reflection.MethodInfo MethodInfo_GetScrollViewer = HarmonyLib.AccessToolsExtensions.Method(Snag_PropertyGrid.InnerType, "GetScrollViewer", null, null);
        }
}
