/*
 * Rewrites MResource.MoveToMod so its body only forwards the resource and the target module to
 * ResourceMoveToModImpl. That method builds the new file and package paths by swapping the current
 * mod folder for the module's folder. It refuses when the file already exists or when the
 * destination package holds a same-typed resource with the same name. If the destination package
 * is missing, it creates it. Only after these checks does it move the resource between packages
 * and update its package name, file name and mod folder, both in the managed object and in the
 * native resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EditorFramework;
using EditorFramework.Extensions;
using HarmonyLib;
using LSCSharpCore;
using LSCSharpCore.IO;
using LSFrameworkPlugin;
using MoonGlasses.Native;

namespace MoonGlasses.Patches
{
    [HarmonyPatch]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    internal class MoveToModPatches
    {
        /// <summary>
        /// Gives a writable reference to the private managed copy of the mod folder name.
        /// </summary>
        static AccessTools.FieldRef<MResource, string> MResource_m_ModFolderName = AccessTools.FieldRefAccess<MResource, string>("m_ModFolderName");

        /// <summary>
        /// The native setter is bound by its decorated export name in GameEngine.dll. It takes a
        /// resource pointer and a fixed-string pointer.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "?SetModName@Resource@ls@@QEAAXAEBVFixedString@2@@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void LsResource_SetModName(ls.Resource* res, LsFixedString* name);

        [HarmonyPatch(typeof(MResource), nameof(MResource.MoveToMod))]
        [HarmonyTranspiler]
        static IEnumerable<CodeInstruction> MoveToModTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            // None of the incoming instructions are yielded, so nothing from the original body
            // remains.
            yield return CodeInstruction.LoadArgument(0); // &this
            yield return CodeInstruction.LoadArgument(1); // module
            // The lambda only names the target method for CodeInstruction.Call; its null arguments
            // are never used.
            yield return CodeInstruction.Call(() => ResourceMoveToModImpl(null, null));
        }

        static bool ResourceMoveToModImpl(MResource resource, MModule newModule)
        {
            // This mod name is the folder that ReplaceFolder swaps for newModule.Folder in both
            // the file path and the package path.
            var oldModName = new Path(resource.FileName).GetModName();

            var newPath = LevelHelpers.ReplaceFolder(resource.FileName, oldModName, newModule.Folder);
            // Checked before any package changes, so a clash leaves the resource and both packages
            // untouched.
            if (File.Exists((Path)newPath))
            {
                MacrosHelper.MessageService.PostErrorMessage($"Cannot move resource {resource.Name} ({resource.GUID}) to destination mod because it already exists in that mod: {newPath}");
                return false;
            }

            var oldContainer = ResourceManager.Instance.ResourceBank.GetPackage(resource.PackageName);
            var newPackagePath = LevelHelpers.ReplaceFolder(oldContainer.GetPath(), oldModName, newModule.Folder);
            // Both sides are normalised to forward slashes, so mixed separators alone do not trip
            // the assertion.
            EditorFramework.Common.AssertionManager.Assert(newPackagePath.Replace('\\', '/').StartsWith(newModule.DataPath.ToString().Replace('\\', '/')),
                "Trying to move resource to a mod but the path is malformed!");

            var newContainerName = ResourceBank.GetPackageFullName(newPackagePath);
            var newContainer = ResourceManager.Instance.ResourceBank.GetPackage(newContainerName);

            if (newContainer == null)
            {
                var parent = Path.GetDirectoryName(newPackagePath);
                // The package is created under the parent directory of its path. If creation
                // fails, newContainer stays null and the check below reports it.
                if (ResourceManager.Instance.ResourceBank.CreateSpoofablePackage(parent, Path.GetFileName(newContainerName), newModule.IsStandardModule))
                {
                    newContainer = ResourceManager.Instance.ResourceBank.GetPackage(newContainerName);
                }
            }
            else if (newContainer.GetResources().Any(r => r.CompareResourceType(resource) && r.Name == resource.Name))
            {
                // Reached only when the destination package already exists and holds a resource of
                // the same type and name.
                MacrosHelper.MessageService.PostErrorMessage($"A resource with name '{resource.Name}' already exists in destination package '{newContainerName}'.");
                return false;
            }

            if (newContainer == null)
            {
                MacrosHelper.MessageService.PostErrorMessage("Failed to create new destination package " + newContainerName);
                return false;
            }

            // The package membership changes first; then the name fields are updated to the
            // container that now holds the resource.
            oldContainer.RemoveResource(resource);
            newContainer.AddResource(resource);

            resource.PackageName = newContainer.Name;
            resource.FileName = newPath;

            ResourceSetModFolderName(resource, newModule.Folder);
            return true;
        }

        /// <summary>
        /// Keeps the managed field and the native resource's mod name in step. The temporary fixed
        /// string is disposed in the finally block even if the native call throws.
        /// </summary>
        static unsafe void ResourceSetModFolderName(MResource resource, string folderName)
        {
            MResource_m_ModFolderName(resource) = folderName;

            LsFixedString lsFolderName = LsFixedString.FromString(folderName);

            try
            {
                LsResource_SetModName(resource.GetResource(), &lsFolderName);
            }
            finally
            {
                lsFolderName.Dispose();
            }
        }
    }
}
