/*
 * Reports crashes and performance data to Sentry, adding cached hardware details to every outgoing
 * event and transaction. Init must run first: it configures the SDK, attaches log and config files
 * to the scope, registers both processors, fills SystemInfoCache once and hooks the process-wide
 * unhandled exception events. SystemInfoCache is the shared state: RefreshSystemInfoCacheAsync
 * writes it from thread-pool tasks, and the processors and GetRamGiB read it. WithSpan and
 * TaskWithSpan time a piece of work as a child of the current span, or as a new transaction when
 * there is none.
 */
using AddonFramework;
using AddonFramework.AddonSystem;
using LSCSharpCore.Extensions;
using LSFrameworkUI.Annotations;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using Sentry;
using Sentry.Protocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MoonGlasses
{
    public static class SentryIntegration
    {
        /// <summary>
        /// Stays at this placeholder if the SDK reports no installation id.
        /// </summary>
        public static string SentryInstallationId = "No ID!";

        /// <summary>
        /// Properties stay null until the first refresh assigns them.
        /// </summary>
        public class CachedSystemInfo
        {
            public Dictionary<string, string> CpuInfo { get; set; }
            public Dictionary<string, Dictionary<string, string>> MemoryInfo { get; set; }
            public List<Dictionary<string, string>> GpuInfo { get; set; }
            public Dictionary<string, Dictionary<string, string>> DriveInfo { get; set; }
        }
        
        private static readonly CachedSystemInfo SystemInfoCache = new CachedSystemInfo();
            
        // MB_TOPMOST
        public const MessageBoxOptions TopMost = (MessageBoxOptions)0x40000;
        
        /// <summary>
        /// Held in static properties so the timers stay referenced for as long as the process runs.
        /// </summary>
        [UsedImplicitly] public static System.Threading.Timer SystemInfoRefreshTimer { get; private set; }
        [UsedImplicitly] public static System.Threading.Timer MemoryUsageTimer { get; private set; }

        public static void Init(Addon.Config config)
        {
            SentrySdk.Init(options =>
            {
                options.Dsn = "https://SENTRY_PUBLIC_KEY@sentry.example/8";
                // Read inside the options callback; a null id keeps the previous value.
                SentryInstallationId =
                    options.InstallationId() ?? SentryInstallationId;
                options.Debug = BuildInfo.Debug;
                // A debug build always reports "debug"; otherwise the build environment is mapped,
                // with any unlisted value reported as "unobtainium".
                options.Environment = BuildInfo.Debug ? "debug" : BuildInfo.Env switch
                {
                    BuildEnv.PrivateBeta => "privatebeta",
                    BuildEnv.PublicBeta => "publicbeta",
                    BuildEnv.Release => "release",
                    _ => "unobtainium"
                };
                options.AutoSessionTracking = true;
                // Only non-debug release builds sample half of transactions; every other build
                // traces all of them.
                if (BuildInfo.Env == BuildEnv.Release && !BuildInfo.Debug)
                {
                    options.TracesSampleRate = 0.5;
                }
                else
                {
                    options.TracesSampleRate = 1.0;

                }
                options.Release = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            });
            SentrySdk.ConfigureScope(scope =>
            {
                // Picks the most recently created file whose name starts with "errors"; an empty
                // string means none exists, and then nothing is attached.
                string logFilePath = Directory.GetFiles(AddonManager.ExecutableDirectory, "errors*")
                    .OrderByDescending(File.GetCreationTime)
                    .FirstOrDefault() ?? string.Empty;

                if (logFilePath != string.Empty)
                    scope.AddAttachment(Path.Combine(AddonManager.ExecutableDirectory, logFilePath));
                // These three files are attached whether or not they exist.
                scope.AddAttachment(Path.Combine(AddonManager.LogsDirectory, "harmony.log"));
                scope.AddAttachment(Path.Combine(AddonManager.ConfigDirectory, "AddonFramework.xml"));
                scope.AddAttachment(Path.Combine(AddonManager.ConfigDirectory, "MoonGlasses.xml"));
                
                scope.AddEventProcessor(AddSystemInfoToSentryEvent);
                scope.AddTransactionProcessor(MgSentryTransactionProcessor);
            });
            Addon.Log.Info("Sentry UserID: " + SentryInstallationId);
            
            // Started without awaiting so it runs alongside the setup below; it is waited on at
            // the end of the exception-capture span.
            var systemInfoTask = RefreshSystemInfoCacheAsync();

            // Both timers fire first after five minutes, then every five minutes.
            SystemInfoRefreshTimer = new System.Threading.Timer(async _ => await RefreshSystemInfoCacheAsync(),
                null, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
            
            MemoryUsageTimer = new System.Threading.Timer(async _ => await MemoryUsageTracker.MemoryUsage(),
                null, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
            
            WithSpan("exception-capture", "Configure Exception Capture", () =>
            {
                // Debug and beta builds capture every unhandled exception; release builds capture
                // only when the config enables enhanced capture.
                bool alwaysCapture = BuildInfo.Debug || BuildInfo.Env is BuildEnv.PublicBeta or BuildEnv.PrivateBeta; 

                AppDomain.CurrentDomain.UnhandledException += (_, args) => Wrap(args.ExceptionObject);
                Application.ThreadException += (_, args) => Wrap(args.Exception);
                TaskScheduler.UnobservedTaskException += (_, args) => Wrap(args.Exception);
                
                // The config flag is read when each exception arrives, not at registration;
                // exception objects that are not Exception instances are ignored.
                void Wrap(object e)
                {
                    if (alwaysCapture || config.EnhancedExceptionCapture)
                    {
                        if (e is Exception exception)
                        {
                            SentrySdk.CaptureException(exception);
                        }
                    }
                }

                // Blocks the calling thread until the first cache refresh ends, so events sent
                // after Init carry hardware details.
                Task.WaitAll(systemInfoTask);
            });
        }
        
        /// <summary>
        /// Runs on each outgoing event: hardware extras come from the cache and are null before the
        /// first refresh, except drive info, which falls back to a live query.
        /// </summary>
        private static SentryEvent AddSystemInfoToSentryEvent(SentryEvent @event)
        {
            @event.SetExtra("System:HW:CPU", SystemInfoCache.CpuInfo);
            @event.SetExtra("System:HW:Memory", SystemInfoCache.MemoryInfo);
            @event.SetExtra("System:HW:GPU", SystemInfoCache.GpuInfo);
            
            @event.SetExtra("System:SW:InstallDrive", Path.GetPathRoot(AddonManager.ExecutableDirectory));
            
            @event.SetExtra("System:SW:DriveInfo",SystemInfoCache.DriveInfo ?? SystemInfoUtils.GetDriveInfo());
            
            
            // The CPU tag is set only when the cache has a "Name" entry.
            if (
                SystemInfoCache.CpuInfo != null &&
                SystemInfoCache.CpuInfo.TryGetValue("Name", out string cpuName)
            )
            {
                @event.SetTag("cpu.name", cpuName ?? string.Empty);
            }
            @event.SetTag("system.ram.gb", GetRamGiB());
            
            
            @event.SetTag("session.id", Addon.SessionId.ToString());
            return @event;
        }

        /// <summary>
        /// Adds the same tags as the event processor but none of the hardware extras.
        /// </summary>
        private static SentryTransaction MgSentryTransactionProcessor(SentryTransaction transaction)
        {
            if (
                SystemInfoCache.CpuInfo != null &&
                SystemInfoCache.CpuInfo.TryGetValue("Name", out string cpuName)
            )
            {
                transaction.SetTag("cpu.name", cpuName ?? string.Empty);
            }
            transaction.SetTag("system.ram.gb", GetRamGiB());
            
            transaction.SetTag("session.id", Addon.SessionId.ToString());
            return transaction;
        }
        
        /// <summary>
        /// Sums the "Capacity" values of all memory banks; a missing or unparsable value counts as
        /// 0, so an empty cache gives "0.00 GiB". Example: two banks of 8589934592 bytes give
        /// 17179869184 / 1073741824 = 16, formatted "16.00 GiB" (the separator follows the current
        /// culture).
        /// </summary>
        private static string GetRamGiB()
        {
            long totalBytes = (SystemInfoCache.MemoryInfo?.Values.WhereNotNull() ?? Enumerable.Empty<Dictionary<string, string>>())
                .Select(bank => bank.TryGetValue("Capacity", out string value) ? long.TryParse(value, out long bytes) ? bytes : 0 : 0)
                .Sum();
            return $"{(totalBytes / 1073741824.0):F2} GiB";
        }


        
        /// <summary>
        /// Adapts an Action to the generic overload by returning a dummy 0.
        /// </summary>
        public static void WithSpan(string operation, string description, Action action, ISpan parentSpan = null) =>
            WithSpan(operation, description, () =>
            {
                action();
                return 0;
            }, parentSpan);

        /// <summary>
        /// The span is a child of the given or current span, or a new transaction when there is
        /// none; it is null when the SDK is disabled, which every later step tolerates.
        /// </summary>
        public static TResult WithSpan<TResult>(string operation, string description, Func<TResult> function, ISpan parentSpan = null)
        {
            parentSpan ??= SentrySdk
                .GetSpan(); // we need to request the span at the time the "using" block is called, not when it closes
            ISpan span = parentSpan?.StartChild(operation, description) ??
                         StartTransaction(operation, description);
            try
            {
                return function();
            }
            catch (Exception e)
            {
                // A failure finishes the span with an error status, reports the exception and
                // rethrows it; the finally block then skips the already finished span.
                span?.Finish(SpanStatus.UnknownError);
                SentrySdk.CaptureException(e);
                throw;
            }
            finally
            {
                if (span?.IsFinished == false)
                    span.Finish();
            }
        }
        
        public static Task TaskWithSpan(string operation, string description, Action action, ISpan parentSpan = null) =>
            TaskWithSpan(operation, description, () =>
            {
                action();
                return 0;
            }, parentSpan);

        /// <summary>
        /// The parent span is taken on the calling thread before Task.Run, because the pool thread
        /// may not see the caller's current span.
        /// </summary>
        public static Task<TResult> TaskWithSpan<TResult>(string operation, string description, Func<TResult> function, ISpan parentSpan = null)
        {
            parentSpan ??= SentrySdk.GetSpan();
            return Task.Run(() =>
            {
                ISpan span = parentSpan?.StartChild(operation, description) ??
                             StartTransaction(operation, description);
                try
                {
                    return function();
                }
                finally
                {
                    // The span finishes with the default status even when the function throws; the
                    // exception is not reported here and stays in the returned task.
                    span?.Finish();
                }
            });
        }

        /// <summary>
        /// Runs the four hardware queries at once on the thread pool, each in its own span, then
        /// awaits them in order. If one throws, the assignments after it are skipped, so the
        /// earlier fields hold new values and the later ones keep their old values. The error is
        /// logged as a warning and reported, and the transaction is always finished.
        /// </summary>
        private static async Task RefreshSystemInfoCacheAsync()
        {
            var tx = StartTransaction("system-cache-refresh", "Refresh the system info cache");
            try
            {
                Addon.Log.Debug("Refreshing System Info Cache...");
                // Use the thread pool to execute the info retrieval tasks

                Task<Dictionary<string, string>> cpuInfoTask = TaskWithSpan("get-cpu-info", "Get CPU Info", SystemInfoUtils.GetCpuInfo);
                Task<Dictionary<string, Dictionary<string, string>>> memoryInfoTask = TaskWithSpan("get-memory-info", "Get Memory Info", SystemInfoUtils.GetMemoryInfo);
                Task<List<Dictionary<string, string>>> gpuInfoTask = TaskWithSpan("get-gpu-info", "Get GPU Info", SystemInfoUtils.GetGpuInfo);
                Task<Dictionary<string, Dictionary<string, string>>>
                    // This one will get all available drives in the file system.
                    driveInfoTask = TaskWithSpan("get-drive-info", "Get Drive Info", SystemInfoUtils.GetDriveInfo);

                // Wait for all tasks to complete and update the cache
                SystemInfoCache.CpuInfo = await cpuInfoTask;
                SystemInfoCache.MemoryInfo = await memoryInfoTask;
                SystemInfoCache.GpuInfo = await gpuInfoTask;
                SystemInfoCache.DriveInfo = await driveInfoTask;

                Addon.Log.Debug("System Info Cache Refreshed.");
            }
            catch (Exception ex)
            {
                Addon.Log.Warn("Error refreshing system info cache: " + ex.Message);
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                tx?.Finish();
            }
        }
        
        /// <summary>
        /// Returns null when the SDK is disabled. Otherwise the new transaction is set on the
        /// scope, so later SentrySdk.GetSpan calls return it and further spans become its children.
        /// </summary>
        public static ITransactionTracer StartTransaction(string operation, string name)
        {
            if (!SentrySdk.IsEnabled) return null;
            var transaction = SentrySdk.StartTransaction(name, operation);
            SentrySdk.ConfigureScope(scope => scope.Transaction = transaction);
            return transaction;
        }

        /// <summary>
        /// Returns true unless the user picks Cancel.
        /// </summary>
        public static bool MessageSentryConsentPrivateBeta()
        {
            return MessageBox.Show(
                       "Enabling Sentry analytics is mandatory on a private beta build." +
                       "\n" +
                       "If you select Cancel, the editor will close." +
                       "\n",
                       "Sentry Consent",
                       MessageBoxButtons.OKCancel,
                       MessageBoxIcon.Question,
                       MessageBoxDefaultButton.Button1,
                       TopMost) != DialogResult.Cancel;
        }
        
        /// <summary>
        /// Returns true only when the user picks Yes.
        /// </summary>
        public static bool MessageSentryConsent()
        {
            return MessageBox.Show(
                       "Enable Sentry analytics?" +
                       "\n" +
                       "We use Sentry to collect crash and performance information." +
                       "\n" +
                       "This is optional, but will help us improve MoonGlasses." +
                       "\n\n" +
                       "If you ever decide to enable or disable analytics, update the config in (TOOLKIT)/MoonGlasses/Config/MoonGlasses.xml.",
                       "Sentry Consent",
                       MessageBoxButtons.YesNo,
                       MessageBoxIcon.Question,
                       MessageBoxDefaultButton.Button1,
                       TopMost) == DialogResult.Yes;
        }
    }
}
