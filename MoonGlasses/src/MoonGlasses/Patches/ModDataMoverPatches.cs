/*
 * When the UseP4 setting is off, this prefix replaces the mod utilities' move-data-to-mod routine.
 * It reaches the internal Payload, ModDataMover and view-model members by name through reflection.
 * The work runs on a background task in this order: collect the affected files, store their count
 * on the view model, prepare them for save, invoke MoveData, and, if anything moved, move the
 * files on disk and invoke PostMoveData. Every exit ends by calling the continuation on the
 * payload's dispatcher. It passes true only when all steps succeed, and false on a prepare
 * failure, on failed elements or on an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EditorFramework;
using EditorFramework.IO;
using EditorFramework.VersionControl;
using HarmonyLib;
using LSCSharpCore;
using LSFrameworkPlugin;
using ModUtilities;
using VCPlugin;

namespace MoonGlasses.Patches
{
    [HarmonyPatch]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    public static class ModDataMoverPatches
    {
        /// <summary>
        /// Every type below is looked up by its full name in this assembly, so each lookup depends
        /// on that exact name.
        /// </summary>
        private static readonly System.Reflection.Assembly ModUtilsAssembly = System.Reflection.Assembly.GetAssembly(typeof(ModUtilitiesPlugin));

        private static readonly Type TPayload = ModUtilsAssembly.GetType("ModUtilities.Utilities.Payload");
        private static readonly FieldInfo Payload_Dispatcher = AccessTools.Field(TPayload, "Dispatcher");
        private static readonly FieldInfo Payload_VM = AccessTools.Field(TPayload, "VM");

        private static readonly Type TModDataMover = ModUtilsAssembly.GetType("ModUtilities.Utilities.ModDataMover");
        private static readonly MethodInfo ModDataMover_GetAffectedFiles = AccessTools.DeclaredMethod(TModDataMover, "GetAffectedFiles");
        private static readonly MethodInfo ModDataMover_MoveData = AccessTools.DeclaredMethod(TModDataMover, "MoveData");
        private static readonly MethodInfo ModDataMover_PostMoveData = AccessTools.DeclaredMethod(TModDataMover, "PostMoveData");

        private static readonly Type TModDataMoverVM = ModUtilsAssembly.GetType("ModUtilities.MVVM.ViewModels.ModDataMoverVM");
        private static readonly PropertyInfo ModDataMoverVM_MovingDataCount = AccessTools.Property(TModDataMoverVM, "MovingDataCount");
        private static readonly PropertyInfo ModDataMoverVM_IsMovingData = AccessTools.Property(TModDataMoverVM, "IsMovingData");

        /// <summary>
        /// Queues the action on the Dispatcher held in the payload without waiting. View-model
        /// writes and the continuation then run on that dispatcher's thread, not on the worker
        /// task.
        /// </summary>
        private static void payloadDispatch(object payload, System.Action action)
        {
            ((System.Windows.Threading.Dispatcher)Payload_Dispatcher.GetValue(payload)).InvokeAsync(action);
        }

        [HarmonyPatch]
        static class MoveDataToMod
        {
            [HarmonyTargetMethod]
            static MethodBase TargetMethod() => AccessTools.DeclaredMethod(TModDataMover, "MoveDataToMod");

            [HarmonyPrefix]
            static bool Prefix(object payload, MModule module, Action<object, bool> continuation)
            {
                // Returning true lets the original method run unchanged, so only the non-UseP4
                // path is replaced.
                if (FrameworkClass.Instance.Configuration.UseP4)
                {
                    return true; // Use default move logic
                }

                var token = default(CancellationToken);

                // Built on the calling thread before the task starts, then passed to both MoveData
                // and PostMoveData.
                IVersionControl vc = MacrosHelper.GetPlugin<VersionControlPlugin>().BuildVersionControl();

                Task.Run(() =>
                {
                    // Both reflected methods are static, so they are invoked with a null target.
                    var affectedFiles = ModDataMover_GetAffectedFiles.Invoke(null, [payload, module]) as List<Path>;
                    ModDataMoverVM_MovingDataCount.SetValue(Payload_VM.GetValue(payload), affectedFiles.Count);

                    // Force check out the necessary files
                    if (FileAccess.Instance.PrepareForSave(affectedFiles, true).ToList().Count != affectedFiles.Count)
                    {
                        // Reached when PrepareForSave returns fewer paths than requested, for
                        // example 3 of 5. The move stops before any data changes and reports
                        // false.
                        payloadDispatch(payload, () =>
                        {
                            continuation(payload, false);
                        });
                        return;
                    }

                    token.ThrowIfCancellationRequested();

                    // Kept in a variable because MoveData fills the last slot. Reflection writes
                    // by-reference arguments back into the array, so the failures are read from
                    // parameters[5] after the call.
                    object[] parameters = [token, payload, module, vc, Changelist.InvalidChangelist, null];
                    var movedFiles = ModDataMover_MoveData.Invoke(null, parameters) as List<Tuple<Path, Path>>;
                    var failedFiles = parameters[5] as List<(string file, string reason)>;
                    // A single failed element aborts the whole move, and no file is moved on disk.
                    if (failedFiles.Count > 0)
                    {
                        MacrosHelper.MessageService.PostErrorMessage($"Failed to move {failedFiles.Count} elements to destination mod. Aborting move. Failed files:\n   {failedFiles.Join(null, "   \n")}\n");
                        payloadDispatch(payload, () =>
                        {
                            continuation(payload, false);
                        });
                        return;
                    }

                    token.ThrowIfCancellationRequested();

                    if (movedFiles.Count > 0)
                    {
                        // Tuple compares by value, so Distinct drops repeated (source,
                        // destination) pairs. Each file is then moved once and passed once to
                        // PostMoveData.
                        var actualMoves = movedFiles.Distinct().ToList();

                        FileAccess.Instance.MoveFiles(actualMoves);

                        ModDataMover_PostMoveData.Invoke(null, [token, payload, module, actualMoves, vc, Changelist.InvalidChangelist]);
                    }

                    // On the dispatcher, this clears the moving flag and saves resources and
                    // templates before the continuation is told the move succeeded.
                    payloadDispatch(payload, () =>
                    {
                        ModDataMoverVM_IsMovingData.SetValue(Payload_VM.GetValue(payload), false);
                        ResourceManager.Instance.Save();
                        FrameworkPlugin.TemplateManager.Save();
                        continuation(payload, true);
                    });
                }, token).ContinueWith(task =>
                {
                    // Runs only if the task faults, for example when a reflected call throws.
                    // task.Exception wraps the error, and the continuation still receives false.
                    MacrosHelper.MessageService.PostErrorMessage($"Failed to move data to destination mod. Aborting move.\n{task.Exception}");
                    payloadDispatch(payload, () =>
                    {
                        continuation(payload, false);
                    });
                }, TaskContinuationOptions.OnlyOnFaulted);

                // Returning false skips the original method, so the caller learns the outcome only
                // through the continuation.
                return false;
            }
        }

        [HarmonyPatch]
        static class TModDataMoverVMCtor
        {
            [HarmonyTargetMethod]
            static MethodBase TargetMethod() => AccessTools.DeclaredConstructor(TModDataMoverVM);

            [HarmonyPostfix]
            static void Postfix(object __instance)
            {
            }
        }
    }
}
