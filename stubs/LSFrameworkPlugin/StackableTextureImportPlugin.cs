// Stand-in for the toolkit: the stackable (virtual) texture import plugin. Importing needs the engine's tools:
// the stand-in's import fails.
using EditorFramework.Services;
using LSCSharpCore;
using LSCSharpCore.Common;
using LSFrameworkPlugin;
using LSFrameworkUI.Importer.VirtualTexture.ViewModel;
using LSVirtualTextureBuilder;

namespace StackableTextureImportPlugin
{
    public class MStackedTextureResource : MResource
    {
        public Guid TileSet { get; set; }

        public MStackedTextureResource SwitchConfig(MVirtualTextureLayerConfig layerConfig)
        {
            return this;
        }
    }

    public static class MMain
    {
        public static IResult<MStackedTextureResource> DoImportWork(string name, VirtualTextureResourceImporterHelper helper, ResourcePackage package, MModule module,
            IList<(ELayer Layer, Path SourcePath)> sourceLayers, IBackgroundSubtaskItem subtask)
        {
            return Result.Fail<MStackedTextureResource>("Importing a virtual texture needs the engine's tools.");
        }
    }
}
