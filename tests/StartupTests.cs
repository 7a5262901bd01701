/*
 * Runs the MoonGlasses addon through the toolkit's startup, consent, publishing and plugin code
 * with xUnit, using TestSetup to apply Harmony patch classes for a scope and to answer the next
 * dialog box. The startup test drives each patching stage in turn and watches Trace output to see
 * what the splash screen shows while addons are patched. The consent and Sentry tests switch
 * Sentry on and off, run Sentry's initialization without a WinForms synchronization context, and
 * put the shared addon back in finally. The remaining tests reach toolkit members through
 * AccessTools reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddonFramework.AddonSystem;
using EditorFramework;
using EoCUI.ProjectSettings.ViewModels;
using Glasses;
using HarmonyLib;
using LSFrameworkPlugin;
using LSToolFramework;
using MoonGlasses.CustomUI.MoonGlassesMiscUI;
using MoonGlasses.Patches;
using Sentry;
using Xunit;

namespace MoonGlasses.Tests
{
    /// <summary>
    /// Tests in the Framework collection run one at a time, since they share the toolkit's static
    /// state.
    /// </summary>
    [Collection("Framework")]
    public class StartupTests
    {
        /// <summary>
        /// Captures the splash's InfoText at the moment each "Started patching category" trace line
        /// is written; Write is ignored because only whole lines are checked.
        /// </summary>
        private class SplashAtPatching : TraceListener
        {
            public SplashScreen Splash;
            public readonly List<string> Seen = new();
            public override void Write(string message) { }

            public override void WriteLine(string message)
            {
                if (message.Contains("Started patching category"))
                    Seen.Add($"{message} | {Splash.InfoText}");
            }
        }

        [Fact]
        public void EachCategoryCallbackPatchesEveryLoadedAddonUnderTheSplashOverride()
        {
            var splash = new SplashScreen();
            var listener = new SplashAtPatching { Splash = splash };
            // Each step runs the toolkit code that fires one category callback, paired with the
            // category name it must report.
            var steps = new (Action run, string category)[]
            {
                (() => FrameworkClass.Instance.Init(IntPtr.Zero), "FrameworkClassInit_0"),
                (() => AccessTools.Method(typeof(GlassesApp), "InitializeServices").Invoke(null, null), "PostInitializeServices_1"),
                (() => FrameworkClass.Instance.SetupMenuBars(), "PreInitPlugins_2"),
                (() => AccessTools.Method(typeof(GlassesApp), "InitBuildCmd").Invoke(null, null), "PostInitPlugins_3"),
                (() => new FrameworkPlugin().Start(), "FrameworkPluginStart_4"),
            };
            // SplashScreenPatches stays applied across all steps so the override text reaches the
            // splash.
            using (TestSetup.Patch(typeof(SplashScreenPatches)))
            {
                splash.Show();
                Trace.Listeners.Add(listener);
                try
                {
                    foreach (var (run, category) in steps)
                    {
                        // Seen is cleared per step so each count covers only that step's category.
                        listener.Seen.Clear();
                        splash.SetInfoText("Loading " + category);
                        // Only the first category goes through the early callback patch; the
                        // others use the late one.
                        var callbacks = category == "FrameworkClassInit_0" ? typeof(CategoryCallbacksEarlyPatch) : typeof(CategoryCallbacksLatePatch);
                        using (TestSetup.Patch(callbacks))
                            run();
                        // One trace line per loaded toolkit addon, each written while the splash
                        // showed the override with the category; afterwards the splash is back to
                        // the text set before the step.
                        Assert.Equal(AddonManager.GetToolkitAddons<IToolkitAddon>().Count(), listener.Seen.Count);
                        Assert.All(listener.Seen, line => Assert.EndsWith(
                            $"Started patching category '{category}'. | Initializing MoonGlasses... ({category})", line));
                        Assert.Equal("Loading " + category, splash.InfoText);
                    }
                }
                finally
                {
                    // Removed in finally so a failing step leaves no listener on the global
                    // Trace.Listeners.
                    Trace.Listeners.Remove(listener);
                    splash.Close();
                }
            }
        }

        [Fact]
        public void AddonAsksSentryConsentOnceAndKeepsTheChoice()
        {
            var dir = Path.Combine(TestSetup.Root, "Consent-" + Guid.NewGuid());
            var asked = 0;
            try
            {
                // With no MoonGlasses.xml yet, Initialize asks once; answering No writes both
                // flags as false and leaves Sentry off.
                using (TestSetup.AnswerNextDialog(box => { asked++; TestSetup.Click(box, "No"); }))
                    NewAddon().Initialize(dir, typeof(Addon).Assembly);
                var config = File.ReadAllText(Path.Combine(dir, "MoonGlasses.xml"));
                Assert.Contains("<EnableSentry>false</EnableSentry>", config);
                Assert.Contains("<EnablePublicPublishing>false</EnablePublicPublishing>", config);
                Assert.False(SentrySdk.IsEnabled);

                // The config now exists, so the dialog handler is not called and the saved choice
                // stands.
                using (TestSetup.AnswerNextDialog(box => { asked++; TestSetup.Click(box, "Yes"); }))
                    NewAddon().Initialize(dir, typeof(Addon).Assembly);
                Assert.Equal(1, asked);
                Assert.False(Addon.AddonConfig.EnableSentry);

                // Deleting the config makes Initialize ask again; Yes turns Sentry on and is
                // written to the new file.
                File.Delete(Path.Combine(dir, "MoonGlasses.xml"));
                using (TestSetup.AnswerNextDialog(box => { asked++; TestSetup.Click(box, "Yes"); }))
                    WithoutWinFormsContext(() => NewAddon().Initialize(dir, typeof(Addon).Assembly));
                Assert.Equal(2, asked);
                Assert.True(SentrySdk.IsEnabled);
                Assert.Contains("<EnableSentry>true</EnableSentry>", File.ReadAllText(Path.Combine(dir, "MoonGlasses.xml")));
            }
            finally
            {
                // Closing Sentry and initializing the shared TestSetup.Addon from the framework's
                // config directory puts later tests back on the usual config.
                SentrySdk.Close();
                TestSetup.Addon.Initialize(AddonManager.ConfigDirectory, typeof(Addon).Assembly);
            }
        }

        /// <summary>
        /// Passing true lets Activator use a non-public constructor, giving a fresh Addon on each
        /// call instead of the shared one.
        /// </summary>
        private static Addon NewAddon() => (Addon)Activator.CreateInstance(typeof(Addon), true);

        /// <summary>
        /// SentryIntegration.Init waits for its system-info task, whose awaits resume on the caller's context. On Windows
        /// the consent box is native; Mono's is a WinForms form, which would install a WinForms context on this thread
        /// and leave those awaits waiting for a message loop that the wait blocks. Run such code as on Windows.
        /// </summary>
        private static void WithoutWinFormsContext(Action action)
        {
            // The current context and AutoInstall are both saved and restored in finally, so the
            // calling thread keeps its own context afterwards.
            var context = SynchronizationContext.Current;
            var autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
            SynchronizationContext.SetSynchronizationContext(null);
            // With AutoInstall off, creating the WinForms box does not put a
            // WindowsFormsSynchronizationContext back on the thread.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            try
            {
                action();
            }
            finally
            {
                WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void SplashInfoTextOverrideIsRestoredToTheToolkitsLastText()
        {
            var splash = new SplashScreen();
            using (TestSetup.Patch(typeof(SplashScreenPatches)))
            {
                splash.Show();
                // The toolkit's own text, which the override hides and then gives back.
                splash.SetInfoText("Loading plugins...");
                SplashScreenPatches.SetInfoTextOverride("Initializing MoonGlasses...");
                Assert.Equal("Initializing MoonGlasses...", splash.InfoText);
                SplashScreenPatches.ClearInfoTextOverride();
                Assert.Equal("Loading plugins...", splash.InfoText);

                // Once the splash is closed, a new override has no effect and InfoText keeps the
                // last text.
                splash.Close();
                SplashScreenPatches.SetInfoTextOverride("after close");
                Assert.Equal("Loading plugins...", splash.InfoText);
            }
        }

        [Fact]
        public void PublishingIsRefusedWhileDisabledAndAsksFirstWhenEnabled()
        {
            var publish = AccessTools.Method(typeof(ProjectSettingsPublishingViewModel), "PublishHandler");
            // Reading TestSetup.Addon makes sure the addon is initialized, so AddonConfig is the
            // shared config.
            _ = TestSetup.Addon;
            var config = Addon.AddonConfig;
            using (TestSetup.Patch(typeof(ProjectPublishToModIoPatches.ProjectSettingsPublishingViewModelPatch)))
            {
                try
                {
                    var refused = new ProjectSettingsPublishingViewModel();
                    // With EnablePublicPublishing false, the handler returns without publishing.
                    publish.Invoke(refused, null);
                    Assert.False(refused.IsPublished);

                    // Once enabled, publishing asks first: Cancel leaves the model unpublished and
                    // OK publishes it.
                    config.EnablePublicPublishing = true;
                    var cancelled = new ProjectSettingsPublishingViewModel();
                    using (TestSetup.AnswerNextDialog(box => TestSetup.Click(box, "Cancel")))
                        publish.Invoke(cancelled, null);
                    Assert.False(cancelled.IsPublished);

                    var accepted = new ProjectSettingsPublishingViewModel();
                    using (TestSetup.AnswerNextDialog(box => TestSetup.Click(box, "OK")))
                        publish.Invoke(accepted, null);
                    Assert.True(accepted.IsPublished);
                }
                finally
                {
                    // Reset in finally so other tests see publishing disabled again.
                    config.EnablePublicPublishing = false;
                }
            }
        }

        [Fact]
        public void MiscPluginIsRegisteredThroughThePluginService()
        {
            var plugins = TestSetup.Service<PluginService>();
            // Run is reached by reflection; afterwards the PluginService returns the very
            // MoonGlassesMiscPlugin.Instance.
            AccessTools.Method(typeof(EnableMoonGlassesMisc), "Run").Invoke(null, null);
            Assert.Same(MoonGlassesMiscPlugin.Instance, plugins.GetPlugin<MoonGlassesMiscPlugin>());
        }

        [Fact]
        public void SpansAndTransactionsRunWithSentryOffAndOn()
        {
            // Before Init, StartTransaction gives null, while WithSpan still runs the function,
            // returns its value and lets its exception through.
            Assert.Null(SentryIntegration.StartTransaction("off", "test"));
            Assert.Equal(42, SentryIntegration.WithSpan("off", "no sentry", () => 42));
            Assert.Throws<InvalidOperationException>(() =>
                SentryIntegration.WithSpan<int>("off", "fails", () => throw new InvalidOperationException()));

            try
            {
                // Init waits on work that would otherwise need a WinForms message loop, hence
                // WithoutWinFormsContext.
                WithoutWinFormsContext(() => SentryIntegration.Init(Addon.AddonConfig));
                Assert.True(SentrySdk.IsEnabled);
                var transaction = SentryIntegration.StartTransaction("on", "test");
                Assert.NotNull(transaction);
                // WithSpan inside the started transaction adds exactly one child span to it.
                SentryIntegration.WithSpan("child", "inside the transaction", () => { });
                Assert.Single(transaction.Spans);
                // TaskWithSpan runs the function on the thread pool; Result waits for its value,
                // 7.
                var onPool = SentryIntegration.TaskWithSpan("task", "on the thread pool", () => 7);
                Assert.Equal(7, onPool.Result);
                transaction.Finish();
            }
            finally
            {
                // Closing in finally leaves Sentry off for the next test even if an assertion
                // fails.
                SentrySdk.Close();
            }
        }
    }
}
