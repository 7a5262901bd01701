/*
 * Base class for plugins. The constructor records the id, the assembly that called the
 * constructor, and a Harmony instance named after the id. Initialize must run before LoadConfig or
 * SaveConfig, because it is what sets ConfigFilePath. Activate applies every Harmony patch found
 * in the plugin's assembly, and Deactivate removes the patches registered under the id. Config is
 * read and written as TOML, and failures are traced rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.IO;
using System.Text;
using HarmonyLib;
using Tomlet;
using ModFramework.PluginSystem;

namespace ModFramework;

public abstract class BasePlugin : IPlugin
{
    public string PluginId { get; }
    public string FileName { get; }
    public Harmony HarmonyInstance { get; }
    public string ConfigFilePath { get; private set; }
    private readonly Assembly _thisAssembly;
    
    // called explicitly by plugin manager
    public virtual void Activate()
    {
        HarmonyInstance.PatchAll(_thisAssembly);
    }

    // called explitly by plugin manager
    public virtual void Deactivate()
    {
        // Passing the id limits the removal to patches owned by this plugin's Harmony id.
        HarmonyInstance.UnpatchAll(PluginId);
    }

    /// <summary>
    /// Returns false when the file is missing, when parsing throws, or when parsing yields null;
    /// result stays default in those cases.
    /// </summary>
    public virtual bool LoadConfig<T>([NotNullWhen(true)] out T result)
    {
        result = default;

        string filePath = ConfigFilePath;
        try
        {
            if (File.Exists(filePath))
            {
                var toml = File.ReadAllText(filePath, Encoding.UTF8);
                result = TomletMain.To<T>(toml);
                return result != null;
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Failed to load settings at {filePath}:\n{e}");
        }

        return false;
    }

    public virtual void SaveConfig<T>(T settings)
    {
        string filePath = ConfigFilePath;
        try
        {
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create();

            var toml = TomletMain.TomlStringFrom<T>(settings);
            // A blank serialization writes nothing, so an existing file is left unchanged.
            if (!string.IsNullOrWhiteSpace(toml))
            {
                File.WriteAllText(filePath, toml, Encoding.UTF8);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Failed to save settings at {filePath}:\n{e}");
        }
    }

    public virtual void Initialize(string configDirectory)
    {
        // For example, id "foo" and directory "cfg" give "cfg/foo.toml".
        ConfigFilePath = Path.Combine(configDirectory, PluginId + ".toml");
    }

    public BasePlugin(string id)
    {
        PluginId = id;
        
        // ensure we reference correct assembly
        _thisAssembly = Assembly.GetCallingAssembly();
        // This is the assembly's simple name, not a path or a file extension.
        FileName = _thisAssembly.GetName().Name;
        
        HarmonyInstance = new Harmony(PluginId);
    }
}
