namespace ModFramework.PluginSystem;

/// <summary>
/// Plugin contract; config is read and written through SaveConfig and LoadConfig.
/// </summary>
public interface IPlugin
{
    string PluginId { get; }
    string FileName { get; }
    string ConfigFilePath { get; }
    void Initialize(string configDirectory);
    void Activate();
    void Deactivate();    

    // Save the config in some file format
    void SaveConfig<T>(T config);
    
    // Load the config from some config file format
    bool LoadConfig<T>(out T result);    
}
