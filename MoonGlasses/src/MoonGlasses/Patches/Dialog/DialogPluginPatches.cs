/*
 * Opens dialogs that exist only inside a packed archive, which the normal editor path would not
 * handle. Dialogs found on disk, or not in the archive, go to the original method. Archive-only
 * dialogs are forced read-only and shown in an editor that already holds them or in a new one; the
 * prefix then returns false so the original method is skipped.
 */
using DialogPluginUI;
using HarmonyLib;
using LSCSharpCore;
using LSCSharpCore.IO;
using LSDialogPlugin;
using LSFrameworkPlugin;
using MoonGlasses.Snag;

namespace MoonGlasses.Patches.Dialog {
    [HarmonyPatch(typeof(DialogPlugin))]
    [HarmonyPatchCategory("PostInitPlugins_3")]
    public class DialogPluginPatches {
        // boot a new dialog editor in case a dialog can only be found in a .pak file
        [HarmonyPrefix]
        [HarmonyPatch(nameof(DialogPlugin.CreateOrSwitchToDialogEditor), typeof(string), typeof(bool))]
        public static bool CreateOrSwitchToDialogEditor_Prefix(DialogPlugin __instance, string dialogPath, ref bool asReadonly) {
            // The path is normalised before any check, so "Dialogs/Foo " becomes
            // "Dialogs/Foo.lsj".
            dialogPath = dialogPath.Trim();
            if (!dialogPath.EndsWith(".lsj")) {
                dialogPath += ".lsj";
            }
            // Returning true lets the original method run unchanged.
            if (File.Exists((Path) dialogPath) || !LSFileSystem.DoesEntryExistInPackedFile((Path) dialogPath)) {
                return true;
            }
            asReadonly = true;
            // Both sides are upper-cased and use backslashes, so "Dialogs/Foo.lsj" and
            // "dialogs\foo.lsj" both compare as "DIALOGS\FOO.LSJ". Editors with no active dialog
            // never match.
            var searchFilePath = dialogPath.ToUpper().Replace("/", "\\");
            var dialogEditor = Snag_DialogPlugin.m_DialogInstances(__instance).Find(f => f.ActiveDialog?.FilePath.ToUpper().Replace("/", "\\") == searchFilePath);
            if(dialogEditor is not null) {
                dialogEditor.BringToFront();
                dialogEditor.Activate();
                return false;
            }
            // No open editor holds this dialog, so it is loaded read-only from the archive into a
            // new editor.
            var dialog = __instance.GetDialogPluginInterface().CreateDialogInstanceFrom(dialogPath, asReadonly);
            var editor = Snag_DialogPlugin.CreateDialogEditorInstance(__instance, false);
            editor.OpenDialog(dialog);
            editor.BringToFront();
            editor.Activate();
            return false;
        }
    }
}
