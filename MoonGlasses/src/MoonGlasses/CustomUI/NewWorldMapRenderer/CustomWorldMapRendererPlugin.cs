/*
 * Adds an editor tool panel that renders minimap textures for the active level, one per minimap in
 * an atlas document, each bound to a teleport or message trigger. The plugin keeps one view and
 * swaps in a new view model whenever a level starts or unloads, while the document manager holds
 * the loaded atlases. Rendering waits for visual streaming to settle, builds one request per
 * minimap, runs the requests one after another inside a before/after pair that switches off scene
 * events and culling, and then processes the returned virtual textures. A startup hook registers
 * the plugin, and a Harmony patch changes one call inside the built-in resource package lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AddonFramework;
using AddonFramework.AddonSystem;
using EditorFramework;
using EditorFramework.IO;
using EditorFramework.MVVM.Services;
using EditorFramework.MVVM.ViewModels;
using EditorFramework.Selection;
using EditorFramework.Services;
using EoCPlugin;
using HarmonyLib;
using LSCSharpCore;
using LSCSharpCore.Bindings;
using LSCSharpCore.Commands;
using LSCSharpCore.Helpers;
using LSFrameworkPlugin;
using LSToolFramework;
using MonoMod.Utils;
using MoonGlasses.CustomUI.MoonGlassesMiscUI;
using MoonGlasses.CustomUI.NewWorldMapRenderer.Documents;
using MoonGlasses.CustomUI.NewWorldMapRenderer.MVVM.ViewModels;
using MoonGlasses.CustomUI.NewWorldMapRenderer.MVVM.Views;
using MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;
using MoonGlasses.Native;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using Path = LSCSharpCore.Path;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer
{
    public class CustomWorldMapRendererPlugin : PluginBase
    {
        private MinimapDocumentManager minimapDocumentManager;

        private NewWorldMapRendererView view;
        private NewWorldMapRendererViewModel viewModel;

        
        /// <summary>
        /// Flag mask: a trigger qualifies if its type shares any bit with these three, so a
        /// TRIGGER_MESSAGE trigger passes while a type with none of the bits gives 0 and fails.
        /// </summary>
        private const ETriggerType ValidTriggerType = 
            ETriggerType.TRIGGER_TELEPORT_USER 
            | ETriggerType.TRIGGER_TELEPORT 
            | ETriggerType.TRIGGER_MESSAGE;

        private static bool IsValidMinimapTrigger(MTrigger trigger)
        {
            return (trigger.TriggerType & ValidTriggerType) != 0;
        }

        public CustomWorldMapRendererPlugin()
        {
            // The constructor gives the view an empty atlas document at once, so the panel has a
            // data context before any level has loaded.
            minimapDocumentManager = new MinimapDocumentManager();

            view = new NewWorldMapRendererView();
            viewModel =
                new NewWorldMapRendererViewModel(this,
                    new MinimapAtlasDocument(minimapDocumentManager));

            view.DataContext = viewModel;
        }

        private void Assign(MinimapAtlasDocument atlas)
        {
            // The whole view model is replaced rather than just its atlas, so state held by the
            // old view model is dropped.
            viewModel = new NewWorldMapRendererViewModel(this, atlas);
            view.DataContext = viewModel;
        }

        public override bool Init()
        {
            return true;
        }

        public override bool Start()
        {
            RegisterPanel();

            // The handler is attached in Start, so selection sync starts only after the plugin is
            // started.
            FrameworkClass.Instance.EditorSelectionManager.SelectionChanged += OnSelectionChanged;

            return true;
        }

        public override bool Stop()
        {
            return true;
        }

        public override void OnLevelStarted(object sender, EventArgs e)
        {
            LsLevel? level = LsLevelManager.Instance.ActiveLevel;
            if (level != null)
            {
                var metadataDirectory = GetMapMetadataDirectory(level);

                // The atlas is keyed by the level name and the active mod, and every save of it
                // deletes metadata files that the atlas no longer references.
                var doc = minimapDocumentManager.LoadMinimapAtlas(level.Name, FrameworkPlugin.MModManager.ActiveMod);
                doc.OnSaved += (_, _) => { CleanupUnreferencedMetadataFiles(doc, metadataDirectory); };
                Assign(doc);
            }
        }

        public override void OnLevelUnloaded(object sender, EventArgs e)
        {
            // After the documents close, the view gets an empty placeholder atlas, so nothing tied
            // to the unloaded level stays bound.
            minimapDocumentManager.CloseAll(false);
            Assign(new MinimapAtlasDocument(minimapDocumentManager));
        }

        private void ShowPanel()
        {
            MacrosHelper.GetService<PanelService>().Show(view);
        }

        private void RegisterPanel()
        {
            var toolButton = new ToolButtonViewModel
            {
                Command = new DelegateCommand(_ => { ShowPanel(); }),
                ToolTipText = "Minimap Renderer",
                ImageSource = ImageHelper.ToImageSource(ResourcesAdapter.LSFrameworkIcons.WorldMapRenderer)
            };

            MacrosHelper.GetService<ToolBarService>()
                .AddItem(toolButton, "Tools");

            MacrosHelper.GetService<PanelService>().
                AddPanel(view, "Minimap Renderer", EDockState.Document);

        }

        private void OnSelectionChanged(object sender, SelectionEventArgs eventArgs)
        {
            // Only selected triggers that pass the flag mask are sent to the view model; an empty
            // selection sends an empty set.
            var selectedTriggerIds = FrameworkClass.Instance.EditorSelectionManager.CurrentSelection
                .OfType<MEoCTrigger>()
                .Where(IsValidMinimapTrigger)
                .Select(t => t.GUID)
                .ToHashSet();

            viewModel.SetTriggersEditorSelected(selectedTriggerIds);
        }

        private unsafe List<MapRenderRequest> MakeWorldMapsRequests(List<MinimapModel> minimaps)
        {
            LsLevel? level = LsLevelManager.Instance.ActiveLevel;
            if (level == null)
            {
                return new List<MapRenderRequest>();
            }

            var entityWorld = BaseApp.EntityWorld;
            
            // With visual streaming on, this blocks until the visual stream system is active
            // before the stream mode is changed below.
            if (level.MetaData->VisualStreamingEnabled != 0)
            {
                while (!Framework.EntityWorld_IsSystemActive_VisualStreamSystem(entityWorld))
                {
                    Framework.c0c_Wait();
                } 
                
            }

            // The stream mode is set to 1, streaming is waited on, and then the mode is set to 2,
            // in that order, before any request is built.
            Framework.c0c_SetVisualStreamSystemMode(1);
            Framework.c0c_WaitForStreaming();
            Framework.c0c_SetVisualStreamSystemMode(2);
            Framework.c0c_Wait();

            // Records the stream index and waits until it has moved past it; for example, if the
            // index starts at 5, the loop ends once it reaches 6 or more.
            var streamIndex = Framework.gCore->streamIndex;
            do
            {
                Framework.c0c_Wait();
            } while (Framework.gCore->streamIndex <= streamIndex);
            // wait for stream to advance

            FrameworkClass.Instance.EditorSelectionManager.ClearSelection();

            var requests = new List<MapRenderRequest>();

            // Intermediate render files go into a per-minimap folder under the system temp path,
            // and each folder is emptied before reuse.
            var mapFilesLocation = Path.Combine(Path.GetTempPath(), "MoonGlasses", "MinimapRenders");
            MacrosHelper.MessageService.PostInfoMessage(
                "Rendering Minimap intermediary files to `" + mapFilesLocation + "`.");

            foreach (MinimapModel minimap in minimaps)
            {
                MEoCTrigger eocTrigger = EntityHelpers.GetTrigger(minimap.TriggerId) as MEoCTrigger;


                // A minimap whose trigger is missing, or is not an MEoCTrigger, is logged and
                // skipped, so the request list can be shorter than the minimap list.
                if (eocTrigger == null)
                {
                    Addon.Log.Error(
                        $"Trying to render map '{minimap.Name}' using trigger '{minimap.TriggerId}', but no such trigger can be found.");
                    continue;
                }
                // The per-minimap metadata file is named after the minimap GUID;
                // CleanupUnreferencedMetadataFiles later relies on this naming to find stale
                // files.
                string worldMapMetaFile = $"{GetMapMetadataDirectory(level)}/{minimap.Guid}.lsf";

                var minimapFolder = Path.Combine(mapFilesLocation, minimap.Guid.ToString());
                FileUtils.CreateOrEmptyDirectory(minimapFolder);

                var mapTextureFileDef = new MapTextureFileDef(minimap.Name, minimapFolder);

                // The texture size comes from the world span of the current bounds on X and Z, and
                // the metadata stores the bounds' center as the map origin, with floor and
                // building taken from the trigger.
                var bound = minimap.CurrentBounds();
                var span = bound.Size;
                var center = bound.Center;
                var worldMapMetaData = new WorldMapMetaData
                {
                    textureWidth = minimap.TextureSizeForWorldSpan(span.X),
                    textureHeight = minimap.TextureSizeForWorldSpan(span.Z),
                    worldWidth = span.X,
                    worldHeight = span.Z,
                    worldX = center.X,
                    worldZ = center.Z,
                    floor = eocTrigger.Floor,
                    buildingGuid = eocTrigger.BuildingUUID,
                    triggerGuid = minimap.TriggerId,
                    renderPatches = false
                };

                Addon.Log.Debug("worldMapMetaFile " + worldMapMetaFile);
                requests.Add(new MapRenderRequest(mapTextureFileDef, level.Name, worldMapMetaFile, worldMapMetaData,
                    bound));
            }

            return requests;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it or see its exceptions; every
        /// failure is caught below, logged, and shown as an error message.
        /// </summary>
        public async void RenderWorldMaps(List<MinimapModel> minimaps)
        {
            if (minimaps.Count == 0)
            {
                return;
            }
            try
            {
                // The level-wide MiniMap.lsf is written first; if it cannot be checked out, only
                // that save is skipped and rendering still goes on.
                CreateEmptyMetadataFile();

                var requests = MakeWorldMapsRequests(minimaps);
                var readTextures = new List<VirtualTextureRequest>();
                var plugin = MakeFauxPlugin();
                // The cull ratio is saved before OnBeforeRender sets it to zero, so OnAfterRender
                // can put back the value the user had.
                float startCullRatio = FrameworkClass.Instance.Configuration.CullRatio;

                try
                {
                    OnBeforeRender(plugin);
                    // The requests are awaited one at a time, so renders never overlap while
                    // culling and scene events are switched off.
                    foreach (MapRenderRequest request in requests)
                    {
                        Addon.Log.Debug($"Running render request {request}");
                        readTextures.Add(await request.Render());

                    }
                }
                finally
                {
                    // Runs even when a render throws, so culling, scene events and visual
                    // streaming are turned back on before the error reaches the outer catch.
                    OnAfterRender(plugin, startCullRatio);
                    CustomUI.MoonGlassesMiscUI.MoonGlassesMiscPlugin.EnableVisualStreaming();
                }

                Addon.Log.Debug($"Rendering done! VTs: {readTextures.Count}");
                
                // The virtual textures are processed only after all renders finish and the editor
                // state has been restored.
                foreach (VirtualTextureRequest vt in readTextures)
                {
                    await vt.Process();
                }

            }
            catch (Exception ex)
            {
                Addon.Log.Error(ex.Message);
                MacrosHelper.MessageService.PostErrorMessage("Minimap rendering failed!\n" + ex);
            }
        }

        /// <summary>
        /// Metadata lives under the active mod's Levels/&lt;level name&gt;/WorldMap folder.
        /// </summary>
        private Path GetMapMetadataDirectory(LsLevel level)
        {
            return Path.Combine(FrameworkPlugin.MModManager.ActiveMod.Path, "Levels",
                level.Name, "WorldMap");
        }

        private void CreateEmptyMetadataFile()
        {
            LsLevel? level = LsLevelManager.Instance.ActiveLevel;
            if (level != null)
            {
                string worldMapMetaFile = $"{GetMapMetadataDirectory(level)}/MiniMap.lsf";

                Vector3 min = Vector3.Zero;
                Vector3 max = Vector3.Zero;
                // The level's bounding box fills min and max, and the default map covers that box
                // at a fixed 4096×4096 texture size.
                Framework.TryGetLevelBound(ref min, ref max);

                var bounds = new Bound(min, max);
                Vector3 span = bounds.Size;
                Vector3 center = bounds.Center;

                var worldMapMetaData = new WorldMapMetaData
                {
                    textureWidth = 4096,
                    textureHeight = 4096,
                    worldWidth = span.X,
                    worldHeight = span.Z,
                    worldX = center.X,
                    worldZ = center.Z,
                    floor = 0,
                    buildingGuid = "",
                    triggerGuid = Guid.Empty,
                    renderPatches = false
                };

                var lsfFiles = new List<Path> {worldMapMetaFile};
                var checkedOutFiles = FileAccess.Instance.PrepareForSave(lsfFiles, true);

                // PrepareForSave must return exactly the one requested file; any other count is
                // reported as a checkout failure and nothing is written.
                if (checkedOutFiles.ToList().Count != 1)
                {
                    Addon.Log.Error($"WorldMapMetaData lsf could not be checked out: {worldMapMetaFile}");
                    MacrosHelper.MessageService.PostErrorMessage($"WorldMapMetaData lsf could not be checked out: {worldMapMetaFile}");
                    return;
                }

                worldMapMetaData.FileIO.SaveFile(worldMapMetaFile, false);
                MacrosHelper.MessageService.PostInfoMessage("Created metadata for level.");
            }
        }

        /// Cleanup old files that are no longer used by a certain document
        private static void CleanupUnreferencedMetadataFiles(MinimapAtlasDocument document, Path metaDirectory)
        {
            var referencedGuids = document.Atlas.Minimaps.Select(m => m.Guid).ToHashSet();

            foreach (string file in LSCSharpCore.IO.Directory.EnumerateFiles(metaDirectory, "*.lsf"))
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                // MiniMap.lsf is the level-wide file from CreateEmptyMetadataFile and is always
                // kept; file names that are not GUIDs are left alone too.
                if (fileName == "MiniMap")
                    continue;
                if (!Guid.TryParse(fileName, out Guid g))
                    continue;
                if (!referencedGuids.Contains(g))
                {
                    FileAccess.Instance.ForceDeleteFile(file);
                }
            }
        }


        private static WorldMapRendererPlugin MakeFauxPlugin()
        {
            // Builds a built-in WorldMapRendererPlugin without a real panel so its render begin
            // and end hooks can be called. The panel is made without running any constructor, so
            // its fields start at defaults, and it is given an empty list through m_HiddenObjects.
            var plugin = new WorldMapRendererPlugin(null!, null!);
            var panel = (WorldMapRendererPanel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(
                    typeof(WorldMapRendererPanel));
            panel.m_HiddenObjects(new List<string>());
            plugin.m_WorldMapRendererPanel(panel);
            return plugin;
        }

        private void OnBeforeRender(WorldMapRendererPlugin plugin)
        {
            // Scene events are switched off before the pre-render hook and the built-in render
            // begin; OnAfterRender undoes these steps in reverse order.
            MacrosHelper.GetPlugin<FrameworkPlugin>().SceneEventListener.SetEnabled(false);
            MacrosHelper.GetPlugin<PreAndPostRenderPlugin>().OnPreRender();

            plugin.OnWorldMapRenderBegin(true);

            // Disable culling
            FrameworkClass.Instance.Configuration.CullRatio = 0f;
        }

        private void OnAfterRender(WorldMapRendererPlugin plugin, float startCullRatio)
        {
            FrameworkClass.Instance.Configuration.CullRatio = startCullRatio;

            MacrosHelper.GetPlugin<PreAndPostRenderPlugin>().OnPostRender();
            plugin.OnWorldMapRenderEnd(true);

            MacrosHelper.GetPlugin<FrameworkPlugin>().SceneEventListener.SetEnabled(true);
        }
    }

    [RunHook("PostInitPlugins_3")]
    public class EnableReplacementWorldMapRendererPlugin
    {
        static void Run()
        {
            // Runs at the PostInitPlugins_3 hook and adds a new instance of the custom plugin to
            // the plugin service.
            MacrosHelper.GetService<PluginService>().AddPlugin(new CustomWorldMapRendererPlugin());
        }
    }

    [HarmonyPatch]
    [HarmonyPatchCategory("PostInitPlugins_3")]
    internal class GetResourcePackagePatch
    {
        /// <summary>
        /// Looks up the type returned by GetModuleType for the first module of the assembly that
        /// defines WorldMapRendererPlugin; the patch target and both replacement methods are found
        /// on this type.
        /// </summary>
        private static Type ModuleType =>
            new List<System.Reflection.Module>(typeof(WorldMapRendererPlugin).Assembly.GetModules()).First()
                .GetModuleType();

        [HarmonyTargetMethod]
        public static System.Reflection.MethodBase TargetMethod()
        {
            return AccessTools.Method(ModuleType, "?A0x1b229077.GetResourcePackage");
        }

        /// <summary>
        /// In the target method, every instruction whose operand is the GetName method is given
        /// GetFolder instead, so that call returns the folder rather than the name. All other
        /// instructions pass through unchanged after PatchFaultBlocks.
        /// </summary>
        [HarmonyTranspiler]
        static IEnumerable<CodeInstruction> Transpiler(
            IEnumerable<CodeInstruction> instructions)
        {
            var getName = AccessTools.Method(ModuleType, "ls.Module.GetName");
            var getFolder = AccessTools.Method(ModuleType, "ls.Module.GetFolder");

            foreach (CodeInstruction instruction in TranspilerUtils.PatchFaultBlocks(instructions))
            {
                if (instruction.operand != null && instruction.operand.Equals(getName))
                {
                    instruction.operand = getFolder;
                }

                yield return instruction;
            }
        }
    }
}
