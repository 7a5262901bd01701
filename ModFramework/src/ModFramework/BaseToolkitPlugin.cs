/*
 * Base class for plugins that patch their own assembly with Harmony and keep an XML settings file.
 * The constructor fixes the id used for logging, for Harmony and for the config file name.
 * Initialize must then supply the config directory and assembly, because both patching methods
 * return early while the assembly is unset. Each patch step runs the assembly's RunHook handlers
 * for the category before applying that category's Harmony patches.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using HarmonyLib;
using LSFrameworkUI.Annotations;
using ModFramework.PluginSystem;
using AddonFramework;
using AddonFramework.AddonSystem;
using RunHook = AddonFramework.AddonSystem.RunHook;
using Sentry;

namespace ModFramework
{
  [PublicAPI]
  [MeansImplicitUse]
  public abstract class BaseToolkitPlugin : IToolkitPlugin, IToolkitAddon
  {
    private Assembly pluginAssembly;

    public string PluginId { get; }

    public string AddonId => PluginId;

    public string FileName { get; private set; }
    
    protected AddonLogger logger;

    private Harmony HarmonyInstance { get; }
    public string ConfigFilePath { get; private set; }

    public void PatchCategory(string category)
    {
      logger.Info("Started patching category '" + category + "'.");
      try
      {
        // Before Initialize nothing is patched, but both log lines are still written.
        if (pluginAssembly == null) return;
        // The category's hooks run before Harmony applies that category's patches.
        RunHook.RunCategory(pluginAssembly, category);
        HarmonyInstance.PatchCategory(pluginAssembly, category);
      }
      finally
      {
        logger.Info("Patching category '" + category + "' finished.");
      }
    }

    public virtual void Activate()
    {
      logger.Info("Started patching uncategorized.");
      try
      {
        if (pluginAssembly == null) return;
        RunHook.RunCategory(pluginAssembly, null);
        HarmonyInstance.PatchAllUncategorized(pluginAssembly);
      }
      finally
      {
        logger.Info("Patching uncategorized finished.");
      }
    }

    public virtual void Deactivate()
    {
      // Removes patches owned by this plugin's Harmony id, then runs the assembly's cleanup hooks.
      HarmonyInstance.UnpatchAll(PluginId);
      if (pluginAssembly != null) RunHook.CleanupAll(pluginAssembly);
    }

    public virtual bool LoadConfig<T>([NotNullWhen(true)] out T? result)
    {
      result = default;
      var filePath = ConfigFilePath;
      try
      {
        if (File.Exists(filePath))
        {
          using (var xmlStream = File.OpenRead(filePath))
          {
            var xmlSerializer = new XmlSerializer(typeof(T));
            result = (T)xmlSerializer.Deserialize(xmlStream);
            // A file that deserializes to null counts as failure. A missing file also returns
            // false, and nothing is logged.
            return result != null;
          }
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine($"Failed to load settings at {filePath}:\n{e}");
        SentrySdk.CaptureException(e);
      }
      return false;
    }

    public virtual void SaveConfig<T>( T settings )
    {
      var filePath = ConfigFilePath;
      try
      {
        var configFileInfo = new FileInfo(filePath);
        var outputDirectory = configFileInfo.Directory;
        if (outputDirectory is { Exists: false })
          configFileInfo.Directory.Create();

        // Serializing into memory first means a serializer exception leaves any existing file
        // untouched.
        using var memoryStream = new MemoryStream();
        var xmlSerializer = new XmlSerializer(typeof(T));
        xmlSerializer.Serialize(memoryStream, settings);
        File.WriteAllBytes( filePath, memoryStream.ToArray() );
      }
      catch(Exception e)
      {
        Trace.WriteLine($"Failed to save settings at {filePath}:\n{e}");
        SentrySdk.CaptureException(e);
      }
    }

    /// <summary>
    /// Fills each null property of config with the value a fresh parameterless instance holds, and
    /// returns true if any was filled so the caller can save. Non-null values, including all value
    /// types, are left alone.
    /// </summary>
    protected bool UpdateMissingConfigProperties<T>(T config) where T : class
    {
      var defaultConfig = Activator.CreateInstance<T>();
      var type = typeof(T);
      var hasMissingValue = false;

      foreach (var propertyInfo in type.GetProperties())
      {
        var value = propertyInfo.GetValue(config);
        if (value != null) continue;

        var defaultValue = propertyInfo.GetValue(defaultConfig);
        propertyInfo.SetValue(config, defaultValue);
        logger.Info($"Added missing property {propertyInfo.Name} with default value");
        hasMissingValue = true;
      }

      return hasMissingValue;
    }

    public virtual void Initialize(string configDirectory, Assembly assembly)
    {
      // For example, id Foo with directory cfg gives cfg combined with Foo.xml.
      ConfigFilePath = Path.Combine(configDirectory, PluginId + ".xml");
      pluginAssembly = assembly;
      FileName = pluginAssembly.GetName().Name;
    }

    protected BaseToolkitPlugin(string id)
    {
      PluginId = id;
      FileName = "";
      logger = new AddonLogger(PluginId);
      HarmonyInstance = new Harmony(PluginId);
    }
  }
}
