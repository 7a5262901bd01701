// Stand-in for the toolkit: LSVirtualTextureImport's models (texture layer settings, tokenized references, the virtual texture helper).
// Building virtual textures needs the engine's tools: the engine-bound calls fail or throw here. MModule and
// MVirtualTextureResource belong to LSFrameworkPlugin, which is built later: they are object in these signatures.
using System.Threading.Tasks;
using EditorFramework.Interfaces;
using EditorFramework.Services;
using LSCSharpCore;
using LSCSharpCore.Common;
using LSImport.Base;
using LSVirtualTextureBuilder;
using LSVirtualTextureBuilder.Data;

namespace LSVirtualTextureImport.Models
{
    public interface ITextureLayerSettings
    {
        VirtualTextureGenericSetting[] Settings { get; set; }
    }

    public interface IMutableTextureLayerSettings
    {
    }

    public interface IImportTextureLayerData
    {
    }

    public interface IStackedTextureSettings
    {
        ELayer Layer { get; }
    }

    public interface ITileSet
    {
    }

    public interface IIntermediateTextureLayerCollection
    {
        IResult<IIntermediateTextureLayerCollection> Initialize();

        IIntermediateSource<ELayer, IXVirtualTextureSource> ToIntermediateSource(Func<IImportTextureLayerData, IXVirtualTextureSource> sourceFactory);
    }

    public class TokenizedLayerReference
    {
        public TokenizedLayerReference(Path dataPath)
        {
            DataIntermediateFilePath = new IntermediateFilePath(dataPath);
        }

        public IntermediateFilePath DataIntermediateFilePath { get; }
    }

    public interface ITokenizedReferences
    {
        ITokenizer Tokenizer { get; }

        IDictionary<ELayer, string> LayerMap { get; }

        IResult<TokenizedLayerReference> GetReference(ELayer layer);
    }

    public class TokenizedReferences : ITokenizedReferences, IStackedTextureSettings
    {
        /// <summary>
        /// The layer configuration is ignored here; the map starts empty and fills only through
        /// Set.
        /// </summary>
        public TokenizedReferences(MVirtualTextureLayerConfig layerConfig)
        {
        }

        public ITokenizer Tokenizer => LSImport.Base.Tokenizer.Instance;

        public IDictionary<ELayer, string> LayerMap { get; } = new Dictionary<ELayer, string>();

        /// <summary>
        /// With no layer set, this gives Diffuse, the default of ELayer.
        /// </summary>
        public ELayer Layer => LayerMap.Keys.FirstOrDefault();

        public void Set(string tokenizedReference, ELayer layer)
        {
            LayerMap[layer] = tokenizedReference;
        }

        public IResult<TokenizedLayerReference> GetReference(ELayer layer)
        {
            return LayerMap.TryGetValue(layer, out var reference) && reference != null
                ? Result.Ok(new TokenizedLayerReference(reference))
                : Result.Fail<TokenizedLayerReference>("No reference for layer " + layer);
        }
    }

    public interface ILayerConfigProvider
    {
        MVirtualTextureLayerConfig Default { get; }

        IResult<MVirtualTextureLayerConfig> Guess(IList<Path> sourcePaths, out IList<(Path SourcePath, ELayer)> mapping);
    }

    public interface ISharedTextureSettingsProvider
    {
        IEnumerable<(string, IStackedTextureSettings)> GetSharedSettings(IStackedTextureSettings settings);
    }

    public interface ITokenizedReferencesProvider
    {
        IIntermediateFilePathsProvider IntermediateFilePathsProvider { get; }

        string GetTokenizedReference(IntermediateFilePaths intermediateFilePaths, ITokenizer tokenizer);

        ITokenizedReferences GetTokenizedReferences(MVirtualTextureLayerConfig layerConfig, IList<(Path SourcePath, ELayer Layer)> sourceMapping, string module, IPathProvider pathProvider, ITokenizer tokenizer);
    }

    public class TextureLayerSettings : ITextureLayerSettings
    {
        /// <summary>
        /// Both arguments are ignored here: Scale, the patch counts and Settings keep their initial
        /// values whatever layer is passed.
        /// </summary>
        public TextureLayerSettings(ELayer layer, ICompressionService compressionService)
        {
        }

        public ETextureScale Scale { get; set; }

        public bool AllowNonPowerOfTwo { get; set; }

        public int XPatches { get; set; } = 1;

        public int YPatches { get; set; } = 1;

        public VirtualTextureGenericSetting[] Settings { get; set; } = Array.Empty<VirtualTextureGenericSetting>();
    }

    public class IntermediateTextureLayerSettings : ITextureLayerSettings
    {
        public VirtualTextureGenericSetting[] Settings { get; set; } = Array.Empty<VirtualTextureGenericSetting>();
    }

    public class IntermediateTextureLayerSettingsDeserializer : IIntermediateSettingsDeserializer<ITextureLayerSettings>
    {
        public IntermediateTextureLayerSettingsDeserializer(ISettingsProvider<ITextureLayerSettings> settingsProvider, ELayer layer)
        {
        }
    }

    public class TextureLayerSourceDataProvider : ISourceDataProvider<IImportTextureLayerData, IMutableTextureLayerSettings>
    {
        public TextureLayerSourceDataProvider(IStackedTextureSettings stackedTextureSettings)
        {
            Layer = stackedTextureSettings?.Layer ?? ELayer.Diffuse;
        }

        public ELayer Layer { get; }
    }

    public class IntermediateTextureLayerCollectionValidator : IValidator<IIntermediateTextureLayerCollection>
    {
        private readonly IBackgroundSubtaskItem m_Task;

        public IntermediateTextureLayerCollectionValidator(IBackgroundSubtaskItem task)
        {
            m_Task = task;
        }

        public IResult Validate(IIntermediateTextureLayerCollection value)
        {
            if (value != null)
            {
                return Result.Ok();
            }
            // A null collection marks the subtask as failed before the failed result is returned.
            m_Task.Stage = EProgressStage.Error;
            return Result.Fail("No intermediate texture layers.");
        }
    }

    public class VirtualTextureFileExtensions : FileExtensions
    {
        public static VirtualTextureFileExtensions Instance { get; } = new VirtualTextureFileExtensions();

        private VirtualTextureFileExtensions()
            : base(".gtp")
        {
        }
    }

    public static class VirtualTextureIntermediateFileUtility
    {
        /// <summary>
        /// The paths come back unchanged; the path provider and the module are ignored here.
        /// </summary>
        public static IntermediateFilePaths ConvertToVirtualIntermediateFilePaths(IPathProvider pathProvider, IntermediateFilePaths intermediateFilePaths, string module)
        {
            return intermediateFilePaths;
        }
    }

    public static class TextureLayerIntermediateProvider
    {
        public static Task<IResult<IIntermediateTextureLayerCollection>> ConvertKvtxAndGenerateIntermediateLayersAsync(IEnumerable<Path> sourcePaths, object module, IBackgroundSubtaskItem task, object taskService, object progressService)
        {
            return Task.FromResult(Result.Fail<IIntermediateTextureLayerCollection>("Converting textures needs the engine's texture tools."));
        }
    }

    public static class VirtualTextureHelper
    {
        public static Guid? GetOrCreateTileSetGuid(IPathProvider pathProvider, MVirtualTextureLayerConfig layerConfig, object module)
        {
            // This gives null for every input here, so callers get no tile set GUID; CreateTileSet
            // below likewise gives null.
            return null;
        }

        public static ITileSet CreateTileSet(IPathProvider pathProvider, Dictionary<ELayer, Path> texturePaths, string packageName, ITileSet of)
        {
            return null;
        }

        public static MVirtualTextureLayerConfig GetLayer(object virtualTextureResource) => throw EngineNeeded();

        public static void SetAll(object virtualTextureResource, Dictionary<ELayer, ITextureLayerSettings> settings) => throw EngineNeeded();

        public static void UpdateSourceFile(object virtualTextureResource, Dictionary<ELayer, Path> texturePaths, PatchIndex patchIndex) => throw EngineNeeded();

        public static void UpdateGts(object virtualTextureResource, Dictionary<ELayer, Path> texturePaths, ITileSet tileSet, PatchIndex patchIndex) => throw EngineNeeded();

        private static Exception EngineNeeded() => new NotSupportedException("Building virtual textures needs the engine's tools.");
    }
}
