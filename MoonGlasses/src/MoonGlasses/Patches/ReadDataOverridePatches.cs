/*
 * Overlays entries from DataOverride.zip in the addon root onto the game data folder. The archive
 * is opened once. Three kinds of request are then answered from a zip entry whose name matches the
 * path relative to GameDataPath: read-only opens through the framework's File.Open, stream
 * requests through XmlUrlResolver, and File.Exists checks. The file also registers an editor
 * plugin with a Ctrl+F8 menu entry. That entry records the current level and sandbox flag and
 * unloads the level, and the level is loaded again on the next EnableUI call.
 */
#nullable enable
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml;
using AddonFramework;
using AddonFramework.AddonSystem;
using EditorFramework;
using EoCPlugin;
using HarmonyLib;
using LSCSharpCore.IO;
using LSToolFramework;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using EditorFramework.Services;
using LSFrameworkPlugin;
using MoonGlasses.Native;
using File = System.IO.File;
using XmlFile = LSCSharpCore.IO.File;
using Path = LSCSharpCore.Path;

namespace MoonGlasses.Patches
{
    [HarmonyPatch]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class ReadDataOverridePatch
    {
        private static readonly Path DataOverridePath = (Path)Path.Combine(AddonManager.RootDirectory, "DataOverride.zip");
        /// <summary>
        /// Opened once when the type initializes and never closed here. When it is null, every
        /// lookup returns null and the original methods run.
        /// </summary>
        private static ZipArchive? OverrideFile = OpenOverrideFile();

        private static ZipArchive? OpenOverrideFile()
        {
            try
            {
                return ZipFile.OpenRead(DataOverridePath.StringPath);
            }
            catch (Exception e) when (e is IOException or InvalidDataException or UnauthorizedAccessException)
            {
                // Only I/O, invalid-archive and access errors count as having no override. Any
                // other exception escapes the static initializer.
                Addon.Log.Warn($"No data override read from {DataOverridePath.StringPath}: {e.Message}");
                return null;
            }
        }

        [HarmonyPatch(typeof(XmlFile), nameof(XmlFile.Open), typeof(Path), typeof(FileMode), typeof(FileAccess), typeof(FileShare), typeof(FileOptions), typeof(int))]
        [HarmonyPrefix]
        public static bool GetFileHandle(Path path, FileMode mode, FileAccess access,
                                                      FileShare share, FileOptions options, ref FileStream __result)
        {
            // Only opens that neither create nor write are redirected, for example FileMode.Open
            // with FileAccess.Read. ReadWrite includes the Write bit, so it goes to disk.
            if (mode == FileMode.Open && (access & FileAccess.Write) == 0)
            {
                var entry = GetOverrideEntry(path);
                if (entry != null)
                {
                    // The patched method returns a FileStream, so the zip entry stream is wrapped
                    // before replacing the result and skipping the original.
                    __result = FakeFileStream.Wrap(entry.Open());
                    return false;
                }
            }

            return true;
        }

        // override for XML URL resolver
        [HarmonyPatch(typeof(XmlUrlResolver), "GetEntity")]
        [HarmonyPrefix]
        public static bool XmlUrlResolver_GetEntity(ref object __result, Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            // Falls through to the original resolver unless the caller accepts a Stream.
            if (!ofObjectToReturn.IsAssignableFrom(typeof(Stream)))
                return true;

            // The URI's original text is treated as a path, so only URIs whose text starts with
            // the data path can match.
            var entry = GetOverrideEntry((Path)absoluteUri.OriginalString);
            if (entry == null)
                return true;

            __result = entry.Open();
            return false;
        }

        [HarmonyPatch(typeof(XmlFile), nameof(XmlFile.Exists))]
        [HarmonyPostfix]
        public static void File_Exists(Path path, ref bool __result)
        {
            // The original disk check runs first; this postfix can only turn false into true.
            if (!__result)
                // Also check override file
                __result = GetOverrideEntry(path) != null;
        }

        private static ZipArchiveEntry? GetOverrideEntry(Path path)
        {
            var dataPath = FrameworkClass.Instance.GameDataPath;
            // Paths that are not strictly longer than GameDataPath, or not under it, yield null.
            // The data root and outside paths are never overridden.
            if (path.StringPath == null || path.StringPath.Length <= dataPath.Length ||
                !path.StartsWith((Path)dataPath)) return null;

            // Example: if GameDataPath is "C:\G\Data\" with its trailing separator, then
            // "C:\G\Data\Mods\a.lsx" becomes the entry name "Mods/a.lsx", because zip entry names
            // use forward slashes.
            var fileName = path.StringPath.Substring(dataPath.Length).Replace("\\", "/");
            var entry = OverrideFile?.GetEntry(fileName);
            if (entry != null) Console.WriteLine($"Debug: Resolving data override entry `{fileName}`");

            return entry;
        }
    }

    [RunHook("PostInitPlugins_3")]
    public class EnableReloadLevelHotPatch
    {
        /// <summary>
        /// Run at the PostInitPlugins_3 hook, this adds the shared plugin instance to the plugin
        /// service.
        /// </summary>
        static void Run()
        {
            MacrosHelper.GetService<PluginService>().AddPlugin(ReloadLevelHotPatch.Instance);
        }
    }

    public class ReloadLevelHotPatch : PluginBase
    {
        /// <summary>
        /// The static click handler writes its pending-reload state into this single shared
        /// instance.
        /// </summary>
        public static ReloadLevelHotPatch Instance = new();

        /// <summary>
        /// Set by the menu click and consumed by Load; null means no reload is pending.
        /// </summary>
        private string? LevelToLoad;
        private bool SandboxMode;

        private static LevelPlugin LevelPluginInstance => FrameworkClass.Instance.ServiceManager!
            .GetService<PluginService>()!.GetPlugin<LevelPlugin>()!;

        public override bool Init() => true;

        public override bool Start()
        {
            AddMenuBarItem();
            return true;
        }

        public override bool Stop() => true;

        /// <summary>
        /// Whenever the framework calls EnableUI, a pending level is loaded.
        /// </summary>
        public override void EnableUI() => Load();

        private static void AddMenuBarItem()
        {
            var button = new System.Windows.Forms.ToolStripMenuItem
            {
                Name = "Reload level and story",
                Text = "Reload level and story (use if other crashes)",
                ShortcutKeys = System.Windows.Forms.Keys.F8 | System.Windows.Forms.Keys.Control,
                ShowShortcutKeys = true
            };
            button.Click += ReloadLevelAndStoryEvent;
            FrameworkClass.Instance.ServiceManager!.GetService<MenuBarService>()!.InsertSubMenuItem("File", button);
        }

        private static void ReloadLevelAndStoryEvent(object? sender, EventArgs e)
        {
            // The level name and sandbox flag are captured before unloading, so Load can restore
            // the same level in the same mode.
            Instance.SandboxMode = FrameworkClass.Instance.SandboxModeEnabled;
            Instance.LevelToLoad = LevelPluginInstance.GetCurrentLevelName();
            Unload(LevelPluginInstance);
        }

        private void Load()
        {
            if (LevelToLoad != null)
            {
                LevelPluginInstance.LoadLevel(LevelToLoad, SandboxMode);

                // Cleared only after LoadLevel is called, so a later EnableUI won't load the level
                // again.
                Clear();
            }
        }

        private void Clear()
        {
            LevelToLoad = null;
            SandboxMode = false;
        }

        private static void Unload(LevelPlugin levelPlugin)
        {
            // From LevelPlugin.UnloadLevel()
            levelPlugin.m_SelectionManager().ClearSelection();

            var saveService = FrameworkClass.Instance.ServiceManager.GetService<SaveService>();
            // Nothing is unloaded if a SaveService exists and FlushSaveTasks returns false.
            // LevelToLoad stays set in that case, so the next EnableUI still loads it.
            if (saveService == null || saveService.FlushSaveTasks())
            {
                FrameworkClass.Instance.ServiceManager.GetService<InteractionModeService>().ActivateDefaultInteractionMode();
                // If we unload when no active level, this throws a null pointer
                if (EclLevelManager.Instance.ActiveLevel != null)
                    levelPlugin.m_LevelManager().UnloadLevel();
            }
        }
    }
}
