/*
 * Calls three static methods of ModDataMover by reflection, with typed wrappers for the arguments
 * and results. Each wrapper unwraps the Payload box to its Inner object before the call and casts
 * the object returned by Invoke to the expected type. The MethodInfos are cached once, below
 * InnerType, which they depend on. PostMoveData takes a list of the same type MoveData returns, so
 * MoveData's result can be passed straight on, along with the same version-control object and
 * changelist.
 */
using LSCSharpCore;
using LSFrameworkPlugin;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using EditorFramework.VersionControl;
using EditorFramework.VersionControl.DTO;

#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "ModUtilities, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" :: "ModUtilities.Utilities.ModDataMover" ("ModUtilities", "ModUtilities.Utilities.ModDataMover")
    /// </summary>
    public static class Snag_ModDataMover
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("ModUtilities, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ModUtilities.Utilities.ModDataMover");
        public static System.Reflection.MethodInfo MethodInfo_GetAffectedFiles = HarmonyLib.AccessToolsExtensions.Method(Snag_ModDataMover.InnerType, "GetAffectedFiles", null, null);
        public static System.Reflection.MethodInfo MethodInfo_MoveData = HarmonyLib.AccessToolsExtensions.Method(Snag_ModDataMover.InnerType, "MoveData", null, null);
        public static System.Reflection.MethodInfo MethodInfo_PostMoveData = HarmonyLib.AccessToolsExtensions.Method(Snag_ModDataMover.InnerType, "PostMoveData", null, null);
        public class ModDataMover : SnagBox<Snag_ModDataMover.ModDataMover>
        {
            public override System.Type BoxedType { get { return Snag_ModDataMover.InnerType; } }
            public static System.Collections.Generic.IList<LSCSharpCore.Path> GetAffectedFiles(Snag_Payload.Payload payload, LSFrameworkPlugin.MModule module)
            {
                // Invoke is given a null target because the method is static. Only two arguments
                // are passed, so a reflected method with a different parameter count would make
                // Invoke throw.
                return (System.Collections.Generic.IList<LSCSharpCore.Path>)(Snag_ModDataMover.MethodInfo_GetAffectedFiles.Invoke(null, new object[] { payload.Inner, module }));
            }
            public static System.Collections.Generic.List<System.Tuple<LSCSharpCore.Path, LSCSharpCore.Path>> MoveData(System.Threading.CancellationToken token, Snag_Payload.Payload payload, LSFrameworkPlugin.MModule module, EditorFramework.VersionControl.IVersionControl vc, EditorFramework.VersionControl.Changelist cl, System.Collections.Generic.List<System.ValueTuple<string, string>> failedMoves)
            {
                // failedMoves goes into the argument array as the caller's own list object, so
                // whatever the reflected method adds to it is visible to the caller after the
                // call.
                return (System.Collections.Generic.List<System.Tuple<LSCSharpCore.Path, LSCSharpCore.Path>>)(Snag_ModDataMover.MethodInfo_MoveData.Invoke(null, new object[] { token, payload.Inner, module, vc, cl, failedMoves }));
            }
            public static void PostMoveData(System.Threading.CancellationToken token, Snag_Payload.Payload payload, LSFrameworkPlugin.MModule module, System.Collections.Generic.List<System.Tuple<LSCSharpCore.Path, LSCSharpCore.Path>> movedFiles, EditorFramework.VersionControl.IVersionControl vc, EditorFramework.VersionControl.Changelist cl)
            {
                Snag_ModDataMover.MethodInfo_PostMoveData.Invoke(null, new object[] { token, payload.Inner, module, movedFiles, vc, cl });
            }
        }
    }
}
