using System.Reflection;
using ModFramework;

namespace AddonFramework;

/// <summary>
/// The generic layer an addon derives from: its logger and its config, loaded from &lt;AddonId&gt;.xml.
/// </summary>
public abstract class BaseToolkitAddon<TAddon, TConfig> : BaseToolkitPlugin
    where TAddon : BaseToolkitAddon<TAddon, TConfig>
    where TConfig : class, new()
{
    /// <summary>
    /// These are static per closed generic type, so each TAddon has its own Log and AddonConfig; a
    /// second instance overwrites them.
    /// </summary>
    public static AddonLogger Log { get; private set; }
    public static TConfig AddonConfig { get; private set; }

    protected BaseToolkitAddon(string id) : base(id)
    {
        Log = logger;
    }

    public override void Initialize(string configDirectory, Assembly assembly)
    {
        base.Initialize(configDirectory, assembly);
        // A missing or unreadable file yields a new TConfig. Null properties are then filled from
        // defaults and the result saved, so new fields reach the file.
        if (!LoadConfig(out TConfig config))
            config = new TConfig();
        UpdateMissingConfigProperties(config);
        AddonConfig = config;
        SaveConfig(config);
    }
}
