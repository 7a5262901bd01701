// Stand-in for the toolkit: LSVirtualTextureBuilder's generic setting of a texture layer.
namespace LSVirtualTextureBuilder.Data
{
    public struct VirtualTextureGenericSetting
    {
    }
}
