// Stand-in for the toolkit: LSFrameworkUI's virtual texture resource importer helper.
namespace LSFrameworkUI.Importer.VirtualTexture.ViewModel
{
    public class VirtualTextureResourceImporterHelper
    {
    }
}
