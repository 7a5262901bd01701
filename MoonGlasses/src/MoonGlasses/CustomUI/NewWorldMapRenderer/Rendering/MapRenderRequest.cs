/*
 * Runs one world-map render as a background task with three subtasks. Render first asks the shared
 * screenshot provider for a base-color and an ambient-occlusion image of every patch and waits for
 * all of them. It then works on the thread pool: each patch's margin is cropped off and the two
 * images are combined into a final file, with patches handled in parallel. Last, it passes the
 * patch grid size, the task item and the still-pending third subtask to a VirtualTextureRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EditorFramework;
using EditorFramework.Services;
using ImageMagick;
using LSCSharpCore;
using LSFrameworkPlugin;
using MoonGlasses.Native;
using IO = LSCSharpCore.IO;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

internal class MapRenderRequest
{
    /// <summary>
    /// Static, so every request shares one queue and one offscreen frame, and their screenshots run
    /// one at a time.
    /// </summary>
    private static MapScreenshotProvider screenshotProvider = new MapScreenshotProvider();
    private MapTextureFileDef m_def;
    private WorldMapMetaData m_metaData;
    private Bound m_worldBounds;
    private IBackgroundTaskItem m_BackgroundTaskItem;
    private IBackgroundSubtaskItem m_RenderingTask;
    private IBackgroundSubtaskItem m_StylizingTask;
    private IBackgroundSubtaskItem m_VtTask;
    private string m_metaPath;
    private string m_levelName;

    public MapRenderRequest(MapTextureFileDef def, string levelName, string worldMapMetaFile, WorldMapMetaData metaData, Bound worldBounds)
    {
        m_def = def;
        m_levelName = levelName;
        m_metaPath = worldMapMetaFile;
        m_metaData = metaData;
        m_worldBounds = worldBounds;
        // The subtasks are added in the order Render activates them. DoEvents then pumps pending
        // window messages.
        m_BackgroundTaskItem = MacrosHelper.MessageService.AddTask($"Render World Map {m_def.mapName}");
        m_BackgroundTaskItem.Worker = new BackgroundWorker();
        m_RenderingTask = m_BackgroundTaskItem.AddSubtask("Rendering");
        m_StylizingTask = m_BackgroundTaskItem.AddSubtask("Stylizing");
        m_VtTask = m_BackgroundTaskItem.AddSubtask("Generating Virtual Texture");
        Application.DoEvents();
    }

    /// <summary>
    /// Turns the provider's completion callback into a Task with a null result. The task completes
    /// only when that callback runs, so a screenshot that never finishes leaves Render waiting.
    /// </summary>
    private Task Screenshot(EViewMode mode, MapPatch patch, Path path)
    {
        TaskCompletionSource<object> deferred = new TaskCompletionSource<object>();
        ScreenshotRequest screenshotRequest = new ScreenshotRequest(path, patch.sizeX, patch.sizeY, mode, patch.worldBounds, delegate { deferred.SetResult(null); });

        screenshotProvider.RequestScreenshot(screenshotRequest);

        return deferred.Task;
    }

    public async Task<VirtualTextureRequest> Render()
    {
        Addon.Log.Info("Rendering world map...");

        m_BackgroundTaskItem.ActivateSubtask(m_RenderingTask);

        PatchSlicer slicer = new PatchSlicer((int)m_metaData.textureWidth, (int)m_metaData.textureHeight, m_worldBounds);

        var totalMaps = 0;
        var doneMaps = 0;

        m_RenderingTask.Progress = 0;

        IO.Directory.CreateDirectory(m_def.basePath);
        List<Task> renderTasks = new List<Task>();

        // Patches() is a fresh iterator on each call, so each patch yields two screenshot tasks.
        // AddRange invokes ScreenshotType for every patch immediately.
        renderTasks.AddRange(slicer.Patches().Select(patch => ScreenshotType(EViewMode.BaseColor, EWorldMapTextureType.Base, patch)));
        renderTasks.AddRange(slicer.Patches().Select(patch => ScreenshotType(EViewMode.MapAO, EWorldMapTextureType.AO, patch)));

        await Task.WhenAll(renderTasks.ToArray());

        m_BackgroundTaskItem.FinalizeSubtask(m_RenderingTask);

        m_BackgroundTaskItem.ActivateSubtask(m_StylizingTask);
        // Stylizing runs off the calling thread. PLINQ ForAll handles patches concurrently, so the
        // counter uses Interlocked.
        await Task.Run(() =>
        {
            var doneStylizations = 0;
            slicer.Patches().AsParallel().ForAll(patch =>
            {
                var baseAlbedoFile = m_def.GetPath(EWorldMapTextureType.Base, patch);
                var aoFile = m_def.GetPath(EWorldMapTextureType.AO, patch);
                var outFile = m_def.GetPath(EWorldMapTextureType.Final, patch);

                using MagickImage magickImageBase = new MagickImage(baseAlbedoFile.StringPath);
                using MagickImage magickImageAo = new MagickImage(aoFile.StringPath);
                using MagickImage result = PerformMinimapStylization(magickImageBase, magickImageAo);

                // Writes the Final image, which is read later through the same GetPath naming.
                result.Write(outFile.StringPath);

                var newValue = Interlocked.Increment(ref doneStylizations);
                // With 12 patches, the third one to finish sets progress to 3 / 12 = 0.25.
                m_StylizingTask.Progress = (float)newValue / slicer.Count;
            });
        });
        m_BackgroundTaskItem.FinalizeSubtask(m_StylizingTask);

        return new VirtualTextureRequest(m_metaPath, m_levelName, m_metaData, m_def, slicer.numPatchesX, slicer.numPatchesY, m_BackgroundTaskItem, m_VtTask);

        // totalMaps is incremented before the await, so it counts each request as it is issued.
        // doneMaps is incremented after the screenshot lands, and progress is done over issued.
        async Task ScreenshotType(EViewMode mode, EWorldMapTextureType type, MapPatch patch)
        {
            totalMaps++;
            await Screenshot(mode, patch, m_def.GetPath(type, patch));
            doneMaps++;
            m_RenderingTask.Progress = (float)doneMaps / totalMaps;
        }
    }

    private static MagickImage PerformMinimapStylization(MagickImage magickImageBase, MagickImage magickImageAo)
    {
        // A full patch of 2128 pixels shrinks to 2128 - 80 = 2048. An edge patch shrinks by the
        // same 80.
        uint newWidth = magickImageBase.Width - 2 * PatchSlicer.PATCH_MARGIN;
        uint newHeight = magickImageBase.Height - 2 * PatchSlicer.PATCH_MARGIN;
        
        MagickImage result = new MagickImage(MagickColors.Transparent, newWidth, newHeight);
        // The offset of -40 shifts the image so its margin falls outside the canvas and is
        // clipped.
        result.Composite(magickImageBase, -PatchSlicer.PATCH_MARGIN, -PatchSlicer.PATCH_MARGIN, CompositeOperator.Over);
        // The AO image is layered over the base color with the Bumpmap operator at the same
        // offset.
        result.Composite(magickImageAo, -PatchSlicer.PATCH_MARGIN, -PatchSlicer.PATCH_MARGIN, CompositeOperator.Bumpmap);

        return result;
    }
}
