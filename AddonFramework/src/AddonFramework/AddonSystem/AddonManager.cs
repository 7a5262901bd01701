/*
 * Finds, loads and runs toolkit addons from a folder tree beside the running executable, and keeps
 * their on/off state in an XML settings file. The static constructor fixes the directory layout,
 * and Init drives the rest in order: it hooks assembly resolution, creates folders, loads
 * settings, points the Harmony log file, loads addons, activates them and saves settings. The
 * Addons list and the settings object are shared static state across these steps. LoadSettings
 * must run before ActivateAddons because activation reads each addon's Enabled entry, and
 * SaveSettings runs last so that entries added for newly seen addons are written out.
 */
using System.Diagnostics;
using HarmonyLib;
using LSFrameworkUI.Annotations;
using Sentry;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using AddonFramework;

namespace AddonFramework.AddonSystem;

[PublicAPI]
public static class AddonManager
{
    /// <summary>
    /// Runs once, before the first use of any member. The culture change affects only the thread
    /// that first touches the class.
    /// </summary>
    static AddonManager()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

        // All paths hang off the entry assembly's folder, so the root is always "<exe
        // folder>/MoonGlasses" with Core, Config, Addons and Logs under it.
        ExecutableDirectory = Path.GetDirectoryName(
            Assembly.GetEntryAssembly()!.Location)!;
        RootDirectory = Path.Combine(ExecutableDirectory, "MoonGlasses");
        CoreDirectory = Path.Combine(RootDirectory, "Core");
        ConfigDirectory = Path.Combine(RootDirectory, "Config");
        AddonsDirectory = Path.Combine(RootDirectory, "Addons");
        LogsDirectory = Path.Combine(RootDirectory, "Logs");
        SettingsFilePath = Path.Combine(ConfigDirectory, AddonLoaderSettingsName);
    }

    private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
    {
        var assemblyName = new AssemblyName(args.Name).Name + ".dll";
        var path = Path.Combine(CoreDirectory, assemblyName);
        if (!File.Exists(path))
            path = Path.Combine(ExecutableDirectory, assemblyName);

        return File.Exists(path) ? Assembly.LoadFrom(path) : null;
    }

    public static string ExecutableDirectory { get; }
    public static string RootDirectory { get; }
    public static string CoreDirectory { get; }
    public static string ConfigDirectory { get; }
    public static string AddonsDirectory { get; }
    public static string LogsDirectory { get; }
    public static string SettingsFilePath { get; }

    /// <summary>
    /// Filled by InitAddons in file enumeration order, and both activation and deactivation walk it
    /// in that order.
    /// </summary>
    private static readonly List<IToolkitAddon> Addons = new();
    private static readonly AddonLogger Log = new("AddonFramework");
    private static readonly Type AddonType = typeof(IToolkitAddon);
    private const string AddonLoaderSettingsName = "AddonFramework.xml";
    /// <summary>
    /// Replaced by LoadSettings. The defaults stay in place when no file exists or loading fails.
    /// </summary>
    private static AddonFrameworkSettings settings = new();

    /// <summary>
    /// Returns the earliest loaded match. First throws InvalidOperationException when no loaded
    /// addon is a T.
    /// </summary>
    public static T GetToolkitAddon<T>() where T : IToolkitAddon
    {
        return GetToolkitAddons<T>().First();
    }

    /// <summary>
    /// Lazily filters the live list, so addons added after this call appear when the result is
    /// enumerated.
    /// </summary>
    public static IEnumerable<T> GetToolkitAddons<T>() where T : IToolkitAddon
    {
        return Addons.OfType<T>();
    }

    /// <summary>
    /// An addon with a null or empty AddonId is always activated and never recorded. A new id gets
    /// a settings entry before activation. An id whose entry is disabled is skipped. A throwing
    /// addon is logged and reported, and the loop goes on to the next one.
    /// </summary>
    public static void ActivateAddons()
    {
        Log.Info("Activating toolkit addons...");
        foreach (var addon in Addons)
            try
            {
                if (!string.IsNullOrEmpty(addon.AddonId))
                {
                    var addonEntry = settings.Addons.FirstOrDefault(x => x.Id == addon.AddonId);
                    if (addonEntry == null)
                    {
                        settings.Addons.Add(new AddonFrameworkSettings.AddonActivationEntry(addon));
                    }
                    else
                    {
                        if (!addonEntry.Enabled)
                            continue; // Skip disabled addon
                    }
                }

                addon.Activate();
            }
            catch (Exception ex)
            {
                Log.Error($"Error activating toolkit addon [{addon.AddonId}]({addon.FileName}):\n{ex}");
                SentrySdk.CaptureException(ex);
            }
    }

    /// <summary>
    /// Calls Deactivate on every loaded addon, including those skipped as disabled during
    /// activation, and isolates each failure.
    /// </summary>
    public static void DeactivateAddons()
    {
        foreach (var addon in Addons)
            try
            {
                addon.Deactivate();
            }
            catch (Exception ex)
            {
                Log.Error($"Error deactivating toolkit addon [{addon.AddonId}]({addon.FileName}):\n{ex}");
                SentrySdk.CaptureException(ex);
            }
    }

    public static void SaveSettings()
    {
        var path = SettingsFilePath ?? throw new ArgumentNullException(nameof(SettingsFilePath));
        try
        {
            var directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory!);

            var xmlWriterSettings = new XmlWriterSettings { Indent = true, IndentChars = "  ", Encoding = Encoding.UTF8 };

            // The using declaration disposes the writer when the try block ends, which flushes the
            // file before the success message.
            using var writer = XmlWriter.Create(path, xmlWriterSettings);
            var serializer = new XmlSerializer(typeof(AddonFrameworkSettings));
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding the
            // default xsi and xsd declarations to the root element.
            ns.Add("", ""); // Remove namespaces

            serializer.Serialize(writer, settings, ns);

            Log.Info($"Settings saved successfully to {path}");
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to save settings at {path}:\n{ex}");
            SentrySdk.CaptureException(ex);
        }
    }

    public static void LoadSettings()
    {
        var path = SettingsFilePath;
        // A missing file keeps the current settings. On a parse failure the previous settings also
        // stay, and the error goes to Trace and Sentry.
        if (!File.Exists(path))
            return;
        
        try
        {
            using var fileStream = File.OpenRead(path);
            var serializer = new XmlSerializer(typeof(AddonFrameworkSettings));
            settings = (AddonFrameworkSettings)serializer.Deserialize(fileStream) ?? new AddonFrameworkSettings();
        }
        catch (Exception ex)
        {
            Trace.WriteLine($"Failed to load settings at {path}:\n{ex}");
            SentrySdk.CaptureException(ex);
        }
    }

    private static void InitAddons()
    {
        var assemblies = Directory.EnumerateFiles(AddonsDirectory, "*.dll", SearchOption.AllDirectories).ToList();
        foreach (var assemblyFile in assemblies)
        {
            if (Path.GetFileName(Path.GetDirectoryName(assemblyFile)) !=
                Path.GetFileNameWithoutExtension(assemblyFile))
                continue;
            Log.Debug($"Checking dll: {assemblyFile}");
            try
            {
                var assembly = Assembly.LoadFrom(assemblyFile);

                // Takes the first type that can be assigned to IToolkitAddon, other than the
                // interface itself. Further such types in the same assembly are ignored.
                var mainType = AccessTools.GetTypesFromAssembly(assembly).FirstOrDefault(x => x != AddonType && AddonType.IsAssignableFrom(x));
                if (mainType == null)
                    continue;
                Log.Info($"Initializing toolkit addon: {mainType}");
                try
                {
                    // nonPublic allows a private parameterless constructor.
                    if (Activator.CreateInstance(mainType, nonPublic: true) is not IToolkitAddon addon)
                        continue;
                    // If Initialize throws, the addon is not added, so it is never activated or
                    // deactivated.
                    addon.Initialize(ConfigDirectory, assembly);
                    Addons.Add(addon);
                }
                catch (Exception ex)
                {
                    Log.Error($"Error initializing toolkit addon:\n{ex}");
                    SentrySdk.CaptureException(ex);
                }
            }
            catch (BadImageFormatException)
            {
                Log.Debug($"DLL {assemblyFile} is not a valid assembly.");
            }
        }
    }

    public static void Init()
    {
        // Registered before any addon loads, so the dependencies they reference can be found in
        // Core or beside the executable.
        AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;

        // Create folders if they don't already exist
        Directory.CreateDirectory(ConfigDirectory);
        Directory.CreateDirectory(AddonsDirectory);
        Directory.CreateDirectory(LogsDirectory);

        // Load settings
        LoadSettings();

        // Set env variable for log file to something other than the default location
        var harmonyLogDir = settings.HarmonyLogDirectoryFilePath;
        // Falls back to the Logs folder when the setting is blank or names a folder that does not
        // exist.
        if (string.IsNullOrWhiteSpace(harmonyLogDir) || !Directory.Exists(harmonyLogDir))
            harmonyLogDir = LogsDirectory;
        var harmonyLogFile = Path.Combine(harmonyLogDir, @"harmony.log");
        Environment.SetEnvironmentVariable("HARMONY_LOG_FILE", harmonyLogFile);
        // Deleting the previous file gives each run a fresh Harmony log. A locked file is left in
        // place.
        if (File.Exists(harmonyLogFile))
        {
            try
            {
                File.Delete(harmonyLogFile);
            }
            catch
            {
                // ignored, will just create another file
            }
        }

        // Set log filter
        AddonLogger.ChannelFilter = LogChannel.Info | LogChannel.Warn | LogChannel.Error;

        // Init Addons
        InitAddons();

        // Activate Addons
        ActivateAddons();

        // Save settings in case anything new was added
        SaveSettings();
    }
}
