namespace MoonGlasses.Native
{
    /// <summary>
    /// The scene of a level (ls::Scene): what a render frame draws.
    /// </summary>
    public class LsScene : RefNativeABI<LsScene, ls.Scene>
    {
    }
} // namespace MoonGlasses.Native
