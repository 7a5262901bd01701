/*
 * Serializes offscreen screenshots. Requests wait in a FIFO queue, and at most one is processed at
 * a time on a single offscreen frame bound to the active level's scene. Continue is the only step
 * that starts work. It runs on each new request, after each finished, skipped or cancelled
 * screenshot, and it disables the frame once the queue is empty.
 */
using System;
using System.Collections.Generic;
using EoCPlugin;
using LSCSharpCore;
using LSFrameworkPlugin;
using MoonGlasses.Native;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

public sealed class MapScreenshotProvider
{
    private TimelinePreviewOffscreenFrame offscreenRenderFrame = new TimelinePreviewOffscreenFrame();

    private Queue<ScreenshotRequest> PendingRequests { get; } = new Queue<ScreenshotRequest>();

    /// <summary>
    /// Non-null while a screenshot is in flight. Continue uses it to avoid starting a second one.
    /// </summary>
    private ScreenshotRequest? ProcessingRequest { get; set; }
    private MScreenshot? ProcessingScreenshot { get; set; }

    /// <summary>
    /// Sets a default orthographic camera 100 units up the Y axis with a 200 by 200 view. Each
    /// request's Prepare overrides it.
    /// </summary>
    public unsafe MapScreenshotProvider()
    {
        MCamera cam = offscreenRenderFrame.ActiveCamera;
        cam.Position = Vector3.YAxis * 100.0f;
        CameraController camController = RefNativeABI<CameraController, rf.CameraController>.From((rf.CameraController*)cam.GetCameraController());
        camController.SetOrtho(200.0f, 200.0f);

        camController.NearPlane = 1.0f;
        camController.FarPlane = 200.0f;
    }

    private unsafe void Continue()
    {
        if (PendingRequests.Count == 0)
        {
            offscreenRenderFrame.Enabled = false;
            return;
        }

        // Throws when no level is active. The pending request has not been dequeued yet, so it
        // stays queued.
        var activeLevel = LsLevelManager.Instance.ActiveLevel;
        if (activeLevel is null)
        {
            throw new NullReferenceException("Active level is null");
        }
        offscreenRenderFrame.Scene = activeLevel.Scene.AsLsPtr();
        offscreenRenderFrame.ActivateCamera(Guid.Empty);
        offscreenRenderFrame.Enabled = true;

        // The frame is still rebound and enabled here, but dequeuing waits for the current
        // screenshot.
        if (ProcessingRequest is not null)
        {
            return;
        }

        ScreenshotRequest processingRequest = ProcessingRequest = PendingRequests.Dequeue();

        if (processingRequest.Prepare(offscreenRenderFrame))
        {
            ProcessingScreenshot = new MScreenshot(processingRequest.path, false, (screenshot) =>
            {
                // The identity check keeps a cancelled screenshot's late callback from clearing a
                // newer request. Continue runs before this request's Cleanup and finish handler,
                // so the next capture may already be starting when onFinished runs.
                if (processingRequest == ProcessingRequest)
                {
                    ProcessingScreenshot = null;
                    ProcessingRequest = null;
                    Continue();
                }

                processingRequest.Cleanup(offscreenRenderFrame);
                processingRequest.HandleScreenshotFinished(screenshot);
            })
            {
                RenderFrameId = offscreenRenderFrame.RenderFrameId,
                ImageWidth = processingRequest.width,
                ImageHeight = processingRequest.height,
            };
            ProcessingScreenshot.StartScreenshot();
        }
        else
        {
            // A request that fails Prepare is dropped without its finish handler, and the queue
            // moves on.
            ProcessingRequest = null;
            Continue();
        }
    }

    public void RequestScreenshot(ScreenshotRequest screenshotRequest)
    {
        PendingRequests.Enqueue(screenshotRequest);
        Continue();
    }

    /// <summary>
    /// Acts only on the in-flight request. A request still waiting in the queue is left there.
    /// </summary>
    public void CancelScreenshot(ScreenshotRequest screenshotRequest)
    {
        if (ProcessingRequest == screenshotRequest)
        {
            offscreenRenderFrame.ActivateCamera(Guid.Empty);

            ProcessingScreenshot?.CancelScreenshot();
            ProcessingScreenshot = null;
            ProcessingRequest = null;
            Continue();
        }
    }

    /// <summary>
    /// Drops the current and all queued requests. This class does not invoke their finish handlers.
    /// </summary>
    public void CancelScreenshots()
    {
        offscreenRenderFrame.ActivateCamera(Guid.Empty);
        offscreenRenderFrame.Enabled = false;

        ProcessingScreenshot?.CancelScreenshot();
        ProcessingScreenshot = null;
        ProcessingRequest = null;
        PendingRequests.Clear();
    }
}
