/*
 * Discovers plugin assemblies under a MoonGlasses folder beside the entry executable, creates one
 * IToolkitPlugin per assembly, and activates each one according to an XML settings file. Init runs
 * the sequence: hook assembly resolution, create folders, load settings, set Harmony's log file,
 * initialize, activate, then save. The static Plugins list and settings object are shared, so
 * activation reads what LoadSettings filled and SaveSettings writes back what activation added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using HarmonyLib;
using LSFrameworkUI.Annotations;
using ModFramework;
using ModFramework.Extensions;
using Sentry;

namespace ModFramework.PluginSystem
{
    [PublicAPI]
    public static class PluginManager
    {
        private static readonly List<IToolkitPlugin> Plugins = new List<IToolkitPlugin>();

        private static readonly PluginLogger Log = new PluginLogger("ModFramework");
        public static string ExecutableDirectory { get; }
        public static string RootDirectory { get; }
        public static string CoreDirectory { get; }
        public static string ConfigDirectory { get; }
        public static string PluginsDirectory { get; }
        public static string LogsDirectory { get; }
        public static string SettingsFilePath { get; }
        private static readonly Type PluginType = typeof(IToolkitPlugin);

        private static readonly string PluginLoaderSettingsName = "ModFramework.xml";

        private static ModFrameworkSettings settings = new ModFrameworkSettings();

        /// <summary>
        /// Runs once before first use. It forces the invariant culture on the calling thread, then
        /// derives every folder from the entry assembly's location, e.g. &lt;exe
        /// dir&gt;/MoonGlasses/Config/ModFramework.xml for SettingsFilePath.
        /// </summary>
        static PluginManager()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = invariantCulture;
            Thread.CurrentThread.CurrentUICulture = invariantCulture;

            Assembly exec = Assembly.GetEntryAssembly();
            ExecutableDirectory = Path.GetDirectoryName(exec.Location);
            RootDirectory = Path.Combine(ExecutableDirectory, "MoonGlasses");
            CoreDirectory = Path.Combine(RootDirectory, "Core");
            ConfigDirectory = Path.Combine(RootDirectory, "Config");
            PluginsDirectory = Path.Combine(RootDirectory, "Plugins");
            LogsDirectory = Path.Combine(RootDirectory, "Logs");
            SettingsFilePath = Path.Combine(ConfigDirectory, PluginLoaderSettingsName);
        }

        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string fileName = new AssemblyName(args.Name).Name + ".dll";

            string path = Path.Combine(CoreDirectory, fileName);
            if (!File.Exists(path))
                path = Path.Combine(ExecutableDirectory, fileName);

            if (!File.Exists(path))
                return null;

            return Assembly.LoadFrom(path);
        }

        public static T GetToolkitPlugin<T>() where T : IToolkitPlugin
        {
            // Throws InvalidOperationException when no loaded plugin is of type T.
            return Plugins.OfType<T>().First();
        }

        public static void ActivatePlugins()
        {
            Log.Info("Activating plugins...");

            foreach (IToolkitPlugin plugin in Plugins)
            {
                // Each plugin is handled in its own try block, so one failure does not stop the
                // rest.
                try
                {
                    // Only use ModFrameworkSettings if the plugin id exists
                    if (!String.IsNullOrEmpty(plugin.PluginId))
                    {
                        // The first entry whose Id matches decides. A plugin seen for the first
                        // time gets a new entry and is still activated in this pass; Init's final
                        // SaveSettings persists that entry.
                        ModFrameworkSettings.ModActivationEntry entry =
                            settings.Plugins.FirstOrDefault(x => x.Id == plugin.PluginId);

                        // If not in the settings, add it
                        if (entry == null)
                        {
                            settings.Plugins.Add(new ModFrameworkSettings.ModActivationEntry(plugin));
                            // Otherwise, check if it's enabled. If not, don't load the plugin
                        }
                        else if (!entry.Enabled)
                            continue;
                    }

                    // Now activate the plugin
                    plugin.Activate();
                }
                catch (Exception ex)
                {
                    Log.Error($"Error activating plugin [{plugin.PluginId}]({plugin.FileName}):\n{ex}");
                    SentrySdk.CaptureException(ex);
                }
            }
        }

        public static void DeactivatePlugins()
        {
            // Calls Deactivate on every loaded plugin in list order, logging and reporting each
            // failure without stopping.
            foreach (IToolkitPlugin plugin in Plugins)
            {
                try
                {
                    plugin.Deactivate();
                }
                catch (Exception ex)
                {
                    Log.Error($"Error deactivating plugin [{plugin.PluginId}]({plugin.FileName}):\n{ex}");
                    SentrySdk.CaptureException(ex);
                }
            }
        }

        public static void SaveSettings()
        {
            // This check sits outside the try, so it throws to the caller; every later failure is
            // only logged and reported.
            string settingsPath = SettingsFilePath ?? throw new ArgumentNullException(nameof(SettingsFilePath));
            try
            {
                string settingsDir = Path.GetDirectoryName(settingsPath);
                if (!Directory.Exists(settingsDir))
                {
                    Directory.CreateDirectory(settingsDir);
                }

                XmlWriterSettings xmlSettings = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "  ",
                    Encoding = System.Text.Encoding.UTF8
                };

                using (XmlWriter writer = XmlWriter.Create(settingsPath, xmlSettings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ModFrameworkSettings));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace keeps the serializer from
                    // writing xsi and xsd declarations on the root element.
                    ns.Add("", "");
                    serializer.Serialize(writer, settings, ns);
                    Log.Info("Settings saved successfully to " + settingsPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to save settings at {settingsPath}:\n{ex}");
                SentrySdk.CaptureException(ex);
            }
        }

        public static void LoadSettings()
        {
            string settingsPath = SettingsFilePath;
            // A missing file keeps the current settings, which are the defaults on first run.
            if (!File.Exists(settingsPath))
                return;

            try
            {
                using (FileStream stream = File.OpenRead(settingsPath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ModFrameworkSettings));
                    // The ?? keeps settings non-null if deserialization returns null; on an
                    // exception, settings keep their previous value.
                    settings = (ModFrameworkSettings)serializer.Deserialize(stream) ?? new ModFrameworkSettings();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load settings at {settingsPath}:\n{ex}");
                SentrySdk.CaptureException(ex);
            }
        }

        private static void InitPlugins()
        {
            List<string> dlls = Directory.EnumerateFiles(PluginsDirectory, "*.dll", SearchOption.AllDirectories)
                .ToList();

            // A dll counts only inside a folder with its own name: Plugins/Foo/Foo.dll is loaded,
            // while Plugins/Foo/Bar.dll and Plugins/Foo.dll (folder name Plugins) are skipped.
            foreach (string dll in dlls)
            {
                // Ignore dlls in the plugin directory that aren't inside a folder of the same name
                if (Path.GetFileName(Path.GetDirectoryName(dll)) !=
                    Path.GetFileNameWithoutExtension(dll))
                    continue;

                Log.Debug($"Checking dll: {dll}");
                try
                {
                    Assembly asm = Assembly.LoadFrom(dll);
                    // Only the first type assignable to IToolkitPlugin, other than the interface
                    // itself, is used, so an assembly yields at most one plugin.
                    Type type = AccessTools.GetTypesFromAssembly(asm)
                        .FirstOrDefault(x => x != PluginType && PluginType.IsAssignableFrom(x));

                    if (type != null)
                    {
                        Log.Info($"Initializing plugin: {type}");
                        try
                        {
                            object obj = Activator.CreateInstance(type, true);

                            if (obj is IToolkitPlugin plugin)
                            {
                                // Initialize runs before the plugin is added, so a plugin whose
                                // Initialize throws is never added or activated.
                                plugin.Initialize(ConfigDirectory, asm);
                                Plugins.Add(plugin);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"Error initializing plugin:\n{ex}");
                            SentrySdk.CaptureException(ex);
                        }
                    }
                }
                catch (BadImageFormatException)
                {
                    Log.Debug($"DLL {dll} is not a valid assembly.");
                }
            }
        }

        public static void Init()
        {
            // The resolver is attached before any plugin loads, so plugin dependencies in Core or
            // beside the executable can be found.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
            // These folders must exist before InitPlugins enumerates PluginsDirectory;
            // CreateDirectory does nothing if a folder already exists.
            Directory.CreateDirectory(ConfigDirectory);
            Directory.CreateDirectory(PluginsDirectory);
            Directory.CreateDirectory(LogsDirectory);
            // Settings must be loaded before ActivatePlugins so stored Enabled flags apply.
            LoadSettings();

            // Decides the log file location using config setting. Defaults to Logs folder if the setting is invalid.
            string harmonylogPath = settings.HarmonyLogDirectoryFilePath;
            // The setting must name an existing directory; otherwise Logs is used, giving e.g.
            // <root>/Logs/harmony.log.
            if (String.IsNullOrWhiteSpace(harmonylogPath) || !Directory.Exists(harmonylogPath))
                harmonylogPath = LogsDirectory;
            harmonylogPath = Path.Combine(harmonylogPath, "harmony.log");

            Environment.SetEnvironmentVariable("HARMONY_LOG_FILE", harmonylogPath);
            if (File.Exists(harmonylogPath))
            {
                // The previous run's log is removed so this run starts a fresh file; a failed
                // delete is ignored.
                try {File.Delete(harmonylogPath);} catch {}
            }

            // This filter excludes the Debug and IL channels.
            PluginLogger.ChannelFilter = LogChannel.Info | LogChannel.Warn | LogChannel.Error;
            InitPlugins();
            ActivatePlugins();
            SaveSettings();
        }
    }
}
