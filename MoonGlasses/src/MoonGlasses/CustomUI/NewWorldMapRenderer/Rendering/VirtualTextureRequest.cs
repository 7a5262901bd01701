/*
 * Builds a minimap virtual texture for one level map and writes the new resource's GUID into a
 * world map metadata file. Process writes two small placeholder images and passes the final
 * diffuse image and those placeholders to CreateVirtualTextureResourceAsync. That method converts
 * the sources to intermediate layers, validates them, imports a resource into the Minimaps
 * package, rewrites its tile set and layer settings patch by patch, and imports again with
 * overwrite. The nested providers give the import pipeline fixed choices: a detailed layer config
 * with the caller's layer mapping, no shared settings, unscaled layer settings with the patch
 * counts, and intermediate paths under a per-level Minimaps folder. Patch-specific paths carry the
 * "_%x_%y" placeholder until they are expanded for each patch index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EditorFramework.Extensions;
using EditorFramework.Interfaces;
using JeremyAnsel.DirectX.Dxgi;
using LSCSharpCore;
using LSCSharpCore.Extensions;
using LSFrameworkPlugin;
using LSFrameworkUI.Importer.VirtualTexture.ViewModel;
using LSImport.Base;
using LSVirtualTextureBuilder;
using LSVirtualTextureImport.Models;
using Path = LSCSharpCore.Path;
using VirtualTextureImportPlugin = LSFrameworkUI.Importer.VirtualTexture.VirtualTextureImportPlugin;
using Framework = MoonGlasses.Native.Framework;
using Directory = LSCSharpCore.IO.Directory;
using File = LSCSharpCore.IO.File;
using ImageMagick;
using LSCSharpCore.Common;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

/// <summary>
/// Holds the inputs for one minimap build. Process reads these fields, changes _metaData and saves
/// it to _lsfPath, and reports progress and errors through _vtTask.
/// </summary>
internal class VirtualTextureRequest
{
    private Path _lsfPath;
    private string _levelName;
    /// <summary>
    /// Changed in place by Process, which sets texturePath and then saves this object to _lsfPath.
    /// </summary>
    private Native.WorldMapMetaData _metaData;
    private MapTextureFileDef _def;
    /// <summary>
    /// Patch counts per axis. When both are 1 or less, paths are not expanded per patch and the
    /// data token is replaced by the mods path instead of being removed.
    /// </summary>
    private int _numPatchesX;
    private int _numPatchesY;
    /// <summary>
    /// Owner of _vtTask. Process hands _vtTask back to it in its finally block, so the subtask is
    /// finalized on success, on early return and on exceptions.
    /// </summary>
    private EditorFramework.Services.IBackgroundTaskItem _backgroundTaskItem;
    private EditorFramework.Services.IBackgroundSubtaskItem _vtTask;

    public VirtualTextureRequest(
        Path lsfPath,
        string levelName,
        Native.WorldMapMetaData metaData,
        MapTextureFileDef def,
        int numPatchesX,
        int numPatchesY,
        EditorFramework.Services.IBackgroundTaskItem backgroundTaskItem,
        EditorFramework.Services.IBackgroundSubtaskItem vtTask
    )
    {
        _lsfPath = lsfPath;
        _levelName = levelName;
        _metaData = metaData;
        _def = def;
        _numPatchesX = numPatchesX;
        _numPatchesY = numPatchesY;
        _backgroundTaskItem = backgroundTaskItem;
        _vtTask = vtTask;
    }

    /// <summary>
    /// Returns no value. Success shows as the metadata file being saved with the new GUID. Failure
    /// shows as an Error stage on _vtTask and a log entry.
    /// </summary>
    public async Task Process()
    {
        // Progress moves 0.1, 0.4, 0.9 and 1.0 here. The import helper also sets 0.8 each time it
        // runs.
        this._vtTask.Progress = 0.1f;
        var activeMod = LSFrameworkPlugin.FrameworkPlugin.MModManager.ActiveMod;
        // The native framework supplies the "Minimaps" package, with the "Generated" argument, for
        // the active mod's module.
        var package = MinimapResourcePackage(activeMod);

        var tmpRoot = Path.Combine(Path.GetTempPath(), "MoonGlasses", "MinimapRenders");
        Directory.CreateDirectory((Path)tmpRoot);

        var nmPath = (Path)Path.Combine(tmpRoot, "NM.png");
        var pmPath = (Path)Path.Combine(tmpRoot, "PM.png");
        try
        {
            // The placeholder images are written only when missing, so later runs reuse the files
            // in the temp folder. Each is a solid 16x16 color, so every sample returns the same
            // value.
            if (!File.Exists(nmPath))
            {
                using var image = new MagickImage(MagickColor.FromRgba(128, 128, 255, 255), 16, 16);
                image.Write(nmPath.StringPath);
            }

            if (!File.Exists(pmPath))
            {
                using var image = new MagickImage(MagickColor.FromRgba(0, 128, 128, 255), 16, 16);
                image.Write(pmPath.StringPath);
            }

            var resourceImporterHelper = new VirtualTextureResourceImporterHelper();
            // For a level "L" and map "M", the name is "MINIMAP_L_M". It names the imported
            // resource and is also passed as the module string for intermediate paths.
            var name = $"MINIMAP_{_levelName}_{_def.mapName}";

            this._vtTask.Progress = 0.4f;

            // note:
            // while the engine regards having both NormalMap and PhysicsMap as invalid usage of virtual textures
            // we do not care.
            // for our purposes those maps must always spit out data that is equal to default image
            // so that if we map a level texture like OUT_A1 to MINIMAP_{LevelName}_{MapNameForRelevantBaldur}
            // it will act as undefined and get overridden by whatever bg color we set in ui
            var generatedResult = await CreateVirtualTextureResourceAsync(new List<(ELayer, Path)>(3)
            {
                (ELayer.Diffuse, _def.GetPath(EWorldMapTextureType.Final, new WildcardPatchIndex())),
                (ELayer.NormalMap, nmPath),
                (ELayer.PhysicsMap, pmPath)
            }, package, resourceImporterHelper, name, activeMod, _numPatchesX, _numPatchesY);

            // On failure the metadata is left untouched; the finally block still finalizes the
            // subtask.
            if (!generatedResult.Is(LSCSharpCore.Common.EResult.Ok))
            {
                Addon.Log.Error("Failed to create VirtualTextureResource: " + generatedResult.Message);
                _vtTask.Stage = EditorFramework.Services.EProgressStage.Error;
                return;
            }

            Addon.Log.Debug($"VirtualTextureResource created: {generatedResult.Value.GUID}");

            this._vtTask.Progress = 0.9f;

            // Exactly one entry must come back for the single path. Any other count counts as a
            // checkout failure, and the file is not saved.
            if (EditorFramework.IO.FileAccess.Instance.PrepareForSave(new List<Path> { _lsfPath }).ToList().Count != 1)
            {
                _vtTask.Stage = EditorFramework.Services.EProgressStage.Error;
                Addon.Log.Error(Result.Fail("WorldMapMetaData lsf could not be checked out: " + _lsfPath.StringPath).Message);
                return;
            }

            // The GUID is stored as a string and the file is saved only after that assignment, so
            // the saved file holds the new reference.
            _metaData.texturePath = generatedResult.Value.GUID.ToString();
            _metaData.FileIO.SaveFile(_lsfPath);

            this._vtTask.Progress = 1.0f;
            Result.Ok();
        }
        finally
        {
            // Runs on every exit path, including the early returns above.
            _backgroundTaskItem.FinalizeSubtask(_vtTask);
        }
    }

    /// <summary>
    /// Unsafe because the module is passed to native code as a raw pointer.
    /// </summary>
    private static unsafe ResourcePackage MinimapResourcePackage(MModule module)
    {
        return Framework.GetMinimapResourcePackage("Minimaps", (void*)module.GetModule(), "Generated");
    }

    /// <summary>
    /// Produces the resource in two import passes. The first creates it with a fresh GUID. Then,
    /// per patch, the intermediate settings are read and the tile set, layer settings, source files
    /// and GTS entries are updated. When any layer has a reference, a second import with overwrite
    /// follows. Each failing step returns its failure through Result.Propagate or Result.Fail.
    /// </summary>
    private async Task<IResult<MVirtualTextureResource>> CreateVirtualTextureResourceAsync(
        IList<(ELayer Layer, Path SourcePath)> sourceLayers,
        ResourcePackage package,
        VirtualTextureResourceImporterHelper resourceImporterHelper,
        string name,
        MModule module,
        int xPatches,
        int yPatches)
    {
        var layerConfigProvider = new LayerConfigProvider(sourceLayers);
        var versionControlWrapper = LSFrameworkUI.Importer.VersionControlWrapper.Instance;
        var importPlugin = VirtualTextureImportPlugin.Instance;
        
        // This compression service instance is used by the layer settings factory and by the
        // intermediate source built below.
        var compressionService = new XCompressionService();
        Func<LSVirtualTextureBuilder.ELayer, LSImport.Base.ISettingsProvider<LSVirtualTextureImport.Models.ITextureLayerSettings>> settingsProviderFactory = layer => new MinimapLayerSettingsProvider(compressionService, layer, xPatches, yPatches);

        // Only the paths are handed over, in sourceLayers order. The conversion gets its own
        // subtask with weight 0.8. Bind runs Initialize only when the conversion succeeded.
        var intermediateLayers = (await LSVirtualTextureImport.Models.TextureLayerIntermediateProvider.ConvertKvtxAndGenerateIntermediateLayersAsync(
            from x in sourceLayers select x.Item2,
            module,
            _vtTask.GetSubtask("Virtual Texture Conversion", 0.8f, false),
            importPlugin.TaskServiceInstance,
            importPlugin.ProgressServiceInstance))
            .Bind(x => x.Initialize());

        if (!intermediateLayers.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Fail<MVirtualTextureResource>("Failed to convert intermediate layers.");
        }
        
        LSImport.Base.IValidator<LSVirtualTextureImport.Models.IIntermediateTextureLayerCollection> intermediateTextureLayerCollectionValidator = new LSVirtualTextureImport.Models.IntermediateTextureLayerCollectionValidator(_vtTask);
        // This validator returns Ok with an empty message for any input, so the
        // tokenized-reference check below passes.
        LSImport.Base.IValidator<LSVirtualTextureImport.Models.ITokenizedReferences> validator = new UniversalValidator<LSVirtualTextureImport.Models.ITokenizedReferences>((a, b) => Result.Ok(""));

        var tokenizer = LSImport.Base.Tokenizer.Instance;
        // The patch counts let this provider expand "_%x_%y" paths into one data path per patch.
        var tokenizedReferencesProvider = new TokenizedMinimapReferencesProvider(_levelName, xPatches, yPatches);
        Func<LSImport.Base.ISettingsProvider<LSVirtualTextureImport.Models.ITextureLayerSettings>, LSVirtualTextureBuilder.ELayer, LSImport.Base.IIntermediateSettingsDeserializer<LSVirtualTextureImport.Models.ITextureLayerSettings>> intermediateSettingsDeserializerFactory = (settingsProvider, layer) => new LSVirtualTextureImport.Models.IntermediateTextureLayerSettingsDeserializer(settingsProvider, layer);

        Func<LSVirtualTextureImport.Models.IStackedTextureSettings?, LSImport.Base.ISourceDataProvider<LSVirtualTextureImport.Models.IImportTextureLayerData, LSVirtualTextureImport.Models.IMutableTextureLayerSettings>> sourceDataProviderFactory =
            (stackedTextureSettings) => new LSVirtualTextureImport.Models.TextureLayerSourceDataProvider(stackedTextureSettings);
        var sharedTextureSettingsProvider = new EmptySharedTextureSettingsProvider();

        // The resource name fills the provider's string module argument, which
        // GetIntermediateFilePaths uses as a directory segment after "Public".
        var tokenizedReferences = tokenizedReferencesProvider.GetTokenizedReferences(layerConfigProvider.Default, sourceLayers.Select(x => (x.SourcePath, x.Layer)).ToList(), name, module.PathProvider, tokenizer);
        
        // The shared settings provider yields nothing, so FirstOrDefault gives null and the source
        // data provider is built with null stacked settings. Any exception becomes a failed result
        // instead of being thrown.
        var sourceDataResult = LSImport.Base.ExceptionUtility.HandleExceptions(() => sourceDataProviderFactory(sharedTextureSettingsProvider.GetSharedSettings((IStackedTextureSettings)tokenizedReferences, module).FirstOrDefault()));
        if (!sourceDataResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Propagate<MVirtualTextureResource>(sourceDataResult);
        }

        var sourceData = sourceDataResult.Value;

        var intermediateLayersValidationResult = intermediateTextureLayerCollectionValidator.Validate(intermediateLayers.Value);
        if (!intermediateLayersValidationResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Propagate<MVirtualTextureResource>(intermediateLayersValidationResult);
        }
        
        var validationResult = validator.Validate(tokenizedReferences);
        if (!validationResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Propagate<MVirtualTextureResource>(validationResult);
        }
        
        var intermediateSettingsProvider = new IntermediateSettingsProvider<ITextureLayerSettings>(FileExtensions.SettingsExtension, IntermediateSettingsProviderExtensions.DeserializeIntermediateSettingsAsync<IntermediateTextureLayerSettings, ITextureLayerSettings>);
        Func<ICompressionService, IIntermediateSource<ELayer, IXVirtualTextureSource?>> intermediateSourceFactory = (ICompressionService compressionService) => intermediateLayers.Value.ToIntermediateSource(x => new XVirtualTextureSource(compressionService, x));

        // Stops early when the tokenized references cannot resolve the source data's layer.
        var getTokenizedReferenceValueResult = tokenizedReferences.GetReference(sourceData.Layer);
        if (!getTokenizedReferenceValueResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Propagate<MVirtualTextureResource>(getTokenizedReferenceValueResult);
        }

        // Builds the intermediate source inside HandleExceptions, so a throw during construction
        // becomes a failure result.
        var compressionResult = LSImport.Base.ExceptionUtility.HandleExceptions(() => intermediateSourceFactory(compressionService));
        if (!compressionResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Propagate<MVirtualTextureResource>(compressionResult);
        }

        // First pass with overwriteExisting false, so the imported resource is given a freshly
        // generated GUID.
        LSCSharpCore.Common.IResult<Guid> createVirtualTextureGuidResult = DoImportWorkMain(name, false, package, module, false, resourceImporterHelper);

        // A failure whose message is the user-cancellation text does not stop the flow here; any
        // other failure is returned.
        if (!createVirtualTextureGuidResult.Is(LSCSharpCore.Common.EResult.Ok) && createVirtualTextureGuidResult.Message != "Operation was cancelled by the user")
        {
            return Result.Propagate<MVirtualTextureResource>(createVirtualTextureGuidResult);
        }

        // Looks up the imported resource by GUID. A missing or differently typed object throws,
        // and the wrapper turns that throw into a failure that includes the import message.
        var findPackageResult = LSImport.Base.ExceptionUtility.HandleExceptions(() => (package.FindEditableObject(typeof(MVirtualTextureResource), createVirtualTextureGuidResult.Value) as MVirtualTextureResource) ?? throw new InvalidOperationException("Virtual texture resource not found: " + createVirtualTextureGuidResult.Message));
        if (!findPackageResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return Result.Propagate<MVirtualTextureResource>(findPackageResult);
        }

        var findPackageResultValue = findPackageResult.Value;
        var referencesTokenizer = tokenizedReferences.Tokenizer;
        // Keeps only layers with a reference. The data token is removed when there are several
        // patches and replaced by the mods path otherwise. Only the count of this list is used
        // below.
        var tokenifiedReferences = tokenizedReferences.LayerMap
            .Where(x => x.Value != null)
            .Select(x => (Path)((Path)x.Value).StringPath.Replace(referencesTokenizer.Settings.Token.DataToken, xPatches > 1 || yPatches > 1 ? "" : module.PathProvider.ModsPath))
            .ToList();

        // When no layer has a reference, the patch rewrite and the second import are skipped, and
        // the resource from the first pass is returned.
        if (tokenifiedReferences.Count > 0)
        {
            var layerTypes = tokenizedReferences.LayerMap
                .Where(x => x.Value != null)
                .Select(x => x.Key)
                .ToHashSet();

            // Reused across patches. Each patch overwrites every layer's entry before use, or
            // returns, so the tile set and GTS calls see only the current patch's values.
            var runtimeSettings = new Dictionary<ELayer, ITextureLayerSettings>();
            var texturePaths = new Dictionary<ELayer, Path>();
            // x is the outer loop. For 2x1 patches the order is (0,0) then (1,0).
            for (var x = 0; x < xPatches; x++)
            {
                for (var y = 0; y < yPatches; y++)
                {
                    var patchIndex = new PatchIndex(x, y);
                    // Gives each patch its own texture name, for example "{guid}_1_0" for x=1,
                    // y=0.
                    var texturePartName = $"{createVirtualTextureGuidResult.Value}_{x}_{y}";
                    var pathStringBuilder = new StringBuilder();
                    foreach (var layer in layerTypes)
                    {
                        var successfullyConstructedTileSet = false;
                        // Runs once per layer: success sets the flag and failure returns, so this
                        // loop never retries.
                        while (!successfullyConstructedTileSet)
                        {
                            // Expands the layer's wildcard data path for this patch index and
                            // places it under the subtask's output directory.
                            var intermediateDataPath = (Path)LSCSharpCore.Path.Combine(_vtTask.OutputDirectory.StringPath, tokenizedReferences
                                .GetReference(layer).Value
                                .DataIntermediateFilePath.FilePath.GenerateForPatchIndex(patchIndex));
                            pathStringBuilder.AppendLine(intermediateDataPath.StringPath);
                            // Blocks on .Result until the settings file for the same patch index
                            // has been read. An exception during the read becomes a failed result.
                            var settingsResult = LSImport.Base.ExceptionUtility.HandleExceptionsAsync(() => intermediateSettingsProvider.DeserializeIntermediateSettingsAsync(
                                    new LSImport.Base.IntermediateFilePaths(intermediateDataPath)
                                        .GetSettingsFile(new PatchIndex(x, y))))
                                .Result;
                            if (settingsResult.Is(LSCSharpCore.Common.EResult.Ok))
                            {
                                runtimeSettings[layer] = settingsResult.Value;
                                // Maps the intermediate data path to the core virtual textures
                                // location under the patch-specific name.
                                texturePaths[layer] = module.PathProvider.ToCoreVirtualTexturesPath(intermediateDataPath, module, texturePartName);
                                successfullyConstructedTileSet = true;
                            }
                            else
                            {
                                return Result.Propagate<MVirtualTextureResource>(settingsResult);
                            }
                        }
                    }

                    // Logs all of this patch's intermediate data paths as one entry.
                    LogWrapper.Log.Information(pathStringBuilder.ToString());

                    // Builds the tile set from this patch's texture paths and passes the
                    // resource's current tile set as the "of" argument. A null result aborts the
                    // whole build.
                    ITileSet? tileSet = LSVirtualTextureImport.Models.VirtualTextureHelper.CreateTileSet(module.PathProvider, texturePaths, findPackageResultValue.PackageName, of: findPackageResultValue.TileSet);
                    if (tileSet == null)
                    {
                        return Result.Fail<MVirtualTextureResource>("Failed to create tile set.");
                    }

                    // Only the first patch sets the resource's tile set and layer generic
                    // settings; later patches only add their own source and GTS data.
                    if (x == 0 && y == 0)
                    {
                        findPackageResultValue.TileSet = tileSet;

                        foreach (var layer in layerTypes)
                        {
                            var textureLayer = findPackageResultValue[layer];
                            var genericSettings = runtimeSettings[layer].Settings.AsVirtualTextureGenericSettings();
                            // If the update fails, the layer is skipped. Its runtime settings stay
                            // as read from the file and still go into SetAll below.
                            var updateGenericSettingsResult = textureLayer.UpdateGenericSettings(ref genericSettings);
                            if (!updateGenericSettingsResult.Is(LSCSharpCore.Common.EResult.Ok))
                            {
                                continue;
                            }

                            runtimeSettings[layer].Settings = genericSettings.AsArray();
                            findPackageResultValue[layer] = textureLayer;
                        }

                        LSVirtualTextureImport.Models.VirtualTextureHelper.SetAll(findPackageResultValue, runtimeSettings);
                    }

                    // Runs for every patch, including the first, so each patch index gets its
                    // source file and GTS entries.
                    LSVirtualTextureImport.Models.VirtualTextureHelper.UpdateSourceFile(findPackageResultValue, texturePaths, patchIndex);
                    LSVirtualTextureImport.Models.VirtualTextureHelper.UpdateGts(findPackageResultValue, texturePaths, tileSet, patchIndex);
                }
            }

            // After all patches, the type maps are rebuilt. The reimport then passes
            // overwriteExisting true, so the resource keeps the GUID that DoImportWork gives it.
            findPackageResultValue.RebuildAllTypeMaps();

            var reimportResult = DoImportWorkMain(name, true, package, module, false, resourceImporterHelper);
            if (!reimportResult.Is(LSCSharpCore.Common.EResult.Ok))
            {
                return Result.Propagate<MVirtualTextureResource>(reimportResult);
            }
        }

        var addToPackageResult = LSCSharpCore.Common.Result.Ok(findPackageResult.Value);
        if (!addToPackageResult.Is(LSCSharpCore.Common.EResult.Ok))
        {
            return LSCSharpCore.Common.Result.Propagate<MVirtualTextureResource>(addToPackageResult);
        }

        return findPackageResult;

        // Runs one import pass. It resolves the tile set GUID, requests write access for it, runs
        // the stackable texture import, assigns the tile set and switches the config, then adds
        // the result to the package and returns its GUID. Its parameters shadow the enclosing
        // method's parameters of the same names.
        LSCSharpCore.Common.IResult<Guid> DoImportWorkMain(
            string name,
            bool overwriteExisting,
            ResourcePackage package,
            MModule module,
            bool isExport,
            VirtualTextureResourceImporterHelper resourceImporterHelper)
        {
            // Resets progress to 0.8 on every call, including the second pass.
            this._vtTask.Progress = 0.8f;

            // Uses the Detailed config when any source is Emissive, PhysicsMap or NormalMap, else
            // Basic. Process always passes NormalMap and PhysicsMap, so that path uses Detailed.
            var getOrCreateTileSetGuidResult = LSVirtualTextureImport.Models.VirtualTextureHelper.GetOrCreateTileSetGuid(module.PathProvider, sourceLayers.Any(x => x.Layer == ELayer.Emissive || x.Layer == ELayer.PhysicsMap || x.Layer == ELayer.NormalMap) ? MVirtualTextureLayerConfig.Detailed : MVirtualTextureLayerConfig.Basic, module);
            if (getOrCreateTileSetGuidResult == null)
            {
                return LSCSharpCore.Common.Result.Fail<Guid>("Failed to get or create tile set.");
            }

            var getOrCreateTileSetGuidResultValue = getOrCreateTileSetGuidResult.Value;

            // The checkout gets a small subtask with weight 0.05. It is set to 0 before the
            // write-access request and to 1 after it succeeds.
            var checkoutTask = _vtTask.GetSubtask("Checkout", 0.05f, false);
            checkoutTask.Progress = 0.0f;
            var getWriteAccessResult = versionControlWrapper.RequestWriteAccess(module, new[] { getOrCreateTileSetGuidResultValue });
            if (!getWriteAccessResult.Is(LSCSharpCore.Common.EResult.Ok))
            {
                return LSCSharpCore.Common.Result.Propagate<Guid>(getWriteAccessResult);
            }

            checkoutTask.Progress = 1.0f;
            var importGuid = Guid.NewGuid();
            // Runs the actual import over all source layers, with its own subtask at weight 0.75.
            var importWorkResult = StackableTextureImportPlugin.MMain.DoImportWork(name, resourceImporterHelper, package, module, sourceLayers, _vtTask.GetSubtask("Virtual Texture Processing", 0.75f, false));
            if (!importWorkResult.Is(LSCSharpCore.Common.EResult.Ok))
            {
                return LSCSharpCore.Common.Result.Propagate<Guid>(importWorkResult);
            }

            // Points the imported resource at the tile set GUID resolved above.
            var setTileSetResult = LSCSharpCore.Common.Result.Ok(importWorkResult.Value.TileSet = getOrCreateTileSetGuidResultValue);
            if (!setTileSetResult.Is(LSCSharpCore.Common.EResult.Ok))
            {
                return LSCSharpCore.Common.Result.Propagate<Guid>(setTileSetResult);
            }

            // Switches the resource to the layer config that GetLayer derives from the resource
            // itself.
            var mutateConfigResult = LSCSharpCore.Common.Result.Ok(importWorkResult.Value.SwitchConfig(LSVirtualTextureImport.Models.VirtualTextureHelper.GetLayer(importWorkResult.Value)));
            if (!mutateConfigResult.Is(LSCSharpCore.Common.EResult.Ok))
            {
                return LSCSharpCore.Common.Result.Propagate<Guid>(mutateConfigResult);
            }

            // With overwriteExisting set, the resource is added with the GUID DoImportWork gave
            // it. On the first pass it is first given the freshly generated importGuid.
            if (importGuid == default || overwriteExisting)
            {
                package.AddToPackage(importWorkResult.Value);
            }
            else
            {
                importWorkResult.Value.GUID = importGuid;
                package.AddToPackage(importWorkResult.Value);
            }

            return LSCSharpCore.Common.Result.Ok(importWorkResult.Value.GUID);
        }
    }

    /// <summary>
    /// Resolves the tile set GUID with the Detailed config, whatever layers are present.
    /// </summary>
    private static Guid? GetExistingGtsGuid(IPathProvider pathProvider, MModule module)
    {
        return LSVirtualTextureImport.Models.VirtualTextureHelper.GetOrCreateTileSetGuid(pathProvider, MVirtualTextureLayerConfig.Detailed, module);
    }

    /// <summary>
    /// Reports the Detailed config and the fixed layer mapping it was built with.
    /// </summary>
    private sealed class LayerConfigProvider : ILayerConfigProvider
    {
        private IList<(ELayer Layer, Path SourcePath)> _sourceMapping;

        public MVirtualTextureLayerConfig Default => MVirtualTextureLayerConfig.Detailed;

        public LayerConfigProvider(IList<(ELayer Layer, Path SourcePath)> sourceMapping)
        {
            _sourceMapping = sourceMapping;
        }

        /// <summary>
        /// Ignores sourcePaths. The mapping always mirrors the constructor's list, with the pairs
        /// flipped to (path, layer).
        /// </summary>
        public IResult<MVirtualTextureLayerConfig> Guess(IList<Path> sourcePaths, out IList<(Path SourcePath, ELayer)> mapping)
        {
            mapping = _sourceMapping.Select(x => (x.SourcePath, x.Layer)).ToList();
            return Result.Ok(Default);
        }
    }

    /// <summary>
    /// Both overloads return empty sequences, so no shared stacked settings are ever applied.
    /// </summary>
    private class EmptySharedTextureSettingsProvider : ISharedTextureSettingsProvider
    {
        public IEnumerable<(string, IStackedTextureSettings)> GetSharedSettings(IStackedTextureSettings settings)
        {
            return Array.Empty<(string, IStackedTextureSettings)>();
        }

        public IEnumerable<IStackedTextureSettings> GetSharedSettings(IStackedTextureSettings settings, MModule? module)
        {
            return Array.Empty<IStackedTextureSettings>();
        }
    }

    /// <summary>
    /// Gives every layer the same settings, differing only by layer.
    /// </summary>
    private sealed class MinimapLayerSettingsProvider : ISettingsProvider<ITextureLayerSettings>
    {
        private ICompressionService _compressionService;
        private ELayer _layer;
        private int _xPatches;
        private int _yPatches;

        public MinimapLayerSettingsProvider(ICompressionService compressionService, ELayer layer, int xPatches, int yPatches)
        {
            _compressionService = compressionService;
            _layer = layer;
            _xPatches = xPatches;
            _yPatches = yPatches;
        }

        /// <summary>
        /// The source path is ignored; each source gets the defaults below.
        /// </summary>
        public ITextureLayerSettings GetSourceSettings(Path source)
        {
            return GetDefaultSettings();
        }

        public ITextureLayerSettings GetDefaultSettings()
        {
            // Keeps the texture at unscaled size, allows non-power-of-two dimensions, and carries
            // the patch counts into the layer settings.
            return new TextureLayerSettings(_layer, _compressionService)
            {
                Scale = ETextureScale.One,
                AllowNonPowerOfTwo = true,
                XPatches = _xPatches,
                YPatches = _yPatches
            };
        }
    }

    /// <summary>
    /// Builds tokenized references whose paths keep the "_%x_%y" placeholder, using level-specific
    /// intermediate paths.
    /// </summary>
    private sealed class TokenizedMinimapReferencesProvider : ITokenizedReferencesProvider
    {
        private string _levelName;
        private int _xPatches;
        private int _yPatches;

        public TokenizedMinimapReferencesProvider(string levelName, int xPatches, int yPatches)
        {
            _levelName = levelName;
            _xPatches = xPatches;
            _yPatches = yPatches;
        }

        public string GetTokenizedReference(IntermediateFilePaths intermediateFilePaths, ITokenizer tokenizer)
        {
            // Reverses the "_x_y" substitution made in GetIntermediateFilePaths. For example, a
            // settings file "Foo_x_y" yields "Foo_%x_%y". The directory is tokenized with the data
            // token, alternate separators become the primary separator, and the file name is
            // appended without its extension.
            var replacedPath = (Path)intermediateFilePaths.SettingsFilePath.StringPath.Replace("_x_y", "_%x_%y");
            return Path.Combine(tokenizer.Tokenize((Path)replacedPath.GetDirectoryName(), Tokenizer.DATA_TOKEN.Yield()).Value.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar), replacedPath.GetFileNameWithoutExtension());
        }

        /// <summary>
        /// Returns a new provider on each access, built from the same level name and patch counts.
        /// </summary>
        public IIntermediateFilePathsProvider IntermediateFilePathsProvider => new IntermediateFilePathsProviderImpl(_levelName, _xPatches, _yPatches);

        public ITokenizedReferences GetTokenizedReferences(MVirtualTextureLayerConfig layerConfig, IList<(Path SourcePath, ELayer Layer)> sourceMapping, string module, IPathProvider pathProvider, ITokenizer tokenizer)
        {
            var tokenizedReferences = new TokenizedReferences(layerConfig);
            foreach (var (sourcePath, layer) in sourceMapping)
            {
                // Throws for a null or empty source path, which aborts building all references.
                sourcePath.ThrowIfNullOrEmpty();
                var tokenizedReference = GetTokenizedReference(IntermediateFilePathsProvider.GetIntermediateFilePaths(pathProvider, sourcePath, module, VirtualTextureFileExtensions.Instance), tokenizer);
                // Stores one reference per layer; a repeated layer is set again with the later
                // path.
                tokenizedReferences.Set(tokenizedReference, layer);
            }

            return tokenizedReferences;
        }

        private sealed class IntermediateFilePathsProviderImpl : IIntermediateFilePathsProvider
        {
            private string _levelName;
            private int _xPatches;
            private int _yPatches;

            public IntermediateFilePathsProviderImpl(string levelName, int xPatches, int yPatches)
            {
                _levelName = levelName;
                _xPatches = xPatches;
                _yPatches = yPatches;
            }

            /// <summary>
            /// Places intermediate files under
            /// IntermediatePath/Public/{module}/Assets/Minimaps/{level}, named after the source
            /// file. Multi-patch wildcard data paths are then expanded into one path per patch.
            /// </summary>
            public IntermediateFilePaths GetIntermediateFilePaths(IPathProvider pathProvider, Path sourcePath, string module, FileExtensions fileExtensions)
            {
                var relativeIntermediateDirectoryPath = (Path)Path.Combine(pathProvider.IntermediatePath.StringPath, "Public", module, "Assets", "Minimaps", _levelName);
                var sourceFileName = sourcePath.GetFileNameWithoutExtension();
                var intermediateFilePaths = new IntermediateFilePaths((Path)Path.Combine(relativeIntermediateDirectoryPath, sourceFileName + fileExtensions.DataExtension), (Path)Path.Combine(relativeIntermediateDirectoryPath, sourceFileName + FileExtensions.SettingsExtension));
                var virtualIntermediateFilePaths = VirtualTextureIntermediateFileUtility.ConvertToVirtualIntermediateFilePaths(pathProvider, intermediateFilePaths, module);
                var dataPath = virtualIntermediateFilePaths.DataFilePath.StringPath;
                // Evaluated as (both counts at most 1) or (no placeholder). For example, 1x1
                // returns the single paths, and 2x1 with a placeholder falls through to expansion.
                if (_xPatches <= 1 && _yPatches <= 1 || !dataPath.Contains("_%x_%y"))
                {
                    return virtualIntermediateFilePaths;
                }

                // The settings path keeps a single "_x_y" form for all patches, which
                // GetTokenizedReference turns back into "_%x_%y".
                var settingsPath = (Path)virtualIntermediateFilePaths.SettingsFilePath.StringPath.Replace("_%x_%y", "_x_y");
                var dataPaths = new List<Path>();
                // Here y is the outer loop, so 2x2 patches give _0_0, _1_0, _0_1 and _1_1 in that
                // order.
                for (var y = 0; y < _yPatches; y++)
                {
                    for (var x = 0; x < _xPatches; x++)
                    {
                        var patchPath = dataPath.Replace("_%x_%y", $"_{x}_{y}");
                        dataPaths.Add((Path)patchPath);
                    }
                }

                return new IntermediateFilePaths(
                    dataPaths,
                    settingsPath
                );
            }
        }
    }
}

/// <summary>
/// A patch index that gives the placeholder suffix instead of concrete coordinates, so a path built
/// with it covers every patch.
/// </summary>
public class WildcardPatchIndex : IPatchIndex
{
    /// <summary>
    /// This suffix is the placeholder that the provider above replaces per patch and swaps with
    /// "_x_y".
    /// </summary>
    public string FileSuffix => "_%x_%y";
}
