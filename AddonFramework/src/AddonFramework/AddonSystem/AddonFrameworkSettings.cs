using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AddonFramework.AddonSystem
{
  /// <summary>
  /// File that represents the toolkit settings (deserialized)
  /// </summary>
  [Serializable]
  public class AddonFrameworkSettings
  {
    /// <summary>
    /// Path for the harmony log
    /// </summary>
    [XmlElement(ElementName = "LogPath")]
    public string HarmonyLogDirectoryFilePath { get; set; }
    /// <summary>
    /// Addons present within this file that are supposed to be loaded.
    /// </summary>
    [XmlArray("Addons")]
    [XmlArrayItem("Addon")]
    public List<AddonActivationEntry> Addons { get; set; }

    /// <summary>
    /// These defaults keep Addons and the log path non-null when the file omits those elements.
    /// </summary>
    public AddonFrameworkSettings()
    {
      Addons = new List<AddonActivationEntry>();
      HarmonyLogDirectoryFilePath = "";
    }

    [Serializable]
    public class AddonActivationEntry
    {
      /// <summary>
      /// An entry with no Enabled attribute counts as enabled, and so does every addon recorded for
      /// the first time.
      /// </summary>
      [XmlAttribute] public bool Enabled { get; set; } = true;

      public AddonActivationEntry() {}

      [XmlAttribute]
      public string? Id { get; set; }

      public AddonActivationEntry(IToolkitAddon addon) : this()
      {
        Id = addon.AddonId;
      }
    }
  }
}
