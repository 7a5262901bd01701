/*
 * Object exposed to COM, so script in a hosted web page can read its name and the active level.
 */
using System.Security.Permissions;
using AddonFramework.AddonSystem;
using LS.ToolKit.AssetManagement;
using LSCSharpCore.Extensions;
using LSFramework.AssetManagement;
using LSFramework.Editor;
using LSFramework.ModEditor;
using LSFrameworkPluginCSharp;
using LSFrameworkPluginCSharp.EditorModels;
using LSFrameworkPluginCSharp.Hibiscus.Data;
using LSFrameworkPluginCSharp.Hibiscus.Document;
using LSFrameworkPluginCSharp.Hibiscus.Entity;
using LSFrameworkPluginCSharp.Hibiscus.View;
using MoonGlasses.Native;

namespace MoonGlasses.WebUI
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebUiHost
    {
        public string Name { get; set; }

        /// <summary>
        /// Returns null when no level is active.
        /// </summary>
        public string LevelName() => LsLevelManager.Instance.ActiveLevel?.Name;
    }
}
