using System;
using System.Reflection;
using AddonFramework;

namespace MoonGlasses
{
    public class Addon : BaseToolkitAddon<Addon, Addon.Config>
    {
        /// <summary>
        /// Generated once per process, so each run has a different value.
        /// </summary>
        public static readonly Guid SessionId = Guid.NewGuid();

        public class Config
        {
            public bool EnableLoadingSaves { get; set; }
            public bool EnableWipTextInTemplates { get; set; }
            public bool EnablePublicPublishing { get; set; }
            public bool EnhancedExceptionCapture { get; set; }

            /// <summary>
            /// The Sentry analytics choice; empty until the user is asked.
            /// </summary>
            public bool? EnableSentry { get; set; }
        }

        private Addon() : base("MoonGlasses")
        {
        }

        public static string GetVersionString() => $"MoonGlasses v{typeof(Addon).Assembly.GetName().Version}";

        public override void Initialize(string configDirectory, Assembly assembly)
        {
            base.Initialize(configDirectory, assembly);
            // Null means the user has not been asked yet. The answer is saved, so the prompt
            // appears only once.
            if (AddonConfig.EnableSentry == null)
            {
                if (BuildInfo.Env == BuildEnv.PrivateBeta)
                {
                    // In private beta, declining consent exits the application, and accepting
                    // always turns EnableSentry on.
                    if (!SentryIntegration.MessageSentryConsentPrivateBeta())
                        Environment.Exit(0);
                    AddonConfig.EnableSentry = true;
                }
                else
                {
                    AddonConfig.EnableSentry = SentryIntegration.MessageSentryConsent();
                }
                SaveConfig(AddonConfig);
            }

            // Compared with true because the property is nullable.
            if (AddonConfig.EnableSentry == true)
                SentryIntegration.Init(AddonConfig);
        }
    }
}
