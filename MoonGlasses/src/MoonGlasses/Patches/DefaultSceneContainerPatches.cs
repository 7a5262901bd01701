/*
 * Makes GenerationTimelineTypeHelperDefault.NeedsBaseScene always report false. It is applied with
 * the "PreInitPlugins_2" category. It also holds a prefix that builds a DefaultSceneContainer
 * pointing at one fixed base scene file.
 */
using AddonFramework;
using EoCPlugin;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using TimelineEditor.Generation;
using ModUtilities;
using System.Runtime.Serialization;
using EditorFramework;

namespace MoonGlasses.Patches;

[HarmonyPatch(typeof(TimelineEditor.Generation.GenerationTimelineTypeHelperDefault))]
[HarmonyPatchCategory("PreInitPlugins_2")]
public class DefaultSceneContainerPatches
{
    /// <summary>
    /// Targets the property getter, because the class-level attribute names only the type.
    /// </summary>
    [HarmonyTargetMethod]
    static MethodBase TargetMethod()
    {
        return typeof(TimelineEditor.Generation.GenerationTimelineTypeHelperDefault).PropertyGetter(nameof(TimelineEditor.Generation.GenerationTimelineTypeHelperDefault.NeedsBaseScene));
        
    }

    /// <summary>
    /// Returning false skips the original getter, so the forced false is what every caller sees.
    /// </summary>
    [HarmonyPrefix]
    static bool Prefix(ref bool __result)
    {
        __result = false;
        return false;
    }
    
    //Replacing contents of DefaultSceneContainer.Load for base scene changes
    public static bool DefaultSceneContainer_Load_Prefix(ref DefaultSceneContainer outDefaultSceneContainer, ref bool __result)
    {
        // Allocates the object without a constructor, then runs the parameterless constructor that
        // Harmony's Constructor lookup finds on that same instance.
        outDefaultSceneContainer = (DefaultSceneContainer)FormatterServices.GetUninitializedObject(typeof(DefaultSceneContainer));
        typeof(DefaultSceneContainer).Constructor().Invoke(outDefaultSceneContainer, Array.Empty<object>());
        List<DefaultSceneContainer.DefaultScene> defaultScenes = new List<DefaultSceneContainer.DefaultScene>(1);
        DefaultSceneContainer.DefaultScene defaultScene = new DefaultSceneContainer.DefaultScene();
        // The path is built under GameDataPath, through
        // Public/Shared/Content/Generated/[PAK]_TimelineScenes, ending at a fixed .lsf file name.
        defaultScene.Path = (LSCSharpCore.Path)LSCSharpCore.Path.Combine(EditorFramework.FrameworkClass.Instance.GameDataPath, "Public", "Shared", "Content", "Generated", "[PAK]_TimelineScenes", "a9e48408-0cc4-856c-88f8-756a2268b5f4.lsf");
        defaultScenes.Add(defaultScene);
        outDefaultSceneContainer.DefaultScenes = defaultScenes;
        // Reports a successful load and returns false so the original Load never runs.
        __result = true;
        return false;
    }
}
