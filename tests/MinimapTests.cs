/*
 * Exercises the minimap renderer and MoonGlasses' utilities with xUnit, outside the editor's UI.
 * MinimapRendererTests registers triggers that carry a shape for the length of a test through
 * ShapeTrigger. It then follows a trigger's bounds into texture sizes and patches, into patch file
 * paths, through the atlas document's save and load, and through the panel view model's add,
 * delete and undo. MinimapUtilityTests builds its inputs on the spot: WAVE files written byte by
 * byte for the duration readers, unsafe pointer fields for the field accessors, and a method
 * patched by Harmony for the transpiler helpers. Shared state changed by a test, such as the
 * trigger table or a Harmony patch, is put back through Dispose or finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using EditorFramework.Sidebar;
using EoCPlugin;
using HarmonyLib;
using LSCSharpCore;
using LSFrameworkPlugin;
using MoonGlasses.CustomUI.NewWorldMapRenderer;
using MoonGlasses.CustomUI.NewWorldMapRenderer.Documents;
using MoonGlasses.CustomUI.NewWorldMapRenderer.MVVM.ViewModels;
using MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;
using MoonGlasses.Native;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using Xunit;
using Path = System.IO.Path;

namespace MoonGlasses.Tests
{
    /// <summary>
    /// The minimap renderer (M24) where it runs without WPF and the engine: a minimap's area and texture, its
    /// patches and their files, the atlas document and the panel's state driving it.
    /// </summary>
    public class MinimapRendererTests
    {
        /// <summary>
        /// A level trigger with a shape, as the engine's triggers have (no stand-in trigger has one), placed in the
        /// stand-in level's triggers while a test runs.
        /// </summary>
        internal sealed class ShapeTrigger : MEoCTrigger, ITriggerPhysics, IDisposable
        {
            /// <summary>
            /// Registers the trigger in EntityHelpers.Triggers under a fresh GUID as soon as it is
            /// built, so lookups by GUID find it; Dispose takes it out again, which is why the
            /// tests create it with using. The trigger type is always a message trigger; only the
            /// physics type varies.
            /// </summary>
            public ShapeTrigger(string name, ETriggerPhysicsType type)
            {
                GUID = Guid.NewGuid();
                Name = name;
                TriggerType = ETriggerType.TRIGGER_MESSAGE;
                PhysicsType = new InheritableValue<ETriggerPhysicsType>(type, null);
                EntityHelpers.Triggers[GUID] = this;
            }

            /// <summary>
            /// The physics type decides which shape properties below feed the bounding box, as the
            /// TriggerBoundingBox test traces: Radius for a sphere, Extents for a box, Points with
            /// TriggerHeight for a polygon.
            /// </summary>
            public InheritableValue<ETriggerPhysicsType> PhysicsType { get; }

            public Vector3 Position { get; set; }

            public float Radius { get; set; }

            public Vector3 Extents { get; set; }

            public List<Vector2> Points { get; set; } = new List<Vector2>();

            public float TriggerHeight { get; set; }

            /// <summary>
            /// Removing by GUID leaves the trigger table as it was before the constructor ran.
            /// </summary>
            public void Dispose() => EntityHelpers.Triggers.Remove(GUID);
        }

        /// <summary>
        /// Compares only the X and Z of both corners, each within 0.01; tests check Y separately
        /// where they need it.
        /// </summary>
        private static void AssertBound(Bound bound, float minX, float minZ, float maxX, float maxZ)
        {
            Assert.Equal(new[] { minX, minZ, maxX, maxZ }, new[] { bound.Min.X, bound.Min.Z, bound.Max.X, bound.Max.Z },
                new FloatComparer());
        }

        private sealed class FloatComparer : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Math.Abs(a - b) < 0.01f;

            /// <summary>
            /// Every value hashes to 0 because equality within a tolerance cannot give matching
            /// hashes to nearby values any other way.
            /// </summary>
            public int GetHashCode(float value) => 0;
        }

        [Fact]
        public void MinimapOfATrigger_IsSlicedIntoPatchesWithMarginsAndWorldBounds()
        {
            // A box centred on (100, 0, 50) with half-extents (150, 10, 100) covers X -50..250, Y
            // -10..10 and Z -50..150.
            using var trigger = new ShapeTrigger("Camp", ETriggerPhysicsType.Box)
            {
                Position = new Vector3(100, 0, 50),
                Extents = new Vector3(150, 10, 100)
            };
            // The minimap refers to its trigger only by GUID; its bounds come from the registered
            // trigger's shape.
            var minimap = new MinimapModel("Camp", trigger.GUID);
            var bounds = minimap.CurrentBounds();
            AssertBound(bounds, -50, -50, 250, 150);
            // A 300-unit X span gives 2400 pixels and a 200-unit Z span gives 1600, 8 pixels per
            // unit on each axis.
            Assert.Equal(new uint[] { 2400, 1600 },
                new[] { minimap.TextureSizeForWorldSpan(bounds.Size.X), minimap.TextureSizeForWorldSpan(bounds.Size.Z) });

            // 2400 x 1600 is no multiple of the 2048 useful pixels: a full patch and a narrow one, each with 40 pixels
            // of margin around it (the world bounds grow by the margin too).
            var slicer = new PatchSlicer(2400, 1600, bounds);
            var patches = slicer.Patches().ToList();
            Assert.Equal(2, slicer.Count);
            // Patch 0 is 2048 useful pixels plus 40 on each side, 2128 wide; patch 1 takes the
            // remaining 352 plus 80, 432; the single row is 1600 plus 80, 1680 high.
            Assert.Equal(new[] { "_0_0 2128x1680", "_1_0 432x1680" }, patches.Select(p => $"{p.FileSuffix} {p.sizeX}x{p.sizeY}"));
            // At 8 pixels per unit the 40-pixel margin is 5 units: patch 0's useful area ends at
            // -50 + 2048/8 = 206, so with margins it spans X -55..211 and Z -55..155.
            AssertBound(patches[0].worldBounds, -55, -55, 211, 155);
            // Patch 1 starts where patch 0's useful area ends, at 206, and with margins spans
            // 201..255, so neighbouring patches overlap by their margins.
            AssertBound(patches[1].worldBounds, 201, -55, 255, 155);
            // Height is not sliced: each patch keeps the trigger's full Y range, -10..10.
            Assert.Equal(new[] { -10f, 10f }, new[] { patches[0].worldBounds.Min.Y, patches[0].worldBounds.Max.Y });

            // 4096 x 4096 is a multiple: 2 x 2 full patches; the first row is the far (high Z) half.
            patches = new PatchSlicer(4096, 4096, new Bound(new Vector3(0, 0, 0), new Vector3(512, 10, 512))).Patches().ToList();
            // Suffixes read _column_row, so _1_0 is the second column of the first row.
            Assert.Equal(new[] { "_0_0", "_1_0", "_0_1", "_1_1" }, patches.Select(p => p.FileSuffix));
            Assert.All(patches, p => Assert.Equal((2128u, 2128u), (p.sizeX, p.sizeY)));
            // 512 units over 4096 pixels is again 8 per unit, so each 2048-pixel patch covers 256
            // units plus 5 on each side: _0_0 spans X -5..261 and Z 251..517, the far half.
            AssertBound(patches[0].worldBounds, -5, 251, 261, 517);
            // _1_1, the last patch, is the near half on the right: X 251..517, Z -5..261.
            AssertBound(patches[3].worldBounds, 251, -5, 517, 261);

            // A minimap whose trigger GUID was never registered has no shape to take bounds from
            // and throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new MinimapModel("Gone", Guid.NewGuid()).CurrentBounds());
        }

        [Fact]
        public unsafe void EngineBindings_ReachTheBaseAppsEntityManager()
        {
            // Checks that reading BaseApp.EntityManager from the test process gives a non-null
            // value.
            Assert.True(BaseApp.EntityManager != null);
        }

        [Fact]
        public void MapTextureFileDef_NamesEachTextureOfAPatch_AndRefusesAnUnknownType()
        {
            // Paths join the second argument, the texture type's word and the patch's x and y, so
            // patch (1, 0) of the AO texture becomes "/renders/Camp_ao_1_0.png".
            var def = new MapTextureFileDef("Camp", "/renders/Camp");
            // The bound and pixel size of the patch play no part in the name; only its indices
            // show up.
            var patch = new MapPatch(1, 0, new Bound(), 432, 1680);

            Assert.Equal("/renders/Camp_ao_1_0.png", def.GetPath(EWorldMapTextureType.AO, patch).StringPath);
            Assert.Equal("/renders/Camp_base_1_0.png", def.GetPath(EWorldMapTextureType.Base, patch).StringPath);
            // The virtual texture import reads every patch of the stylized map through the wildcard.
            Assert.Equal("/renders/Camp_final_%x_%y.png", def.GetPath(EWorldMapTextureType.Final, new WildcardPatchIndex()).StringPath);
            // An enum value outside the known texture types throws ArgumentOutOfRangeException
            // instead of producing a path.
            Assert.Throws<ArgumentOutOfRangeException>(() => def.GetPath((EWorldMapTextureType)99, patch));
        }

        [Fact]
        public void MinimapAtlas_SavedThenLoaded_HasTheSameMinimaps()
        {
            // A fresh GUID directory under the test root means every run starts with no atlas
            // file.
            var mod = new MModule { EditorPath = Path.Combine(TestSetup.Root, "Minimaps", Guid.NewGuid().ToString()) };
            // The atlas lives at EditorPath/Levels/<level>/Minimaps/MinimapAtlas.mmxml; this path
            // is checked for creation and compared with the loaded FileName.
            var file = Path.Combine(mod.EditorPath, "Levels", "Camp", "Minimaps", "MinimapAtlas.mmxml");

            // The level's first load makes the atlas file.
            var document = new MinimapDocumentManager().LoadMinimapAtlas("Camp", mod);
            Assert.True(File.Exists(file));
            Assert.Empty(document.Atlas.Minimaps);

            var saved = 0;
            // Counting OnSaved shows that one Save raises it exactly once.
            document.OnSaved += (_, _) => saved++;
            document.AddMinimaps(new List<MinimapModel> { new MinimapModel("Camp", Guid.NewGuid()), new MinimapModel("Cave", Guid.NewGuid()) });
            Assert.True(document.Save());
            Assert.Equal(1, saved);
            // A successful save marks the command stack clean.
            Assert.True(document.Commands.IsClean);

            // A second manager loads the same file, so the comparison goes through what was
            // written to disk.
            var loaded = new MinimapDocumentManager().LoadMinimapAtlas("Camp", mod);
            Assert.False(loaded.ReadOnly);
            Assert.Equal(file, loaded.FileName);
            // Name, GUID, trigger id and pixels per meter must all survive the round trip, in the
            // same order.
            Assert.Equal(
                document.Atlas.Minimaps.Select(m => (m.Name, m.Guid, m.TriggerId, m.PixelsPerMeter)),
                loaded.Atlas.Minimaps.Select(m => (m.Name, m.Guid, m.TriggerId, m.PixelsPerMeter)));

            loaded.ReadOnly = true;
            // A read-only document refuses to save, and Save reports that with false.
            Assert.False(loaded.Save());
        }

        [Fact]
        public void Panel_AddsAndDeletesMinimapsOfTheSelectedTriggers_ThroughTheDocumentsCommands()
        {
            using var camp = new ShapeTrigger("Camp", ETriggerPhysicsType.Box);
            using var cave = new ShapeTrigger("Cave", ETriggerPhysicsType.Sphere);
            var document = new MinimapAtlasDocument(new MinimapDocumentManager());
            var panel = new NewWorldMapRendererViewModel(null, document);
            var changed = new List<string>();
            // Records every property name the panel raises, to check which change notifications
            // the selection causes.
            panel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            // Selecting both triggers, neither of which has a minimap yet, raises a change of
            // SelectedTriggersWithoutMinimap.
            panel.SetTriggersEditorSelected(new HashSet<Guid> { camp.GUID, cave.GUID });
            Assert.Contains(nameof(panel.SelectedTriggersWithoutMinimap), changed);
            panel.AddMinimapsCommand.Execute(null);
            panel.AddMinimapsCommand.Execute(null); // each trigger has its minimap now: nothing more is added
            // One minimap per trigger, each named after its trigger, and the document now holds
            // unsaved commands.
            Assert.Equal(new[] { ("Camp", camp.GUID), ("Cave", cave.GUID) }, document.Atlas.Minimaps.Select(m => (m.Name, m.TriggerId)));
            Assert.False(document.Commands.IsClean);

            // With only Camp selected, SelectedMinimaps holds just Camp's minimap, which delete
            // removes; Camp then counts again as a selected trigger without a minimap.
            panel.SetTriggersEditorSelected(new HashSet<Guid> { camp.GUID });
            Assert.Equal("Camp", Assert.Single(panel.SelectedMinimaps).Name);
            panel.DeleteMinimapsCommand.Execute(null);
            Assert.Equal("Cave", Assert.Single(panel.Minimaps).Name);
            Assert.Equal(new[] { camp.GUID }, panel.SelectedTriggersWithoutMinimap);

            // Undo runs on the document's command stack, and the panel's Minimaps follows: the
            // delete is undone first, back to two.
            document.Commands.Undo();
            Assert.Equal(2, panel.Minimaps.Count);
            document.Commands.Undo(); // the two minimaps were added in one step
            Assert.Empty(panel.Minimaps);
        }
    }

    /// <summary>
    /// MoonGlasses' public utilities (M27): audio durations, trigger bounding boxes, pointer field access and
    /// the transpiler helpers.
    /// </summary>
    public class MinimapUtilityTests
    {
        /// <summary>
        /// Holds a raw int pointer as a field, the kind of field the pointer accessors work
        /// through; the test points it at stack locals.
        /// </summary>
        internal unsafe class NativeHolder
        {
            public int* Value;
        }

        /// <summary>
        /// A struct, so a setter that takes it by ref must write into the caller's own copy.
        /// </summary>
        internal struct Counter
        {
            public int Count;
        }

        /// <summary>
        /// A class with a plain reference field, used to build an accessor of a kind other than the
        /// ones the As* conversions ask for.
        /// </summary>
        internal class Named
        {
            public string Name;
        }

        /// <summary>
        /// A method a test transpiles with MoonGlasses' transpiler helpers.
        /// </summary>
        public static class TranspiledMethod
        {
            /// <summary>
            /// Records the transpiler's matches in order; it is static, so the test clears it
            /// before patching.
            /// </summary>
            internal static readonly List<string> Matched = new List<string>();

            /// <summary>
            /// NoInlining keeps Run and Word real methods with real call sites, so Harmony can
            /// patch Run and Run's IL still contains the call to Word.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string Run() => new ArgumentException("made").GetType().Name + ":" + Word();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string Word() => "old";

            /// <summary>
            /// NewWord is where calls to Word are redirected; nothing calls it directly.
            /// </summary>
            public static string NewWord() => "new";

            /// <summary>
            /// Harmony finds this method by the name the test passes to HarmonyMethod.
            /// TranspilerUtils is looked up by name and its helpers are called through reflection.
            /// The call to Word is matched before it is replaced and the new constructor after its
            /// replacement, so Matched reads call then constructor only if both steps took effect.
            /// </summary>
            private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
            {
                var helpers = AccessTools.TypeByName("MoonGlasses.Utils.TranspilerUtils");
                var list = instructions.ToList();
                if (new CodeMatcher(list).MatchStartForward(CodeMatchExtras.IsCall(nameof(Word))).IsValid)
                    Matched.Add("call");
                // Redirects calls to Word to NewWord, so Run's text ends in new.
                list = ((IEnumerable<CodeInstruction>)AccessTools.Method(helpers, "ReplaceCalls").Invoke(null, new object[]
                {
                    list, AccessTools.Method(typeof(TranspiledMethod), nameof(Word)), AccessTools.Method(typeof(TranspiledMethod), nameof(NewWord)), true
                })).ToList();
                // Swaps the ArgumentException(string) constructor for
                // InvalidOperationException(string); both take the same string argument, so only
                // the created type, and its name in Run's result, changes.
                list = ((IEnumerable<CodeInstruction>)AccessTools.Method(helpers, "ReplaceConstructors").Invoke(null, new object[]
                {
                    list, AccessTools.Constructor(typeof(ArgumentException), new[] { typeof(string) }),
                    AccessTools.Constructor(typeof(InvalidOperationException), new[] { typeof(string) })
                })).ToList();
                if (new CodeMatcher(list).MatchStartForward(CodeMatchExtras.IsConstructor(typeof(InvalidOperationException))).IsValid)
                    Matched.Add("constructor");
                return list;
            }
        }

        // A RIFF/WAVE file: a chunk to skip, a format chunk with 2 extra bytes, then the data chunk.
        private static string AudioFile(string riff = "RIFF", string wave = "WAVE", bool data = true)
        {
            // A unique .wem name per call under TestSetup.Root/Audio, so no two tests share a
            // file.
            var path = Path.Combine(TestSetup.Root, "Audio", Guid.NewGuid() + ".wem");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(Encoding.ASCII.GetBytes(riff));
            // The RIFF size is written as 0 here and filled in at the end, once the file's length
            // is known.
            writer.Write(0u);
            writer.Write(Encoding.ASCII.GetBytes(wave));
            // A 4-byte JUNK chunk that readers must skip by its size before they reach fmt.
            writer.Write(Encoding.ASCII.GetBytes("JUNK"));
            writer.Write(4u);
            writer.Write(0);
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            // A format chunk of 18 bytes: the 16 standard bytes plus a 2-byte extension size,
            // which the readers must also skip.
            writer.Write(18u);
            writer.Write((ushort)1); // PCM
            writer.Write((short)1);
            // Mono at 8000 samples per second with 16-bit samples, so 2 bytes per sample gives
            // 16000 bytes per second.
            writer.Write(8000u);
            writer.Write(16000); // bytes per second
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write((short)0);
            // Without data, the file ends after the format chunk, which the readers reject.
            if (data)
            {
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(8000u);
                // 8000 bytes at 16000 bytes per second is 0.5 seconds, the duration the tests
                // expect.
                writer.Write(new byte[8000]);
            }
            writer.Flush();
            writer.Seek(4, SeekOrigin.Begin);
            // The RIFF size counts everything after the 8-byte RIFF header, hence the length minus
            // 8 written at offset 4.
            writer.Write((uint)writer.BaseStream.Length - 8);
            return path;
        }

        [Fact]
        public void WemReaders_ReadTheDurationOfTheDataChunk_AndRefuseFilesOfAnotherFormat()
        {
            // Both WemUtils readers must pass the same cases.
            foreach (var read in new Func<string, float>[] { Utils.WemUtils.GetDuration, AudioUtils.WemUtils.GetDuration })
            {
                Assert.Equal(0.5f, read(AudioFile()));
                // Each wrong header is rejected with a FormatException whose message quotes the
                // expected chunk id.
                Assert.Contains("'RIFF'", Assert.Throws<FormatException>(() => read(AudioFile(riff: "RIFX"))).Message);
                Assert.Contains("'WAVE'", Assert.Throws<FormatException>(() => read(AudioFile(wave: "AVI "))).Message);
                Assert.Contains("'data'", Assert.Throws<FormatException>(() => read(AudioFile(data: false))).Message);
                Assert.Throws<FileNotFoundException>(() => read(Path.Combine(TestSetup.Root, "none.wem")));
                Assert.Throws<ArgumentException>(() => read(" "));
            }
        }

        [Fact]
        public void WavReader_ReadsTheDurationThroughNAudio()
        {
            // AudioFile returns a .wem path; the file is renamed to .wav so the WAV reader gets
            // the same bytes.
            var wav = Path.ChangeExtension(AudioFile(), ".wav");
            File.Move(Path.ChangeExtension(wav, ".wem"), wav);
            Assert.Equal(0.5f, AudioUtils.WavUtils.GetDuration(wav), 3);
            Assert.Throws<FileNotFoundException>(() => AudioUtils.WavUtils.GetDuration(Path.Combine(TestSetup.Root, "none.wav")));
        }

        [Fact]
        public void TriggerBoundingBox_FollowsEachPhysicsType()
        {
            // Builds a trigger at (10, 5, 20), lets each case set its shape and returns its box;
            // the trigger is unregistered when the function returns.
            Bound Box(ETriggerPhysicsType type, Action<MinimapRendererTests.ShapeTrigger> shape)
            {
                using var trigger = new MinimapRendererTests.ShapeTrigger("T", type) { Position = new Vector3(10, 5, 20) };
                shape(trigger);
                return TriggerUtils.GetTriggerBoundingBox(trigger);
            }

            string Text(Bound b) => $"{b.Min.X} {b.Min.Y} {b.Min.Z} / {b.Max.X} {b.Max.Y} {b.Max.Z}";

            // None ignores the radius and gives an empty box at the origin.
            Assert.Equal("0 0 0 / 0 0 0", Text(Box(ETriggerPhysicsType.None, t => t.Radius = 3)));
            // Sphere: the radius 2 is added and subtracted on every axis, Y included.
            Assert.Equal("8 3 18 / 12 7 22", Text(Box(ETriggerPhysicsType.Sphere, t => t.Radius = 2)));
            // Box: Extents are half-sizes, giving ±1, ±2 and ±3 around the position.
            Assert.Equal("9 3 17 / 11 7 23", Text(Box(ETriggerPhysicsType.Box, t => t.Extents = new Vector3(1, 2, 3))));
            // Polygon: the points' X -1..3 and second coordinate -2..4 shift the position's X and
            // Z to 9..13 and 18..24; Y runs from the position's 5 up by the height 6 to 11.
            Assert.Equal("9 5 18 / 13 11 24", Text(Box(ETriggerPhysicsType.Polygon, t =>
            {
                t.Points = new List<Vector2> { new Vector2(-1, -2), new Vector2(3, 1), new Vector2(0, 4) };
                t.TriggerHeight = 6;
            })));
            // A polygon with no points gives the empty box whatever its height.
            Assert.Equal("0 0 0 / 0 0 0", Text(Box(ETriggerPhysicsType.Polygon, t => t.TriggerHeight = 6)));
            // An undefined physics type throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => Box((ETriggerPhysicsType)9, _ => { }));
        }

        [Fact]
        public unsafe void PointerFieldAccess_ReadsAndWritesThroughSnagTools()
        {
            // Locals of an unsafe method have fixed addresses, so their addresses can stay in the
            // holder's pointer field for the whole test.
            int first = 5, second = 7;
            var holder = new NativeHolder { Value = &first };

            // The result is a ref to the pointer field itself: dereferencing it reads the int, and
            // assigning to it repoints the field.
            var fieldRef = SnagTools.PointerFieldRefAccess<NativeHolder, int>(nameof(NativeHolder.Value));
            Assert.Equal(5, *fieldRef(holder));
            fieldRef(holder) = &second;
            Assert.True(holder.Value == &second);

            // The same access, with the holder's type given at run time.
            var untyped = SnagTools.PointerFieldRefAccess<int>(typeof(NativeHolder), nameof(NativeHolder.Value));
            Assert.Equal(7, *untyped(holder));

            // This accessor works on the int the field points to: Get reads through the pointer
            // and Set writes through it, so setting 9 changes second and leaves the field alone.
            var accessor = new FieldAccessorPointerFieldRef<NativeHolder, int>(AccessTools.Field(typeof(NativeHolder), nameof(NativeHolder.Value)));
            Assert.Equal(7, accessor.Get(ref holder));
            accessor.Set(ref holder, 9);
            Assert.Equal(9, second);
            Assert.True(accessor.TryGetPtr(holder) == &second);

            // A pointee type that does not match the field's int pointer is refused when the
            // accessor is built.
            Assert.Throws<ArgumentException>(() => SnagTools.PointerFieldRefAccess<NativeHolder, long>(nameof(NativeHolder.Value)));

            // A struct's field is set in the caller's struct; an accessor of another kind is no field accessor.
            var counter = new Counter();
            new FieldAccessorField<Counter, int>(AccessTools.Field(typeof(Counter), nameof(Counter.Count))).Set(ref counter, 3);
            Assert.Equal(3, counter.Count);
            // Each As* conversion returns null when the accessor is not of the requested kind,
            // rather than throwing.
            FieldAccessor byRef = new FieldAccessorFieldRef<object, object>(AccessTools.Field(typeof(Named), nameof(Named.Name)));
            Assert.Null(byRef.AsField<Named, string>());
            Assert.Null(byRef.AsStructFieldRef<Counter, int>());
            Assert.Null(byRef.AsPointerFieldRef<int>());
            Assert.Null(byRef.AsPointerFieldRef<NativeHolder, int>());
        }

        [Fact]
        public void ComputedCollection_FollowsItsSourceAtTheSameIndex()
        {
            var source = new ObservableCollection<string> { "a", "c" };
            var target = new ObservableCollection<string>();
            // target is kept as a mapped copy of source, so an insert and a removal land at the
            // same index: a, c becomes a, b, c, then b, c, uppercased.
            CollectionUtils.SyncComputedCollection(source, target, s => s.ToUpper());
            source.Insert(1, "b");
            source.RemoveAt(0);
            Assert.Equal(new[] { "B", "C" }, target);
        }

        [Fact]
        public void TranspilerHelpers_ReplaceCallsAndConstructors()
        {
            // The Harmony id is specific to this test, so UnpatchAll removes only this test's
            // patch.
            var harmony = new Harmony("MoonGlasses.Tests.Transpiler");
            TranspiledMethod.Matched.Clear();
            harmony.Patch(AccessTools.Method(typeof(TranspiledMethod), nameof(TranspiledMethod.Run)),
                transpiler: new HarmonyMethod(AccessTools.Method(typeof(TranspiledMethod), "Transpiler")));
            try
            {
                Assert.Equal("InvalidOperationException:new", TranspiledMethod.Run());
                Assert.Equal(new[] { "call", "constructor" }, TranspiledMethod.Matched);
            }
            finally
            {
                // Unpatching in finally restores the original Run even when an assertion fails, as
                // the check after it confirms.
                harmony.UnpatchAll(harmony.Id);
            }
            Assert.Equal("ArgumentException:old", TranspiledMethod.Run());

            // Two try/fault blocks in a row: both are taken out, with their markers.
            CodeInstruction Marked(OpCode opcode, ExceptionBlockType block)
            {
                var instruction = new CodeInstruction(opcode);
                instruction.blocks.Add(new ExceptionBlock(block));
                return instruction;
            }
            var twoTries = new List<CodeInstruction>();
            // Each pass adds a try marker, a body nop, a fault marker and an endfinally that
            // closes the block: 8 instructions, plus ret makes 9.
            for (var i = 0; i < 2; i++)
                twoTries.AddRange(new[] { Marked(OpCodes.Nop, ExceptionBlockType.BeginExceptionBlock), new CodeInstruction(OpCodes.Nop),
                    Marked(OpCodes.Nop, ExceptionBlockType.BeginFaultBlock), Marked(OpCodes.Endfinally, ExceptionBlockType.EndExceptionBlock) });
            twoTries.Add(new CodeInstruction(OpCodes.Ret));
            var patched = ((IEnumerable<CodeInstruction>)AccessTools.Method(AccessTools.TypeByName("MoonGlasses.Utils.TranspilerUtils"), "PatchFaultBlocks")
                .Invoke(null, new object[] { twoTries })).ToList();
            // The 9 instructions come back as 5: two per block are removed, and no remaining
            // instruction keeps a block marker.
            Assert.Equal(5, patched.Count);
            Assert.All(patched, instruction => Assert.Empty(instruction.blocks));
        }
    }
}
