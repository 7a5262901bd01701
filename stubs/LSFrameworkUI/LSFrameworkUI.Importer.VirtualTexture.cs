// Stand-in for the toolkit: LSFrameworkUI's virtual texture import plugin and its task and progress services.
namespace LSFrameworkUI.Importer.VirtualTexture
{
    public class VirtualTextureImportPlugin
    {
        public static VirtualTextureImportPlugin Instance { get; } = new VirtualTextureImportPlugin();

        public object TaskServiceInstance { get; set; }

        public object ProgressServiceInstance { get; set; }
    }
}
