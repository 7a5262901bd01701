/*
 * Exposes bitmaps and icons as static fields, loaded from this assembly's resources or from the
 * resource tables of other loaded plugin assemblies. Each nested class creates its own
 * ResourceManager and resolves its fields when that class is first touched. Both
 * ResourceManager-based lookups go through DefineObject, so a missing or wrongly typed resource
 * throws instead of leaving a null field.
 */
using System;
using System.IO;
using System.Resources;
using System.Xml.Serialization;
using UiLibrary.Extensions;

namespace MoonGlasses
{
    public struct ResourcesAdapter
    {
        private static System.Drawing.Icon DefineIcon(ResourceManager res, string objectName) => DefineObject<System.Drawing.Icon>(res, objectName);
        
        private static System.Drawing.Bitmap DefineBitmap(ResourceManager res, string objectName) => DefineObject<System.Drawing.Bitmap>(res, objectName);
        
        /// <summary>
        /// Builds a bitmap from raw image bytes, used for resources that the generated Properties
        /// classes expose as byte arrays.
        /// </summary>
        private static System.Drawing.Bitmap DefineBitmap(byte[] bytes)
        {
            var stream = new MemoryStream(bytes); // the bitmap reads from its stream for as long as it lives
            return new System.Drawing.Bitmap(stream);
        }
        
        /// <summary>
        /// GetObject yields null for an unknown name, and the "as T" cast yields null for a value
        /// of another type; both cases end in the exception. Because the callers are static field
        /// initializers, that exception surfaces as a TypeInitializationException on first use of
        /// the enclosing nested class.
        /// </summary>
        private static T DefineObject<T>(ResourceManager res, string objectName) where T : class
        {
            return res.GetObject(objectName) as T ?? throw new InvalidOperationException($"{typeof(T).Name} resource \"{objectName}\" could not be found.");
        }

        /// <summary>
        /// Built from byte arrays in this assembly, so no ResourceManager is needed here.
        /// </summary>
        public static class Icons
        {
            public static System.Drawing.Bitmap Package = DefineBitmap(Properties.Icons.Package);
            public static System.Drawing.Bitmap MoonGlasses = DefineBitmap(Properties.Icons.MoonGlassesRound);
        }

        public static class GlassesResources
        {
            /// <summary>
            /// Reads another assembly's resource table by its base name; the typeof reference only
            /// selects which loaded assembly to search.
            /// </summary>
            private static ResourceManager res = new ResourceManager("Glasses.Properties.Resources", typeof(Glasses.Splash).Assembly);
            
            public static System.Drawing.Icon EditorIcon = DefineIcon(res, "EditorIcon");
        }
        
        public static class WorldOutlinerIcons
        {
            private static ResourceManager res = new ResourceManager("WorldOutlinerPlugin.WorldOutliner.Resources.Icons", typeof(WorldOutlinerPlugin.WorldOutliner.WOPlugin).Assembly);
            public static System.Drawing.Bitmap FolderOpen = DefineBitmap(res, "Editor_Folder_Open");
        }
        
        public static class ContentBrowserIcons
        {
            private static ResourceManager res = new ResourceManager("LSFrameworkPlugin.ContentBrowserResources", typeof(LSFrameworkPlugin.ContentBrowser).Assembly);
            public static System.Drawing.Bitmap ScriptCharacter = DefineBitmap(res, "ilResources_Editor_ResourceScriptCharacter");
            public static System.Drawing.Bitmap ScriptGame = DefineBitmap(res, "ilResources_Editor_ResourceScriptGame");
            public static System.Drawing.Bitmap ScriptItem = DefineBitmap(res, "ilResources_Editor_ResourceScriptItem");
        }

        public static class LSFrameworkIcons
        {
            /// <summary>
            /// Uses the same assembly as ContentBrowserIcons but a different resource table.
            /// </summary>
            private static ResourceManager res = new ResourceManager("LSFrameworkPlugin.Icons", typeof(LSFrameworkPlugin.ContentBrowser).Assembly);
            
            public static System.Drawing.Bitmap WorldMapRenderer = DefineBitmap(res, "WorldMapRenderer");
        }
        
        public static class WikiHelp
        {
            private static ResourceManager res = new ResourceManager("WikiHelpPlugin.Properties.Resources", typeof(WikiHelpPlugin.WikiHelpInfo).Assembly);
            
            public static System.Drawing.Bitmap HelpIcon = DefineBitmap(res, "HelpIcon");
        }
    }
}
