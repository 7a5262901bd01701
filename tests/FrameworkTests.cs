/*
 * These xUnit tests drive the addon framework's startup, addon lifecycle, logger and older plugin
 * API. A collection fixture builds the addon folders, settings, config and an old harmony log. It
 * then initializes the loader module twice, once with SKIP_MOONGLASSES set and once without, and
 * records what it saw while skipped. Tests in the "Framework" collection then check what that
 * startup produced: loaded addons, the rewritten settings, activation, patches and filled config.
 * Parallel runs are disabled for the whole assembly because the tests share process-wide state
 * such as environment variables, Trace listeners and static framework members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AddonFramework;
using AddonFramework.AddonSystem;
using ModFramework;
using LogChannel = AddonFramework.LogChannel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MoonGlasses.Tests
{
    /// <summary>
    /// The toolkit's start, once per run: the addons laid out as the toolkit has them, the framework's module
    /// initialized, the toolkit's first switch made while SKIP_MOONGLASSES is set, then again without it.
    /// </summary>
    public class FrameworkStart
    {
        /// <summary>
        /// Whether the switch set after the skipped initialization reads back as on.
        /// </summary>
        public readonly bool SwitchSetWhileSkipped;
        /// <summary>
        /// Whether any toolkit addon was visible right after the skipped initialization; the tests
        /// expect none.
        /// </summary>
        public readonly bool AddonsLoadedWhileSkipped;
        /// <summary>
        /// Path of a harmony.log seeded with "old log" before any initialization, so a test can
        /// check it was replaced or cleared.
        /// </summary>
        public readonly string OldHarmonyLog;

        /// <summary>
        /// xUnit builds this fixture once for the collection. The addons folder is wiped first,
        /// because leftover addons from an earlier run would change the set of loaded ids.
        /// </summary>
        public FrameworkStart()
        {
            // Prebuilt test addon DLLs sit in a TestAddons folder next to the test assembly.
            var testAddons = Path.Combine(Path.GetDirectoryName(typeof(FrameworkStart).Assembly.Location), "TestAddons");
            if (Directory.Exists(AddonManager.AddonsDirectory))
                Directory.Delete(AddonManager.AddonsDirectory, true);
            // A dot in the name (Bad.Addon/Bad.Addon.dll) is no extension.
            foreach (var name in new[] { "GoodAddon", "OffAddon", "Bad.Addon" })
                Place(Path.Combine(testAddons, name + ".dll"), Path.Combine(AddonManager.AddonsDirectory, name, name + ".dll"));
            // Not in a folder of its own name: skipped.
            Place(Path.Combine(testAddons, "GoodAddon.dll"), Path.Combine(AddonManager.AddonsDirectory, "Stray", "GoodAddon.dll"));
            // Place with a null source only creates the folder. The settings written here disable
            // OffAddon and set LogPath to a folder that does not exist.
            File.WriteAllText(Place(null, AddonManager.SettingsFilePath),
                "<AddonFrameworkSettings><LogPath>/no/such/folder</LogPath><Addons><Addon Enabled=\"false\" Id=\"OffAddon\" /></Addons></AddonFrameworkSettings>");
            // Greeting is given and Retries is marked nil, so the config test can see the missing
            // value filled in and saved back.
            File.WriteAllText(Path.Combine(AddonManager.ConfigDirectory, "GoodAddon.xml"),
                "<Config xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Greeting>hi</Greeting><Retries xsi:nil=\"true\" /></Config>");
            OldHarmonyLog = Place(null, Path.Combine(AddonManager.LogsDirectory, "harmony.log"));
            File.WriteAllText(OldHarmonyLog, "old log");

            // The first initialization runs with SKIP_MOONGLASSES set. The switch and addon checks
            // right after it capture what happens while skipped.
            Environment.SetEnvironmentVariable("SKIP_MOONGLASSES", "true");
            Loader.InitializeModule();
            AppContext.SetSwitch("MoonGlasses.Tests.Skipped", true);
            // TryGetSwitch is false for an unset switch, and "&& on" also requires the value to be
            // true.
            SwitchSetWhileSkipped = AppContext.TryGetSwitch("MoonGlasses.Tests.Skipped", out var on) && on;
            AddonsLoadedWhileSkipped = AddonManager.GetToolkitAddons<IToolkitAddon>().Any();

            // The variable is cleared, the module is initialized again, and a new switch is set;
            // the first test expects addons to be present after this.
            Environment.SetEnvironmentVariable("SKIP_MOONGLASSES", null);
            Loader.InitializeModule();
            AppContext.SetSwitch("MoonGlasses.Tests.Started", true);
        }

        /// <summary>
        /// Creates the destination's folder, copies source over any existing file when one is
        /// given, and returns destination so callers can chain on it.
        /// </summary>
        private static string Place(string source, string destination)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            if (source != null)
                File.Copy(source, destination, true);
            return destination;
        }

        /// <summary>
        /// Single throws when no addon has the id or when more than one does.
        /// </summary>
        public static IToolkitAddon Addon(string id) => AddonManager.GetToolkitAddons<IToolkitAddon>().Single(a => a.AddonId == id);

        /// <summary>
        /// Finds the type in GoodAddon's own assembly and invokes a public static parameterless
        /// method; a missing type or method makes a null dereference throw.
        /// </summary>
        public static object Call(string typeName, string method) =>
            Addon("GoodAddon").GetType().Assembly.GetType(typeName).GetMethod(method).Invoke(null, null);

        public static List<string> Calls => CallsOf("GoodAddon");

        /// <summary>
        /// Reads the static Log field of TestAddons.Calls in the named addon's assembly. Each
        /// assembly's type is looked up separately, so each addon has its own log.
        /// </summary>
        public static List<string> CallsOf(string id) =>
            (List<string>)Addon(id).GetType().Assembly.GetType("TestAddons.Calls").GetField("Log").GetValue(null);
    }

    /// <summary>
    /// Ties FrameworkStart to every class in the "Framework" collection as one shared instance.
    /// </summary>
    [CollectionDefinition("Framework")]
    public class FrameworkCollection : ICollectionFixture<FrameworkStart>
    {
    }

    [Collection("Framework")]
    public class FrameworkTests
    {
        private readonly FrameworkStart start;

        public FrameworkTests(FrameworkStart start) => this.start = start;

        [Fact]
        public void TheFirstSwitchStartsTheManagerUnlessSkipped()
        {
            Assert.True(start.SwitchSetWhileSkipped);
            Assert.False(start.AddonsLoadedWhileSkipped);
            Assert.True(AppContext.TryGetSwitch("MoonGlasses.Tests.Started", out var on) && on);
            Assert.NotEmpty(AddonManager.GetToolkitAddons<IToolkitAddon>());
        }

        [Fact]
        public void InitLaysOutFoldersLoadsAddonsAndWritesSettings()
        {
            Assert.True(Directory.Exists(AddonManager.LogsDirectory));
            // The harmony log variable must point at harmony.log in the logs folder.
            Assert.Equal(Path.Combine(AddonManager.LogsDirectory, "harmony.log"), Environment.GetEnvironmentVariable("HARMONY_LOG_FILE"));
            // Passes if the old log is gone or no longer holds its seeded text.
            Assert.False(File.Exists(start.OldHarmonyLog) && File.ReadAllText(start.OldHarmonyLog).Contains("old log"));
            // The Bad.Addon folder yields the id BadAddon. Three sorted ids with no repeat show
            // the Stray copy of GoodAddon was not loaded.
            Assert.Equal(new[] { "BadAddon", "GoodAddon", "OffAddon" },
                AddonManager.GetToolkitAddons<IToolkitAddon>().Select(a => a.AddonId).OrderBy(x => x));
            var settings = File.ReadAllText(AddonManager.SettingsFilePath);
            // The settings file is rewritten with an enabled entry for GoodAddon, and OffAddon's
            // disabled entry is kept.
            Assert.Contains("<Addon Enabled=\"true\" Id=\"GoodAddon\" />", settings);
            Assert.Contains("<Addon Enabled=\"false\" Id=\"OffAddon\" />", settings);
        }

        [Fact]
        public void DisabledAddonIsNotActivatedAndAFailureDoesNotStopTheRest()
        {
            // OffAddon marks its activation in its own log, BadAddon throws: only GoodAddon's activation shows.
            Assert.Contains("Activate", FrameworkStart.Calls);
            Assert.DoesNotContain("Activate", FrameworkStart.CallsOf("OffAddon"));
            // GoodAddon's patch on Target.Plain is in place even though BadAddon failed.
            Assert.Equal("patched", FrameworkStart.Call("TestAddons.Target", "Plain"));
        }

        [Fact]
        public void DeactivateUnpatchesAndCleansUpRunHooks()
        {
            // GetToolkitAddon for BaseToolkitPlugin must return an IToolkitAddon.
            Assert.IsAssignableFrom<IToolkitAddon>(AddonManager.GetToolkitAddon<BaseToolkitPlugin>());
            // Deactivation must restore Target.Plain and log a Cleanup entry. Reactivating
            // afterwards puts the patched state back for the other tests.
            AddonManager.DeactivateAddons();
            Assert.Equal("plain", FrameworkStart.Call("TestAddons.Target", "Plain"));
            Assert.Contains("Cleanup:", FrameworkStart.Calls);
            AddonManager.ActivateAddons();
            Assert.Equal("patched", FrameworkStart.Call("TestAddons.Target", "Plain"));
        }

        [Fact]
        public void PatchCategoryRunsThatCategorysHooksAndPatches()
        {
            Assert.Contains("Run:", FrameworkStart.Calls);
            // Patching the "Late" category must log Run:Late and patch Target.Late.
            FrameworkStart.Addon("GoodAddon").PatchCategory("Late");
            Assert.Contains("Run:Late", FrameworkStart.Calls);
            Assert.Equal("late patched", FrameworkStart.Call("TestAddons.Target", "Late"));
        }

        [Fact]
        public void AddonConfigFillsMissingPropertiesAndIsSaved()
        {
            var addonType = FrameworkStart.Addon("GoodAddon").GetType();
            // AddonConfig is a static property on the addon's base type, so it is read with a null
            // target.
            var config = addonType.BaseType.GetProperty("AddonConfig").GetValue(null);
            Assert.Equal("hi", config.GetType().GetProperty("Greeting").GetValue(config));
            // Retries was nil in the file and reads 3, and the saved file now holds that 3.
            Assert.Equal(3, config.GetType().GetProperty("Retries").GetValue(config));
            Assert.Contains("<Retries>3</Retries>", File.ReadAllText(Path.Combine(AddonManager.ConfigDirectory, "GoodAddon.xml")));
        }
    }

    public class LoggerTests
    {
        /// <summary>
        /// Keeps only WriteLine messages and ignores Write, so each expected string must be one
        /// whole line.
        /// </summary>
        private class Capture : TraceListener
        {
            public readonly List<string> Lines = new();
            public override void Write(string message) { }
            public override void WriteLine(string message) => Lines.Add(message);
        }

        [Fact]
        public void ChannelFilterDecidesWhatIsWritten()
        {
            var capture = new Capture();
            Trace.Listeners.Add(capture);
            // The filter and the listener list are process-wide, so both are restored in finally.
            var filter = AddonLogger.ChannelFilter;
            try
            {
                AddonLogger.ChannelFilter = LogChannel.Info | LogChannel.Warn | LogChannel.Error;
                var log = new AddonLogger("Test");
                log.Info("shown");
                log.Debug("hidden");
                log.Error("failed");
                // With this filter, Debug is dropped and each line reads "[Channel:Name] message".
                Assert.Equal(new[] { "[Info:Test] shown", "[Error:Test] failed" }, capture.Lines);
            }
            finally
            {
                AddonLogger.ChannelFilter = filter;
                Trace.Listeners.Remove(capture);
            }
        }
    }

    public class OlderApiTests
    {
        public class Settings
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public string Label => Name + Count;
        }

        private class TomlPlugin : BasePlugin
        {
            public TomlPlugin() : base("TomlTest") { }
        }

        [Fact]
        public void BasePluginSavesTomlAndAppliesItBack()
        {
            // A unique temp folder keeps runs apart; it is deleted at the end.
            var dir = Path.Combine(Path.GetTempPath(), "mg-toml-" + Guid.NewGuid());
            var plugin = new TomlPlugin();
            plugin.Initialize(dir);
            plugin.SaveConfig(new Settings { Name = "saved", Count = 3 });
            // The config path is the folder plus the plugin name with a .toml extension.
            Assert.Equal(Path.Combine(dir, "TomlTest.toml"), plugin.ConfigFilePath);

            var live = new Settings { Name = "default", Count = 1 };
            // Applying the loaded config overwrites the live object's defaults with the saved
            // values.
            plugin.LoadAndApplyPluginConfig(live);
            Assert.Equal("saved", live.Name);
            Assert.Equal(3, live.Count);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// NoInlining keeps this test as its own stack frame, which the frame-based check relies
        /// on.
        /// </summary>
        [Fact]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallerInfoNamesTheCallingFrame()
        {
            // Matching on this class's name succeeds, and names that exist nowhere do not match.
            Assert.True(CallerInfo.MatchesAny(2, new[] { nameof(OlderApiTests) }, new string[0]));
            Assert.False(CallerInfo.MatchesAny(2, new[] { "NoSuchClass" }, new[] { "NoSuchMethod" }));
        }
    }
}
