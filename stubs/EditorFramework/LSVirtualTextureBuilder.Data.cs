// Stand-in for the toolkit: LSVirtualTextureBuilder's generic setting of a texture layer.
namespace LSVirtualTextureBuilder.Data
{
    public struct VirtualTextureGenericSetting
    {
        public VirtualTextureGenericSetting(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
