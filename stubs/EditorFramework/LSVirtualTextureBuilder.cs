// Stand-in for the toolkit: LSVirtualTextureBuilder, the virtual texture builder's layers, configurations, compression and sources.
using LSVirtualTextureBuilder.Data;
using LSVirtualTextureImport.Models;

namespace LSVirtualTextureBuilder
{
    public enum ELayer
    {
        Diffuse,
        NormalMap,
        PhysicsMap,
        Emissive,
    }

    public enum ETextureScale
    {
        One,
    }

    public enum MVirtualTextureLayerConfig
    {
        Basic,
        Detailed,
    }

    public interface ICompressionService
    {
    }

    public class XCompressionService : ICompressionService
    {
    }

    public interface IXVirtualTextureSource
    {
    }

    public class XVirtualTextureSource : IXVirtualTextureSource
    {
        /// <summary>
        /// Both arguments are ignored here: the source keeps no compression service and no layer
        /// data.
        /// </summary>
        public XVirtualTextureSource(ICompressionService compressionService, IImportTextureLayerData data)
        {
        }
    }

    public class VirtualTextureGenericSettings
    {
        private readonly List<VirtualTextureGenericSetting> m_Settings;

        public VirtualTextureGenericSettings(IEnumerable<VirtualTextureGenericSetting> settings)
        {
            m_Settings = settings.ToList();
        }

        public VirtualTextureGenericSetting[] AsArray() => m_Settings.ToArray();
    }

    public static class VirtualTextureGenericSettingsExtensions
    {
        public static VirtualTextureGenericSettings AsVirtualTextureGenericSettings(this VirtualTextureGenericSetting[] settings)
        {
            return new VirtualTextureGenericSettings(settings ?? Array.Empty<VirtualTextureGenericSetting>());
        }
    }
}
