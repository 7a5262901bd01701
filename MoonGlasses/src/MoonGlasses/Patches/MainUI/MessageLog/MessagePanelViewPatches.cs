/*
 * Adds a right-click menu to the message panel's clear button with an item that deletes log and
 * crash dump files. Those files are looked for in the folder of the running executable. The user
 * sees the file count and total size and must confirm before anything is deleted.
 */
using AddonFramework;
using HarmonyLib;
using MoonGlasses.Snag;
using MessagePlugin.MVVM.Views;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using LSCSharpCore.IO;
using LSCSharpCore;

namespace MoonGlasses.Patches.MainUI.MessageLog {
    [HarmonyPatch(typeof(MessagePanelView), nameof(MessagePanelView.InitializeComponent))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class MessagePanelViewPatches {
        public static void Postfix(MessagePanelView __instance) {
            var clearButton = Snag_MessagePanelView.ClearButton(__instance);
            clearButton.ToolTip = "Right-click to clear log files";
            var btnMenu = new ContextMenu();
            var clearLogFilesItem = new MenuItem { Header = "Clear Log Files" };
            clearLogFilesItem.Click += ClearLogFiles;
            btnMenu.Items.Add(clearLogFilesItem);
            clearButton.ContextMenu = btnMenu;
        }

        static void ClearLogFiles(object sender, RoutedEventArgs e) {
            var dir = new DirectoryInfo((Path) Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            Addon.Log.Info($"Clearing log files: {dir.FullName}");
            // Every pattern searches only the top level of that folder. The results are joined
            // into one array, which is used for both the size total and the deletion loop.
            var logFiles = new[] { "CrashDump - *.dmp", "CrashDump - *.dmp.txt" }
                .SelectMany(pattern => dir.GetFiles(pattern))
                .Concat(dir.GetFiles("dialoglog.*.txt"))
                .Concat(dir.GetFiles("crimelog.*.txt"))
                .Concat(dir.GetFiles("errors.*.txt"))
                .Concat(dir.GetFiles("gold.*.log"))
                .Concat(dir.GetFiles("log.*.txt"))
                .Concat(dir.GetFiles("network.*.log"))
                .Concat(dir.GetFiles("osirislog.*.log"))
                .Concat(dir.GetFiles("personallog.*.txt"))
                .Concat(dir.GetFiles("thothlog.*.txt"))
                .ToArray();
            // Bytes are converted to megabytes, then to gigabytes. 1,610,612,736 bytes gives 1536
            // MB, which is shown as "1.50GB". 524,288,000 bytes gives 500 MB, about 0.49 GB, which
            // is shown as "500.00MB".
            double size = (double) logFiles.Sum(file => new FileInfo((Path) file.FullName).Length) / 1024 / 1024;
            var isize = size / 1024;
            var ssize = isize > 1 ? isize.ToString("N2") + "GB" : size.ToString("N2") + "MB";
            // Any answer other than Yes returns without deleting anything.
            if (MessageBox.Show($"Are you sure you want to delete {logFiles.Length} log files [{ssize}]?", "Delete log files", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) {
                return;
            }
            foreach (var file in logFiles) {
                // A file that cannot be deleted is logged at debug level and skipped, so the
                // remaining files are still attempted.
                try {
                    file.Delete();
                } catch(Exception ex) {
                    Addon.Log.Debug($"Failed to delete {file.Name}: {ex.Message}");
                }
            }
        }
    }
}
