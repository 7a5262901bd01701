/*
 * Harmony postfixes on LocalLocalizationService that give translatable strings new handles after
 * dialog, journal and flag localization. Each postfix reads the service's private
 * LocalLocalizationContext. It updates the strings that LocalizationHelpers.GetShouldUpdate
 * accepts by deriving a versioned handle, storing the content under it and writing the returned
 * handle back. It then serializes the context's translations. The dialog path also depends on
 * Snag_DialogLocalization.ResolveDuplicates and rewrites whole tagged texts. A separate postfix
 * copies a string handle to the clipboard.
 */
using AddonFramework.Extensions;
using EoCPlugin;
using HarmonyLib;
using LocaService;
using LocaService.Local;
using LSDialogPlugin;
using LSFrameworkPlugin;
using LSFrameworkPluginCSharp.FrameworkPlugin.TranslatedStrings;
using MoonGlasses.Snag;
using System.Windows;

namespace MoonGlasses.Patches.Dialog.Localization;

/// <summary>
/// Patches the <see cref="LocalLocalizationService"/> class.
/// </summary>
[HarmonyPatch(typeof(LocalLocalizationService))]
[HarmonyPatchCategory("FrameworkClassInit_0")]
public static class LocalLocalizationServicePatches
{
    /// <summary>
    /// Fix for translating dialogs.
    /// </summary>
    [HarmonyPatch("LSDialogPlugin.IDialogLocalizationService.LocalizeDialogAsync")]
    [HarmonyPostfix]
    public static void LocalizeDialogAsync_Postfix(LocalLocalizationService __instance, MDialog dialog)
    {
        var ctx = GetLocalizationContext(__instance);

        var nodes = new List<MDialogNode>();
        dialog.GetNodes(nodes);

        // Flattens every tagged node into (node, text, line) triples. Nodes whose properties are
        // not MBaseTaggedNodeProperties yield nothing.
        var taggedNodes = nodes
            .OfType<MBaseTaggedNode>()
            .SelectMany(EnumerateLines)
            .ToList();

        var updatableLines = taggedNodes
            .Where(pair => LocalizationHelpers.GetShouldUpdate(pair.Line.TranslatedString))
            .ToList();

        // The AdvantageReason of roll nodes is a separate translated string, so it is collected
        // apart from the text lines.
        var updatableRollNodes = nodes
            .Select(node => node.Properties)
            .OfType<MActiveRollNodeProperties>()
            .Where(rollNode => LocalizationHelpers.GetShouldUpdate(rollNode.AdvantageReason))
            .ToList();

        // If this returns false, no lines or roll reasons are updated, but translations are still
        // serialized below.
        if (Snag_DialogLocalization.ResolveDuplicates(updatableLines))
        {
            // DistinctBy keeps one entry per MTaggedText, so a text with two updatable lines is
            // processed once. Grouping by node lets each node's properties be reassigned once.
            var nodeTexts = updatableLines
                .DistinctBy(i => i.Text)
                .GroupBy(pair => pair.Node, pair => pair.Text);

            // This lookup covers all tagged lines, not only updatable ones. Every line of a chosen
            // text therefore gets a new handle, including lines GetShouldUpdate rejected.
            var textLines = taggedNodes.ToLookup(pair => pair.Text, pair => pair.Line);

            foreach (var nodeText in nodeTexts)
            {
                var props = (MBaseTaggedNodeProperties)((MDialogNode)nodeText.Key).Properties;

                foreach (var text in nodeText)
                {
                    var updated = new List<MTaggedTextLine>(textLines[text]);
                    foreach (var line in updated)
                    {
                        DoUpdateUnchecked(ctx, line.TranslatedString);
                        line.IsSmallChange = false; //Make sure to unset this if it's somehow set.
                    }
                    // The updated copy replaces the text's line list.
                    text.TextLines = updated;
                }
                
                // A copy of the node's tagged texts is set back through SetTaggedTextsNoNotify.
                var taggedTexts = new List<MTaggedText>();
                taggedTexts.AddRange(props.TaggedTexts);
                props.SetTaggedTextsNoNotify(taggedTexts);
            }

            foreach (var rollNode in updatableRollNodes)
            {
                DoUpdateUnchecked(ctx, rollNode.AdvantageReason);
            }
        }

        // Runs whether or not anything was updated, unlike the journal and flag postfixes.
        ctx.SerializeTranslations();
    }

    /// <summary>
    /// Fix for translating journal entries.
    /// </summary>
    [HarmonyPatch("EoCPlugin.JournalDataModel.IJournalLocalizationService.LocalizeSync")]
    [HarmonyPostfix]
    public static void LocalizeSync_Postfix(LocalLocalizationService __instance, IEnumerable<MTranslatedString> strings)
    {
        bool anyUpdated = false;
        var ctx = GetLocalizationContext(__instance);

        foreach (var translated in strings)
        {
            // The non-short-circuit |= still calls DoUpdateChecked for every string after the
            // first update.
            anyUpdated |= DoUpdateChecked(ctx, translated);
        }

        if (anyUpdated)
        {
            ctx.SerializeTranslations();
        }
    }

    private static IEnumerable<(MBaseTaggedNode Node, MTaggedText Text, MTaggedTextLine Line)> EnumerateLines(MBaseTaggedNode node)
    {
        if (((MDialogNode)node).Properties is not MBaseTaggedNodeProperties props)
            yield break;

        foreach (var text in props.TaggedTexts)
        {
            foreach (var line in text.TextLines)
            {
                yield return (node, text, line);
            }
        }
    }

    [HarmonyPatch("LSFrameworkPlugin.IFrameworkLocalizationService.OpenStringInBrowser")]
    [HarmonyPostfix]
    public static void OpenStringInBrowser_Postfix(string stringhandle)
    {
        // Runs after the original OpenStringInBrowser and puts the handle on the clipboard.
        Clipboard.SetText(stringhandle);
    }

    [HarmonyPatch("LSFrameworkPlugin.IFrameworkLocalizationService.LocalizeFlagsSync")]
    [HarmonyPostfix]
    public static void LocalizeFlagsSync_Postfix(LocalLocalizationService __instance, List<MFlagBase> flags)
    {
        bool anyUpdated = false;
        var ctx = GetLocalizationContext(__instance);

        // Only MTag flags are handled. The display name and the tooltip are checked and updated
        // independently.
        foreach (var flag in flags.OfType<MTag>())
        {
            anyUpdated |= DoUpdateChecked(ctx, flag.DisplayNameString);
            anyUpdated |= DoUpdateChecked(ctx, flag.TooltipString);
        }

        if (anyUpdated)
        {
            ctx.SerializeTranslations();
        }
    }

    /// <summary>
    /// Reads the service's private context field through the Snag accessor.
    /// </summary>
    private static LocalLocalizationContext GetLocalizationContext(LocalLocalizationService instance) => Snag_LocalLocalizationService.m_LocalLocalizationContext(instance);

    /// <summary>
    /// Helper method for forcing update a translatable text using a given <see cref="LocalLocalizationContext"/>.
    /// </summary>
    /// <returns>True if the item was updated, otherwise false.</returns>
    private static bool DoUpdateChecked(LocalLocalizationContext ctx, MTranslatedString translated)
    {
        var shouldUpdate = LocalizationHelpers.GetShouldUpdate(translated);
        if (shouldUpdate)
        {
            DoUpdateUnchecked(ctx, translated);
        }
        return shouldUpdate;
    }

    /// <summary>
    /// Builds the next handle from the current one, or generates one if needed. The content is
    /// stored under it, and the handle returned by AddTranslation becomes the string's handle.
    /// </summary>
    private static void DoUpdateUnchecked(LocalLocalizationContext ctx, MTranslatedString translated)
    {
        var incremented = ctx.GetIncrementedVersionOrGenerate(translated.Handle);
        var newHandle = ctx.AddTranslation(incremented, translated.Content);
        translated.Handle = newHandle;
    }
}
