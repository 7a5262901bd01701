using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddonFramework.AddonSystem;
using EditorFramework;
using HarmonyLib;

namespace MoonGlasses.Tests
{
    /// <summary>
    /// MoonGlasses as the toolkit joins it in a test run: the addon built and initialized as AddonManager does
    /// (its config seeded with the Sentry choice made, so no consent box waits), a game data folder, and each
    /// patch class applied on its own to the stand-in toolkit (DESIGN.md), then unpatched.
    /// </summary>
    public static class TestSetup
    {
        private static readonly object Lock = new();
        private static Addon addon;

        public static string Root { get; } = Path.Combine(Path.GetTempPath(), "MoonGlasses.Tests");

        public static string GameData { get; } = Path.Combine(Root, "Data");

        public static Addon Addon
        {
            get
            {
                lock (Lock)
                {
                    if (addon != null)
                        return addon;
                    // The config is written before Initialize reads it, so the Sentry choice is
                    // already made and no consent box blocks the run.
                    Directory.CreateDirectory(AddonManager.ConfigDirectory);
                    File.WriteAllText(Path.Combine(AddonManager.ConfigDirectory, "MoonGlasses.xml"),
                        "<Config><EnableSentry>false</EnableSentry></Config>");
                    Directory.CreateDirectory(GameData);
                    FrameworkClass.Instance.Configuration.GameDataPath = GameData;
                    // The constructor is not public, hence nonPublic true.
                    addon = (Addon)Activator.CreateInstance(typeof(Addon), true);
                    addon.Initialize(AddonManager.ConfigDirectory, typeof(Addon).Assembly);
                    return addon;
                }
            }
        }

        public static IDisposable Patch(params Type[] patchClasses)
        {
            // Forces the one-time setup first, so patches always run against an initialized addon
            // with its config and game data path in place.
            _ = Addon;
            // A fresh id per call lets Dispose unpatch only this call's patches and leave other
            // tests' patches alone.
            var harmony = new Harmony("MoonGlasses.Tests." + Guid.NewGuid());
            foreach (var type in patchClasses)
                harmony.CreateClassProcessor(type).Patch();
            return new Unpatch(harmony);
        }

        public static T Service<T>() where T : class, new()
        {
            var service = FrameworkClass.Instance.ServiceManager.GetService<T>();
            if (service == null)
            {
                service = new T();
                FrameworkClass.Instance.ServiceManager.AddService(service);
            }
            return service;
        }

        /// <summary>
        /// Answers the next modal form that opens on this thread (a message box or a dialog), as a user would.
        /// Disposing the result stops waiting.
        /// </summary>
        public static IDisposable AnswerNextDialog(Action<Form> answer)
        {
            var timer = new Timer { Interval = 50 };
            // A WinForms timer ticks through the message loop that ShowDialog pumps, so this fires
            // while the modal call blocks.
            timer.Tick += (_, _) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form == null)
                    return;
                // Stopped before answering so a second tick cannot answer the same form twice.
                timer.Stop();
                timer.Dispose();
                answer(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Clicks the button with this text in a form, as a user would.
        /// </summary>
        public static void Click(Control form, string text)
        {
            // Strips mnemonic ampersands; First throws when no button matches.
            var button = All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private sealed class Unpatch : IDisposable
        {
            private readonly Harmony harmony;

            public Unpatch(Harmony harmony) => this.harmony = harmony;

            public void Dispose() => harmony.UnpatchAll(harmony.Id);
        }
    }
}
