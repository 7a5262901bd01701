/*
 * Records a snapshot of this process's memory use as a sampled Sentry transaction. MemoryUsage
 * reads three sources: a lazily built counter collection shared between calls, the process's own
 * memory sizes, and the GC heap total. From these it derives an unmanaged estimate and attaches
 * everything as measurements or extras before finishing the transaction. The nested collection
 * creates one read-only performance counter per key, bound to the instance named after this
 * process, and logs and reports any counter it cannot create. Its TryGetValue lets the caller skip
 * any value whose counter is missing or fails to read.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using AddonFramework;
using Sentry;

namespace MoonGlasses.Utils
{
    public static class MemoryUsageTracker
    {
        /// <summary>
        /// Lazy defers creating the counters until the first MemoryUsage call, and every later call
        /// reuses that same collection. With its default thread-safe mode, only one collection is
        /// built even if calls overlap.
        /// </summary>
        private static readonly Lazy<PerformanceCounterCollection> ClrCounters = new(() => new PerformanceCounterCollection());

        /// <summary>
        /// All the work runs synchronously on the caller's thread. The only await is on an already
        /// completed task, so the returned task is done by the time the call returns.
        /// </summary>
        public static async Task MemoryUsage()
        {
            // Performance Counter-based Measurements (CLR)
            var counters = ClrCounters.Value;

            // OS-Level Measurements (System.Diagnostics)
            using var currentProcess = Process.GetCurrentProcess();

            // Start the transaction
            var transaction = SentrySdk.StartTransaction(
                new TransactionContext("memory-usage", "Memory Usage", isSampled: true)
            );

            // Only a sampled transaction is measured and finished; if the SDK reports it as not
            // sampled, the method returns without recording anything.
            if (transaction.IsSampled == true)
            {
                // Framework-level Totals
                long managedMemory = GC.GetTotalMemory(forceFullCollection: false);

                // Private bytes cover native as well as managed allocations, so subtracting the GC
                // total estimates the rest. For example, 900 MB private with 300 MB managed gives
                // 600 MB, and the estimate is clamped to 0 if the GC total is the larger.
                long privateBytes = currentProcess.PrivateMemorySize64;

                // Derived Insight: Unmanaged Memory Estimate
                long unmanagedEstimate = privateBytes > managedMemory 
                    ? privateBytes - managedMemory 
                    : 0;

                // --- Set Measurements and Extras ---
                // Heap Sizes (Bytes)
                if (counters.TryGetValue("BytesInAllHeaps", out float allHeapBytes))
                    transaction.SetMeasurement("AllHeapsSize", allHeapBytes, MeasurementUnit.Information.Byte);
                if (counters.TryGetValue("Gen0HeapSize", out float gen0Bytes))
                    transaction.SetMeasurement("Gen0HeapSize", gen0Bytes, MeasurementUnit.Information.Byte);
                if (counters.TryGetValue("Gen1HeapSize", out float gen1Bytes))
                    transaction.SetMeasurement("Gen1HeapSize", gen1Bytes, MeasurementUnit.Information.Byte);
                if (counters.TryGetValue("Gen2HeapSize", out float gen2Bytes))
                    transaction.SetMeasurement("Gen2HeapSize", gen2Bytes, MeasurementUnit.Information.Byte);

                // Memory Breakdown (Bytes) - The Essential Metrics
                transaction.SetMeasurement("PrivateBytes", privateBytes, MeasurementUnit.Information.Byte);
                transaction.SetMeasurement("WorkingSet", currentProcess.WorkingSet64, MeasurementUnit.Information.Byte);
                transaction.SetMeasurement("VirtualBytes", currentProcess.VirtualMemorySize64, MeasurementUnit.Information.Byte);

                transaction.SetMeasurement("ManagedMemorySize", managedMemory, MeasurementUnit.Information.Byte);
                transaction.SetMeasurement("UnmanagedMemoryEstimate", unmanagedEstimate, MeasurementUnit.Information.Byte);

                // GC Metrics (Extras)
                if (counters.TryGetValue("TimeInGC", out float timeInGC))
                    transaction.SetExtra("TimeInGC", timeInGC);
                // Collection counts and the GC time share are sent as extras rather than
                // measurements. Like the heap sizes, each one is skipped when its counter is
                // missing or fails to read.
                if (counters.TryGetValue("Gen0Collections", out float gen0))
                    transaction.SetExtra("Gen0Collections", gen0);
                if (counters.TryGetValue("Gen1Collections", out float gen1))
                    transaction.SetExtra("Gen1Collections", gen1);
                if (counters.TryGetValue("Gen2Collections", out float gen2))
                    transaction.SetExtra("Gen2Collections", gen2);

                // Performance/Rate Metrics (Extras)
                if (counters.TryGetValue("AllocatedBytesPerSec", out float allocatedBytesPerSec))
                    transaction.SetExtra("AllocatedMBPerSec", allocatedBytesPerSec / (1024.0 * 1024.0)); // Convert B/s to MB/s

                // Finish and submit the transaction
                transaction.Finish();
                
                // Awaiting a completed task continues at once without yielding.
                await Task.CompletedTask;
            }
        }

        /// <summary>
        /// Owns the counters for MemoryUsage. A key whose counter could not be created is simply
        /// absent from the map, and TryGetValue reports that as false.
        /// </summary>
        private class PerformanceCounterCollection : IDisposable
        {
            /// <summary>
            /// Keyed by the short names that MemoryUsage asks for, not by the system counter names.
            /// The values are declared nullable, and Dispose skips null entries.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<string, PerformanceCounter?> _counters;

            public PerformanceCounterCollection()
            {
                // The process name is used as the counter instance in both categories, so each
                // counter reads the instance with this name.
                string processName = Process.GetCurrentProcess().ProcessName;

                // Map of key to Performance Counter details (Category, Counter Name)
                var counterMap = new[]
                {
                    // Category: .NET CLR Memory
                    new { Key = "BytesInAllHeaps", Category = ".NET CLR Memory", Name = "# Bytes in all Heaps" },
                    new { Key = "TimeInGC", Category = ".NET CLR Memory", Name = "% Time in GC" },
                    new { Key = "Gen0Collections", Category = ".NET CLR Memory", Name = "# Gen 0 Collections" },
                    new { Key = "Gen1Collections", Category = ".NET CLR Memory", Name = "# Gen 1 Collections" },
                    new { Key = "Gen2Collections", Category = ".NET CLR Memory", Name = "# Gen 2 Collections" },
                    new { Key = "Gen0HeapSize", Category = ".NET CLR Memory", Name = "Gen 0 heap size" },
                    new { Key = "Gen1HeapSize", Category = ".NET CLR Memory", Name = "Gen 1 heap size" },
                    new { Key = "Gen2HeapSize", Category = ".NET CLR Memory", Name = "Gen 2 heap size" },
                    new { Key = "AllocatedBytesPerSec", Category = ".NET CLR Memory", Name = "Allocated Bytes/sec" },

                    // Category: Process
                    new { Key = "PrivateBytes", Category = "Process", Name = "Private Bytes" },
                    new { Key = "WorkingSet", Category = "Process", Name = "Working Set" },
                    new { Key = "VirtualBytes", Category = "Process", Name = "Virtual Bytes" },
                };

                // The map is filled here, before any read. A key whose creation threw is left out
                // rather than stored.
                _counters = new System.Collections.Generic.Dictionary<string, PerformanceCounter?>();

                // Initialize all counters for the current process instance
                foreach (var description in counterMap)
                {
                    // Every failure is caught inside TryCreateCounter, so one unavailable counter
                    // or category does not stop the rest from being created.
                    TryCreateCounter(description.Key, description.Category, description.Name, processName);
                }
            }

            private void TryCreateCounter(string key, string category, string name, string instance)
            {
                try
                {
                    // The first entry for a key wins; a repeated key in the map is ignored instead
                    // of overwriting the earlier counter or throwing.
                    if (!_counters.ContainsKey(key))
                    {
                        _counters[key] = new PerformanceCounter(category, name, instance, readOnly: true);
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // Counter missing or access denied
                    Addon.Log.Error(
                        $"Failed to create '{key}' counter (Category: {category}, Counter: {name}, Instance: {instance}): {ex.Message}");
                    // Tagged with area performance-counters at error level, with the full message
                    // as an extra, so these failures can be grouped apart from other reports.
                    SentrySdk.CaptureException(ex, scope =>
                    {
                        scope.SetTag("area", "performance-counters");
                        scope.Level = SentryLevel.Error;
                        scope.SetExtra("Message",
                            $"Failed to create '{key}' counter (Category: {category}, Counter: {name}, Instance: {instance}): {ex.Message}");
                    });
                }
                catch (Exception ex)
                {
                    // Other error
                    Addon.Log.Error(
                        $"Unexpected error creating '{key}' counter (Category: {category}, Counter: {name}, Instance: {instance}): {ex.Message}");
                    // Any other exception is logged and reported without tags, and the key is
                    // likewise left unset.
                    SentrySdk.CaptureException(ex);
                }
            }

            /// <summary>
            /// Returns false with value 0 when the key was never created or when the read throws
            /// InvalidOperationException; any other exception from the read reaches the caller.
            /// </summary>
            public bool TryGetValue(string counterName, out float value)
            {
                value = 0f;
                // Rate counters such as the GC time share and allocations per second need two
                // samples, so the first NextValue on one of them returns 0.
                if (_counters.TryGetValue(counterName, out PerformanceCounter? counter))
                {
                    try
                    {
                        // Read the value directly from the counter object
                        value = counter.NextValue();
                        return true;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // This usually happens if the counter instance disappears mid-read
                        Addon.Log.Error($"Failed to read '{counterName}': {ex.Message}");
                        SentrySdk.CaptureException(ex);
                        return false;
                    }
                }

                // Return false if key was not found/initialized
                return false;
            }

            // Helper method for synchronous value retrieval
            public float GetValue(string counterName)
            {
                // Unlike TryGetValue, this throws KeyNotFoundException for a key that was never
                // created, and it lets read errors escape.
                return _counters[counterName].NextValue();
            }

            /// <summary>
            /// Each counter is closed and disposed. Clearing the map afterwards makes later
            /// TryGetValue calls return false instead of touching disposed counters.
            /// </summary>
            public void Dispose()
            {
                foreach (var counter in _counters.Values)
                {
                    counter?.Close();
                    counter?.Dispose();
                }

                _counters.Clear();
            }
        }
    }
}
