using System.Reflection;

namespace AddonFramework.AddonSystem;

/// <summary>
/// Contract every addon implements, with identity given by AddonId and FileName, hooks for load,
/// activation and deactivation, and an entry point for patching by category.
/// </summary>
public interface IToolkitAddon
{
    /// <summary>
    /// The globally unique addon identifier.
    /// </summary>
    string AddonId { get; }

    /// <summary>
    /// The file name of the module.
    /// </summary>
    string FileName { get; }

    /// <summary>
    /// Invoked when the addon is loaded.
    /// </summary>
    void Initialize(string configDirectory, Assembly assembly);

    /// <summary>
    /// Invoked when the addon is activated.
    /// </summary>
    void Activate();

    /// <summary>
    /// Invoked when the addon is deactivated.
    /// </summary>
    void Deactivate();

    /// <summary>
    /// To be called when patching by category is wanted.
    /// </summary>
    /// <param name="category">Category of patch to perform</param>
    void PatchCategory(string category);
}
