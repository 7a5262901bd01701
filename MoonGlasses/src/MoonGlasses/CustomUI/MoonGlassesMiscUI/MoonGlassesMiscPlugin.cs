using EditorFramework;
using LSToolFramework;
using MoonGlasses.Native;

namespace MoonGlasses.CustomUI.MoonGlassesMiscUI
{
    /// <summary>
    /// The toolkit plugin that holds MoonGlasses' miscellaneous editor hooks.
    /// </summary>
    public class MoonGlassesMiscPlugin : PluginBase
    {
        /// <summary>
        /// Single shared instance, and the private constructor prevents any other.
        /// </summary>
        public static readonly MoonGlassesMiscPlugin Instance = new();

        private MoonGlassesMiscPlugin()
        {
        }

        /// <summary>
        /// Init, Start and Stop do nothing and always report success.
        /// </summary>
        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;

        /// <summary>
        /// Puts the engine's visual streaming back to its normal mode after a render held it.
        /// </summary>
        public static void EnableVisualStreaming()
        {
            Framework.c0c_SetVisualStreamSystemMode(0);
        }
    }
}
