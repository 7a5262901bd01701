using LSDialogPlugin;
using LSFrameworkPlugin;
using MoonGlasses.Snag;
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using HarmonyLib;
using MoonGlasses.Patches.Dialog.DialogEditor;

namespace MoonGlasses.Patches.Dialog {
    [HarmonyPatch(typeof(MTaggedTextLine), "Text", MethodType.Setter)]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    /// <summary>
    /// Allows custom text entry that looks like <CustomDialog>LocaHandle|Dial:;1:1:1:1</>
    /// will translate a dialog to target language with Dial:;1:1:1:1 as input.
    /// </summary>
    public static class MTaggedTextLinePatches
    {
        [HarmonyPostfix]
        public static void Postfix(MTaggedTextLine __instance)
        {
            var text = __instance.Text;
            // This runs after every Text assignment. Text with the prefix has everything after the
            // prefix used verbatim as the handle, with version 1. Other text leaves the handle
            // untouched.
            if (text.StartsWith(MTextLinePatches.CustomDialogPrefix))
            {


                var customHandle = text.Substring(MTextLinePatches.CustomDialogPrefix.Length);



                __instance.m_TranslatedString().Handle = new MTranslatedStringHandle(customHandle,1);
            }
        }
    }
}
