using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ModFramework.PluginSystem
{
  /// <summary>
  /// File that represents the toolkit settings (deserialized)
  /// </summary>
  [Serializable]
  public class ModFrameworkSettings
  {
    /// <summary>
    /// Path for the harmony log
    /// </summary>
    [XmlElement(ElementName = "LogPath")]
    public string HarmonyLogDirectoryFilePath { get; set; }
    /// <summary>
    /// Plugins present within this file that are supposed to be loaded.
    /// </summary>
    [XmlArray("Plugins")]
    [XmlArrayItem("Plugin")]
    public List<ModActivationEntry> Plugins { get; set; }

    public ModFrameworkSettings()
    {
      Plugins = new List<ModActivationEntry>();
      HarmonyLogDirectoryFilePath = "";
    }

    [Serializable]
    public class ModActivationEntry
    {
      [XmlAttribute] public bool Enabled { get; set; } = true;

      public ModActivationEntry() {}

      [XmlAttribute]
      public string? Id { get; set; }

      public ModActivationEntry(IToolkitPlugin plugin) : this()
      {
        Id = plugin.PluginId;
      }
    }
  }
}
