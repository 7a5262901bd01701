using System;
using System.Reflection;
using Tomlet.Attributes;
using ModFramework.PluginSystem;
using System.Linq;

namespace ModFramework;

static public class PluginExtensions
{
    private static readonly Type _nonSerializedType = typeof(NonSerializedAttribute);
    private static readonly Type _tomlNonSerializedType = typeof(TomlNonSerializedAttribute);

    /// <summary>
    /// Properties marked [NonSerialized] or [TomlNonSerialized] are never copied.
    /// </summary>
    private static bool IsPropertySerialized(PropertyInfo prop)
    {
        // check if property is tagged as non-serialized
        if (Attribute.IsDefined(prop, _nonSerializedType))
            return false;
            
        // check if property is tagged as not part of toml
        if (Attribute.IsDefined(prop, _tomlNonSerializedType))
            return false;

        return true;
    }


    /// <summary>
    /// Copies loaded values onto the existing configData. Null values and read-only properties keep
    /// their current values, and a missing or unreadable file changes nothing.
    /// </summary>
    public static void LoadAndApplyPluginConfig<T>(this IPlugin plugin, T configData)
    {
        // load the config if it exists
        if (plugin.LoadConfig<T>(out var loadedConfig) && loadedConfig != null)
        {
            // store property info once
            var properties = configData
                .GetType()
                .GetRuntimeProperties()
                .Where(IsPropertySerialized)
                .ToList();

            // apply loaded values to the plugin
            foreach (var prop in properties)
            {
                var value = prop.GetValue(loadedConfig);
                // Value-type properties are never null, so they are always copied, zeros included.
                if (value != null && prop.CanWrite)
                {
                    prop.SetValue(configData, value);
                }
            }
        }
    }
}
