/*
 * Tests the editor data patches: the source asset path fallback, asset browser options and search
 * labels, timeline generation, the DataOverride.zip archive, the reload level menu item, the
 * tokenizer's source token, moving mod data and resources, and the rewritten InheritableValue
 * members. Each test applies the patch classes it checks with TestSetup.Patch, mostly around just
 * the calls under test. Shared state such as the addon flags, the generation config path and the
 * override archive is saved and put back in finally blocks or Dispose. Several classes first read
 * TestSetup.Addon and set the game data path, which the paths in the tests are built from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;
using AddonFramework.AddonSystem;
using EditorFramework;
using EditorFramework.SearchLabels;
using EditorFramework.Services;
using EditorFramework.Sidebar;
using EoCPlugin;
using EoCPluginCSharp;
using HarmonyLib;
using LSFrameworkPlugin;
using LSFrameworkUI.AssetBrowserPanel.MVVM.ViewModels;
using LSImport.Base;
using LSToolFramework;
using ModUtilities.Utilities;
using MoonGlasses.Native;
using MoonGlasses.Patches;
using MoonGlasses.Patches.AssetsTemplates;
using MoonGlasses.Patches.Dialog.TimeLineGeneration;
using MoonGlasses.Patches.Performance;
using TimelineEditor.Dialogs.Wizard.GenerationWizard.Pages;
using TimelineEditor.Generation;
using VCPlugin;
using Xunit;
using Path = System.IO.Path;

namespace MoonGlasses.Tests
{
    /// <summary>M3: the source asset path falls back to the game data path.</summary>
    public class EditorDataConfigurationTests
    {
        [Fact]
        public void BlankSourceAssetPathIsTheGameDataPath()
        {
            var config = FrameworkClass.Instance.Configuration;
            var saved = config.SourceAssetPath;
            using (TestSetup.Patch(typeof(ConfigurationPatches)))
            {
                // A blank value counts as unset, so the getter returns the game data path.
                config.SourceAssetPath = " ";
                Assert.Equal(config.GameDataPath, config.SourceAssetPath);
                config.SourceAssetPath = "/Source";
                Assert.Equal("/Source", config.SourceAssetPath);
            }
            // The configuration is a shared instance, so the earlier value is put back.
            config.SourceAssetPath = saved;
        }
    }

    /// <summary>M4, M5, M6: the asset browser's save games, template names and template search labels.</summary>
    public class EditorDataAssetBrowserTests
    {
        [Fact]
        public void SaveGamesAreListedOnlyWhenLoadingSavesIsEnabled()
        {
            // A folder with one .lsv file, so the enabled case must list exactly one save.
            var folder = Path.Combine(TestSetup.Root, "T7Saves");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "QuickSave.lsv"), "");
            // The same folder gives no saves when loading saves is disabled.
            Assert.Empty(WithConfig(c => c.EnableLoadingSaves = false, typeof(DisableSavesPatches), () => Listed(folder)));
            Assert.Single(WithConfig(c => c.EnableLoadingSaves = true, typeof(DisableSavesPatches), () => Listed(folder)));
        }

        [Fact]
        public void TemplateNamesShowTheWipTextOnlyWhenEnabled()
        {
            var template = new TemplateAssetViewModel(new MItem(), "Barrel", true);
            // The " [WIP]" suffix appears only while EnableWipTextInTemplates is on.
            Assert.Equal("Barrel", WithConfig(c => c.EnableWipTextInTemplates = false, typeof(OptionalWipTextPatch), () => template.Name));
            Assert.Equal("Barrel [WIP]", WithConfig(c => c.EnableWipTextInTemplates = true, typeof(OptionalWipTextPatch), () => template.Name));
        }

        [Fact]
        public void MoonGlassesLabelsJoinTheSharedOnesAndTemplatesMeetThem()
        {
            var shared = new SearchLabelCategory();
            shared.AddSubCategory(new SearchLabelSubCategory { Name = "Old" });
            using (TestSetup.Patch(typeof(SearchLabelLoadSavedSettingsPatch), typeof(TemplateFilterByLabelsPatch)))
            {
                // Loading merges the MoonGlasses subcategories into the shared category after the
                // existing "Old" one.
                new SearchLabelSavedSettings().LoadSettings(shared, null, new SearchLabelCategory());

                // The order and visibility each subcategory is expected to have after the merge.
                Assert.Equal(new[] { ("Old", false), ("Item Flags", true), ("Item Lists", true), ("Items+ (More Labels)", false), ("Character", true), ("Characters+ (More Labels)", false) },
                    shared.SubCategories.Select(s => (s.Name, s.Visible)));
                // Index 1 is "Item Flags", whose first group must offer the StoryItem search.
                Assert.Contains("StoryItem", shared.SubCategories[1].Groups[0].Labels.Select(l => l.CustomSearch));

                var barrel = new TemplateAssetViewModel(new MItem { StoryItem = true }, "Barrel", false);
                Assert.True(barrel.MeetLabelCriteria(new ReadOnlyCollection<string>(new[] { "StoryItem", "WIP" })));
                // This list differs from the one above only by Key, which this item does not
                // carry.
                Assert.False(barrel.MeetLabelCriteria(new ReadOnlyCollection<string>(new[] { "StoryItem", "Key" })));
            }
        }

        [Fact]
        public void LabelGeneratorsGiveFlagsEnumsAndOnOffPairsOfTheirTemplateKind()
        {
            // The discard creates LabelDefinitions before the generators run.
            _ = LabelDefinitions.Instance;
            var item = new MItem { IsReady = true, StoryItem = true, CanBeImprovisedWeapon = true, InventoryType = EInventoryType.Key, ConstellationConfigName = "Stars" };
            item.BookType.Value = EBookType.HandNote;
            item.OnUseActions.Value.Add(new MActionData { ActionType = EActionType.Consume });
            var itemLabels = LabelGeneratorIndex.ApplyLabels(item);
            // Superset means each listed label must be produced. The Empty check below lists
            // labels that must not be.
            Assert.Superset(new HashSet<string> { "StoryItem", "Book:HandNote", "Book:Paper", "Book:Scroll", "Inventory:Key", "ImprovisedWeapon", "!InteractionDisabled", "Consumable", "OnUseActions", "HasConstellation" }, itemLabels.ToHashSet());
            Assert.Empty(itemLabels.Intersect(new[] { "WIP", "Book:Book", "!ImprovisedWeapon", "InteractionDisabled", "Combinable", "Boss", "HasAnubis" }));

            var character = new MCharacter { IsBoss = true, CanFight = true };
            character.Treasure.Value.Add("Gold");
            var characterLabels = LabelGeneratorIndex.ApplyLabels(character);
            Assert.Superset(new HashSet<string> { "WIP", "Boss", "CanFight", "!IsSimpleCharacter", "HasTreasure" }, characterLabels.ToHashSet());
            Assert.Empty(characterLabels.Intersect(new[] { "!CanFight", "IsSimpleCharacter", "HasItems", "StoryItem", "Book:Normal" }));
        }

        /// <summary>
        /// Lists the save games BrowserPluginHelper finds in the folder.
        /// </summary>
        private static List<string> Listed(string folder)
        {
            var helper = new BrowserPluginHelper();
            helper.SetupSaveGames(folder);
            return helper.SaveGames;
        }

        /// <summary>
        /// Saves both flags as a tuple and restores them in finally, even when read throws. The
        /// patch is applied only while read runs.
        /// </summary>
        private static T WithConfig<T>(Action<Addon.Config> set, Type patchClass, Func<T> read)
        {
            _ = TestSetup.Addon;
            var config = Addon.AddonConfig;
            var saved = (config.EnableLoadingSaves, config.EnableWipTextInTemplates);
            set(config);
            try
            {
                using (TestSetup.Patch(patchClass))
                    return read();
            }
            finally
            {
                (config.EnableLoadingSaves, config.EnableWipTextInTemplates) = saved;
            }
        }
    }

    /// <summary>M7: timeline generation without a base scene, with fixed defaults, a guarded config save and scenes in .pak files.</summary>
    public class EditorDataTimelineTests : IDisposable
    {
        /// <summary>
        /// The static config path, saved so Dispose can restore it.
        /// </summary>
        private readonly string savedConfigPath = GenerationConfig.s_Path;
        /// <summary>
        /// A directory named like a .pak, holding the scene that ValidateScene must find.
        /// </summary>
        private readonly string pak = Path.Combine(TestSetup.GameData, "T7Scenes.pak");

        public EditorDataTimelineTests()
        {
            _ = TestSetup.Addon;
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
        }

        [Fact]
        public void GenerationNeedsNoBaseSceneUsesFixedDefaultsSavesOnlyAnExistingConfigAndFindsPakScenes()
        {
            // A path of the test's own, deleted first so the first Save sees no file.
            GenerationConfig.s_Path = Path.Combine(TestSetup.Root, "T7GenerationConfig.xml");
            File.Delete(GenerationConfig.s_Path);
            Directory.CreateDirectory(Path.Combine(pak, "Public", "T7"));
            File.WriteAllText(Path.Combine(pak, "Public", "T7", "Scene.lsf"), "");
            var validate = AccessTools.Method(typeof(ParametersPageVM), "ValidateScene");
            using (TestSetup.Patch(typeof(DefaultSceneContainerPatches), typeof(DefaultGenerationDataHelperPatches), typeof(GenerationConfigPatches)))
            {
                Assert.False(new GenerationTimelineTypeHelperDefault().NeedsBaseScene);

                var d = DefaultGenerationDataHelper.Load();
                // The fixed defaults expected from Load, in the order of the tuple.
                Assert.Equal((33.0, 33.0, 34.0, true, -1.0, false, 0.5, 2.0, 3.0),
                    (d.MediumCloseShotProbability, d.ShoulderShotProbability, d.CloseShotProbability, d.EnableQuestionCameras, d.QuestionCameraCyclingTime,
                        d.EnableMlEmotionTrack, d.VoRightBufferSeconds, d.MocapFadeIn, d.MocapFadeOut));

                // Save writes only over an existing file: with no file, none is created, and after
                // "old" is written, Save replaces it with XML.
                new GenerationConfig().Save();
                Assert.False(File.Exists(GenerationConfig.s_Path));
                File.WriteAllText(GenerationConfig.s_Path, "old");
                new GenerationConfig().Save();
                Assert.Contains("<GenerationConfig", File.ReadAllText(GenerationConfig.s_Path));

                // The scene exists only inside the .pak folder, yet the path under game data
                // validates. A missing scene does not.
                Assert.True((bool)validate.Invoke(new ParametersPageVM(), new object[] { (LSCSharpCore.Path)Path.Combine(TestSetup.GameData, "Public", "T7", "Scene.lsf") }));
                Assert.False((bool)validate.Invoke(new ParametersPageVM(), new object[] { (LSCSharpCore.Path)Path.Combine(TestSetup.GameData, "Public", "T7", "None.lsf") }));
            }
        }

        public void Dispose()
        {
            // The static path and the .pak folder are restored and removed after each test.
            GenerationConfig.s_Path = savedConfigPath;
            Directory.Delete(pak, true);
        }
    }

    /// <summary>
    /// M18: files of MoonGlasses/DataOverride.zip override the game data. ReadDataOverridePatch opens the archive when the
    /// class is first used, so each test lays its entries there first, and an empty archive is put back afterwards (a new
    /// file: the one the class holds open keeps its entries).
    /// </summary>
    public class EditorDataOverrideTests : IDisposable
    {
        /// <summary>
        /// The archive sits in the addon's root directory.
        /// </summary>
        private static readonly string Archive = Path.Combine(AddonManager.RootDirectory, "DataOverride.zip");
        /// <summary>
        /// The trailing "/" matches the toolkit's data path, so the entry names below are relative
        /// to it.
        /// </summary>
        private readonly string data = TestSetup.GameData + "/";

        public EditorDataOverrideTests()
        {
            _ = TestSetup.Addon;
            // The toolkit's data path ends with a separator; the archive's entries are named relative to it.
            FrameworkClass.Instance.Configuration.GameDataPath = data;
            // The entries every test expects to find.
            WriteArchive(("Public/T7/Override.txt", "from the archive"), ("Public/T7/Override.xml", "<Overridden />"));
        }

        [Fact]
        public void ArchiveEntriesAreReadInsteadOfTheDataFolder()
        {
            using (TestSetup.Patch(typeof(ReadDataOverridePatch)))
            {
                LSCSharpCore.Path file = data + "Public/T7/Override.txt";
                // Exists and Open are both answered from the archive, although no such file exists
                // on disk.
                Assert.True(LSCSharpCore.IO.File.Exists(file));
                using (var stream = LSCSharpCore.IO.File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read, FileOptions.None, 4096))
                    Assert.Equal("from the archive", new StreamReader(stream).ReadToEnd());
                // An XmlReader opened by path also reads the archive's entry.
                using (var reader = XmlReader.Create(data + "Public/T7/Override.xml"))
                {
                    reader.MoveToContent();
                    Assert.Equal("Overridden", reader.Name);
                }
            }
        }

        [Fact]
        public void OnlyEntriesUnderTheDataPathOverrideAndMissingOnesAreLeftToTheDisk()
        {
            using (TestSetup.Patch(typeof(ReadDataOverridePatch)))
            {
                // The same relative path under another root is not overridden.
                Assert.False(LSCSharpCore.IO.File.Exists(Path.Combine(TestSetup.Root, "T7Outside", "Public", "T7", "Override.txt")));
                // A name the archive lacks is left to the disk, where it does not exist.
                Assert.False(LSCSharpCore.IO.File.Exists(data + "Public/T7/Missing.txt"));
                // Outside the data path, XmlReader goes to the disk and fails there with
                // DirectoryNotFoundException.
                Assert.Throws<DirectoryNotFoundException>(() => XmlReader.Create(Path.Combine(TestSetup.Root, "T7Outside", "Public", "T7", "Override.xml")));

                // Without the archive nothing is overridden, and reads go on.
                File.Delete(Archive);
                // Re-running the static initializer makes the class reopen the archive, which is
                // now gone.
                typeof(ReadDataOverridePatch).TypeInitializer.Invoke(null, null);
                Assert.False(LSCSharpCore.IO.File.Exists(data + "Public/T7/Override.txt"));
                // The archive is written again and reloaded, so later tests find their entries.
                WriteArchive(("Public/T7/Override.txt", "from the archive"), ("Public/T7/Override.xml", "<Overridden />"));
                typeof(ReadDataOverridePatch).TypeInitializer.Invoke(null, null);
            }
        }

        public void Dispose()
        {
            // An empty archive is left behind, and the path goes back to the one without a
            // trailing separator.
            WriteArchive();
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
        }

        /// <summary>
        /// Deletes the old archive, then creates a new file with one UTF-8 text entry for each
        /// pair.
        /// </summary>
        private static void WriteArchive(params (string name, string text)[] entries)
        {
            File.Delete(Archive);
            using (var zip = ZipFile.Open(Archive, ZipArchiveMode.Create))
                foreach (var (name, text) in entries)
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(text);
        }
    }

    /// <summary>M19: File > "Reload level and story" unloads the level and loads it again when the UI is enabled.</summary>
    public class EditorDataReloadLevelTests
    {
        // The stand-in engine's (stubs/native/engine.c) level the toolkit would have loaded.
        [DllImport("libengine.so")]
        private static extern void StandIn_SetActiveLevel(string name);

        [Fact]
        public void ReloadItemUnloadsTheLoadedLevelAndLoadsItWithTheUi()
        {
            // Creates the services the menu item needs before the plugin is looked up.
            TestSetup.Service<MenuBarService>();
            TestSetup.Service<InteractionModeService>();
            var plugins = TestSetup.Service<PluginService>();
            var level = plugins.GetPlugin<LevelPlugin>();
            if (level == null)
                plugins.AddPlugin(level = new LevelPlugin());
            // The hot patch is installed once, through its private Run method, only when it is not
            // already a plugin.
            if (plugins.GetPlugin<ReloadLevelHotPatch>() == null)
                AccessTools.Method(typeof(EnableReloadLevelHotPatch), "Run").Invoke(null, null);
            var file = (ToolStripMenuItem)TestSetup.Service<MenuBarService>().MenuStrip.Items["File"];
            var reload = (ToolStripMenuItem)file.DropDownItems["Reload level and story"];
            // The shortcut is Ctrl+F8.
            Assert.Equal(Keys.Control | Keys.F8, reload.ShortcutKeys);

            level.LoadLevel("WLD_T7", false);
            reload.PerformClick();
            Assert.Equal("WLD_T7", level.GetCurrentLevelName()); // no level in the engine: nothing to unload

            // Sets the engine's active level, so this reload has a level to unload.
            StandIn_SetActiveLevel("WLD_T7");
            try
            {
                reload.PerformClick();
                // The level stays unloaded until the UI is enabled again, which loads it.
                Assert.Null(level.GetCurrentLevelName());
                plugins.GetPlugin<ReloadLevelHotPatch>().EnableUI();
                Assert.Equal("WLD_T7", level.GetCurrentLevelName());
            }
            finally
            {
                // Cleared in finally, so a failing assertion does not leave a level behind for
                // other tests.
                StandIn_SetActiveLevel(null);
            }
        }
    }

    /// <summary>M20: the terrain brush fix keeps the source token where the toolkit serializes and resolves source paths.</summary>
    public class EditorDataTokenizerTests
    {
        [Fact]
        public void SerializeAndGetSourcePathKeepTheSourceTokenOtherCallersDoNot()
        {
            _ = TestSetup.Addon;
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
            var texture = Path.Combine(TestSetup.GameData, "Terrain", "Brush.dds");
            // The private nested TryResolvePatch is patched along with the outer class.
            var tryResolve = typeof(TerrainBrushFixPatches).GetNestedType("TryResolvePatch", BindingFlags.NonPublic);
            using (TestSetup.Patch(typeof(TerrainBrushFixPatches), tryResolve))
            {
                // Called from Serialize, the result keeps the source token after the data token.
                Assert.Equal(new[] { Tokenizer.DATA_TOKEN, Tokenizer.SOURCE_TOKEN }, Serialize(texture).TokenizedItems.Keys);
                // A direct call gets only the data token.
                Assert.Equal(new[] { Tokenizer.DATA_TOKEN }, Tokenizer.Instance.Tokenize(texture).TokenizedItems.Keys);
                Assert.Equal(new[] { Tokenizer.DATA_TOKEN, Tokenizer.SOURCE_TOKEN }, GetSourcePath("$(DATA)/Terrain/Brush.dds").ResolvedTokens);
                Assert.Equal(new[] { Tokenizer.DATA_TOKEN }, Tokenizer.Instance.TryResolve("$(DATA)/Terrain/Brush.dds").ResolvedTokens);
            }
        }

        // The toolkit's callers, by the names the fix looks for.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ITokenizeResult Serialize(string path) => Tokenizer.Instance.Tokenize(path);

        /// <summary>
        /// NoInlining keeps the method in its own stack frame, so its name can be seen by the fix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IResolveResult GetSourcePath(string tokenized) => Tokenizer.Instance.TryResolve(tokenized);
    }

    /// <summary>
    /// M21: moving mod data without Perforce: check out, move, post-move, save; aborted when a step fails. The mover reports
    /// back on the view's dispatcher: Mono's WindowsBase leaves Dispatcher.InvokeAsync unimplemented, so here it queues the
    /// action as .NET does, through Mono's BeginInvoke.
    /// </summary>
    public class EditorDataModMoveTests : IDisposable
    {
        /// <summary>
        /// A dispatcher on a background thread. The event makes the getter wait until
        /// Dispatcher.CurrentDispatcher has been captured. Dispatcher.Run then keeps processing
        /// queued work, and the background flag keeps the thread from holding the process open.
        /// </summary>
        private static readonly Lazy<Dispatcher> ViewDispatcher = new(() =>
        {
            Dispatcher dispatcher = null;
            var ready = new ManualResetEventSlim();
            new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            ready.Wait();
            return dispatcher;
        });

        private readonly string from = Path.Combine(TestSetup.GameData, "Mods", "T7From");
        private readonly string to = Path.Combine(TestSetup.GameData, "Mods", "T7To");
        private readonly MModule module;

        public EditorDataModMoveTests()
        {
            _ = TestSetup.Addon;
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
            var plugins = TestSetup.Service<PluginService>();
            // The version control plugin is added only once, even though each test builds a new
            // instance.
            if (plugins.GetPlugin<VersionControlPlugin>() == null)
                plugins.AddPlugin(new VersionControlPlugin());
            TestSetup.Service<MessageService>();
            // The destination module. Its folder is only created by a move that succeeds.
            module = new MModule { Folder = "T7To", DataPath = to };
            Directory.CreateDirectory(Path.Combine(from, "Public"));
            File.WriteAllText(Path.Combine(from, "Public", "Rock.lsf"), "rock");
        }

        [Fact]
        public void FilesAreCheckedOutMovedAndSaved()
        {
            // One file, given by its full path under the source mod.
            var payload = Payload("Public/Rock.lsf");
            // Save counts before the move. Each manager must be saved exactly once.
            var (resources, templates) = (ResourceManager.Instance.SaveCount, FrameworkPlugin.TemplateManager.SaveCount);

            Assert.True(Move(payload));

            var moved = Path.Combine(to, "Public", "Rock.lsf");
            Assert.Equal("rock", File.ReadAllText(moved));
            Assert.False(File.Exists(Path.Combine(from, "Public", "Rock.lsf")));
            // The payload's file entry is updated to the moved path.
            Assert.Equal(moved, payload.Files.Single().StringPath);
            Assert.Equal((1, false), (payload.VM.MovingDataCount, payload.VM.IsMovingData));
            Assert.Equal((resources + 1, templates + 1), (ResourceManager.Instance.SaveCount, FrameworkPlugin.TemplateManager.SaveCount));
        }

        [Fact]
        public void MoveIsAbortedWhenACheckOutOrAMoveFails()
        {
            // "Blocker" is a file, so nothing can be checked out under "Blocker/". The move is
            // aborted before the destination is made.
            File.WriteAllText(Path.Combine(from, "Blocker"), "");
            Assert.False(Move(Payload("Public/Rock.lsf", "Blocker/Cannot.lsf")));
            Assert.False(Directory.Exists(to));

            // Counts the existing errors, so only the one this move adds is checked.
            var errors = MacrosHelper.MessageService.ErrorMessages.Count;
            // Gone.lsf does not exist. The move fails with one error, and Rock.lsf stays where it
            // was.
            Assert.False(Move(Payload("Public/Rock.lsf", "Public/Gone.lsf")));
            Assert.False(Directory.Exists(to));
            Assert.StartsWith("Failed to move 1 elements to destination mod.", MacrosHelper.MessageService.ErrorMessages.Skip(errors).Single());
            Assert.True(File.Exists(Path.Combine(from, "Public", "Rock.lsf")));

            // A step that throws (a folder stands where the file goes) aborts the move too.
            Directory.CreateDirectory(Path.Combine(to, "Public", "Rock.lsf"));
            // The folder created above stands where the file would go.
            Assert.False(Move(Payload("Public/Rock.lsf")));
            Assert.StartsWith("Failed to move data to destination mod.", MacrosHelper.MessageService.ErrorMessages.Last());
        }

        private Payload Payload(params string[] files)
        {
            // Uses the dispatcher thread above, where the mover reports back.
            var payload = new Payload { Dispatcher = ViewDispatcher.Value };
            payload.Files.AddRange(files.Select(f => (LSCSharpCore.Path)Path.Combine(from, f)));
            return payload;
        }

        private bool Move(Payload payload)
        {
            var nested = typeof(ModDataMoverPatches).GetNestedTypes(BindingFlags.NonPublic);
            bool? result = null;
            var done = new ManualResetEventSlim();
            using (TestSetup.Patch(nested.Append(typeof(DispatcherInvokeAsync)).ToArray()))
            {
                ModDataMover.MoveDataToMod(payload, module, (_, ok) =>
                {
                    result = ok;
                    done.Set();
                });
                // Waits up to 20 seconds for the callback to run on the dispatcher thread. A
                // timeout fails the test before result.Value is read.
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            }
            return result.Value;
        }

        [HarmonyPatch(typeof(Dispatcher), nameof(Dispatcher.InvokeAsync), typeof(Action))]
        private static class DispatcherInvokeAsync
        {
            /// <summary>
            /// Returning false skips Dispatcher.InvokeAsync and hands back the BeginInvoke
            /// operation as its result.
            /// </summary>
            private static bool Prefix(Dispatcher __instance, Action callback, ref DispatcherOperation __result)
            {
                __result = __instance.BeginInvoke(DispatcherPriority.Normal, callback);
                return false;
            }
        }

        public void Dispose()
        {
            // Either folder may be missing, depending on where the move stopped.
            foreach (var folder in new[] { from, to })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }
    }

    /// <summary>M22: a resource moved to another mod takes its file, package and mod name along; clashes are refused.</summary>
    public class EditorDataResourceMoveTests
    {
        /// <summary>
        /// An eight-character suffix keeps each test's mods and packages apart from those of other
        /// tests.
        /// </summary>
        private readonly string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        private ResourceBank Bank => ResourceManager.Instance.ResourceBank;

        public EditorDataResourceMoveTests()
        {
            _ = TestSetup.Addon;
            FrameworkClass.Instance.Configuration.GameDataPath = TestSetup.GameData;
            TestSetup.Service<MessageService>();
        }

        /// <summary>
        /// A path under the test's own mod folder, with the given parts appended.
        /// </summary>
        private string Mod(string name, params string[] parts) => Path.Combine(new[] { TestSetup.GameData, "Mods", name + id }.Concat(parts).ToArray());

        /// <summary>
        /// Creates a "Rocks" package under the mod's Content/Assets and adds a "Rock" resource
        /// whose file lies under Assets.
        /// </summary>
        private MResource Resource(string mod)
        {
            Bank.CreateSpoofablePackage(Mod(mod, "Content", "Assets"), "Rocks", false);
            var resource = new MResource { Name = "Rock", GUID = Guid.NewGuid(), FileName = Mod(mod, "Assets", "Rock.gr2") };
            Bank.GetPackage(ResourceBank.GetPackageFullName(Mod(mod, "Content", "Assets", "Rocks.lsf"))).AddToPackage(resource);
            return resource;
        }

        private bool MoveToB(MResource resource)
        {
            // The patch class is found by name in the addon assembly and applied only for the
            // move.
            using (TestSetup.Patch(typeof(Addon).Assembly.GetType("MoonGlasses.Patches.MoveToModPatches")))
                return resource.MoveToMod(new MModule { Folder = "T7B" + id, DataPath = Mod("T7B") });
        }

        /// <summary>
        /// Unsafe because GetResource returns a pointer whose ModName is read directly.
        /// </summary>
        [Fact]
        public unsafe void FilePackageAndModNameFollowTheResource()
        {
            var rock = Resource("T7A");
            var oldPackage = Bank.GetPackage(rock.PackageName);

            Assert.True(MoveToB(rock));

            Assert.Equal(Mod("T7B", "Assets", "Rock.gr2"), rock.FileName);
            Assert.Equal(ResourceBank.GetPackageFullName(Mod("T7B", "Content", "Assets", "Rocks.lsf")), rock.PackageName);
            // The resource is the only member of its new package, and the old package is left
            // empty.
            Assert.Same(rock, Assert.Single(Bank.GetPackage(rock.PackageName).GetResources()));
            Assert.Empty(oldPackage.GetResources());
            Assert.Equal("T7B" + id, AccessTools.Field(typeof(MResource), "m_ModFolderName").GetValue(rock));
            // The resource's ModName index is read back as a fixed string.
            Assert.Equal("T7B" + id, new LsFixedString { Index = rock.GetResource()->ModName }.ToString());
        }

        [Fact]
        public void MoveIsRefusedOverAnExistingFileOrAResourceOfTheSameName()
        {
            var errors = MacrosHelper.MessageService.ErrorMessages;
            var rock = Resource("T7A");
            Directory.CreateDirectory(Mod("T7B", "Assets"));
            // An existing file where the resource's file would move blocks the move.
            File.WriteAllText(Mod("T7B", "Assets", "Rock.gr2"), "");
            try
            {
                Assert.False(MoveToB(rock));
                Assert.StartsWith("Cannot move resource Rock", errors.Last());
            }
            finally
            {
                // Removing mod B leaves only the package clash for the next case.
                Directory.Delete(Mod("T7B"), true);
            }

            // A "Rock" resource in B's package blocks the move by name.
            Resource("T7B");
            Assert.False(MoveToB(rock));
            Assert.StartsWith("A resource with name 'Rock' already exists in destination package", errors.Last());
            // A refused move leaves the file path unchanged.
            Assert.Equal(Mod("T7A", "Assets", "Rock.gr2"), rock.FileName);
        }
    }

    /// <summary>
    /// M23: InheritableValue's members rewritten for speed. InheritableValuePatch's own list of the specializations it
    /// targets names WPF's Color, which Mono cannot load, so its transpiler is applied here to InheritableValue&lt;int&gt;.
    /// </summary>
    public class EditorDataInheritableValueTests
    {
        // Calling InheritableValuePatch.Transpiler runs the class's initializer, which Mono cannot: its IL is copied here instead.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, ILGenerator generator, MethodBase method) =>
            throw new NotImplementedException();

        /// <summary>
        /// The reverse patcher copies InheritableValuePatch.Transpiler's IL into the local stub,
        /// which is then applied to the six members below.
        /// </summary>
        [Fact]
        public void RewrittenMembersRegisterRemoveAndCallListeners()
        {
            var type = typeof(InheritableValue<int>);
            var transpiler = new HarmonyMethod(AccessTools.Method(typeof(EditorDataInheritableValueTests), nameof(Transpiler)));
            // A Harmony id of the test's own, so UnpatchAll removes only these patches.
            var harmony = new Harmony("MoonGlasses.Tests.T7.InheritableValue");
            harmony.CreateReversePatcher(AccessTools.Method(typeof(InheritableValuePatch), "Transpiler"), transpiler).Patch();
            foreach (var member in new MethodBase[]
                     {
                         AccessTools.Constructor(type), AccessTools.PropertyGetter(type, "CanValueBeOverridden"), AccessTools.PropertyGetter(type, "HasValueChangedSubscriptions"),
                         AccessTools.Method(type, "Register"), AccessTools.Method(type, "Unregister"), AccessTools.Method(type, "CallValueChanged"),
                     })
                harmony.Patch(member, transpiler: transpiler);
            try
            {
                var value = new InheritableValue<int>();
                Assert.True(value.CanValueBeOverridden);
                // Built with a predicate that returns false, the value cannot be overridden.
                Assert.False(new InheritableValue<int>(1, () => false).CanValueBeOverridden);
                Assert.False(value.HasValueChangedSubscriptions);
                // Setting the value with no listeners must not throw.
                value.Value = 1;

                var calls = new List<(int, int)>();
                Action<int, int> listener = (o, n) => calls.Add((o, n));
                value.Register(listener);
                Assert.True(value.HasValueChangedSubscriptions);
                // The listener receives the old and the new value, here 1 and 2.
                value.Value = 2;
                value.Unregister(listener);
                Assert.False(value.HasValueChangedSubscriptions);
                // After Unregister, this change reaches no listener, so only one call is recorded.
                value.Value = 3;

                Assert.Equal(new[] { (1, 2) }, calls);
            }
            finally
            {
                // Removed in finally, so the other tests see the original members.
                harmony.UnpatchAll(harmony.Id);
            }
        }
    }
}
