/*
 * Carries one screenshot's output path, pixel size, view mode and world box. Before capture it
 * sets up the shared offscreen frame and its camera for this request, and it reports completion to
 * the owner's handler with itself as sender.
 */
using System;
using System.Drawing;
using EoCPlugin;
using LSCSharpCore;
using LSFrameworkPlugin;
using MoonGlasses.Native;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Rendering;

public class ScreenshotRequest
{
    public Path path;
    public uint width;
    public uint height;

    private EViewMode mode;
    private Bound camBounds;
    private EventHandler<MScreenshot> onFinished;

    public ScreenshotRequest(Path path, uint width, uint height, EViewMode mode, Bound camBounds, EventHandler<MScreenshot> onFinished)
    {
        this.path = path;
        this.width = width;
        this.height = height;
        this.mode = mode;
        this.camBounds = camBounds;
        this.onFinished = onFinished;
    }

    public unsafe bool Prepare(TimelinePreviewOffscreenFrame renderFrame)
    {
        Size size = new Size((int)width, (int)height);
        // The frame is resized only when the requested size differs from its current one.
        if (renderFrame.Size != size)
        {
            renderFrame.Size = size;
        }

        var cam = renderFrame.ActiveCamera;
        var pos = camBounds.Center;
        // The camera sits one unit above the top of the box, at its horizontal center.
        pos.Y = camBounds.Max.Y + 1;
        cam.Position = pos;
        // The target is one unit straight below, so the camera looks down -Y.
        cam.Target = pos - Vector3.YAxis;
        CameraController camController = RefNativeABI<CameraController, rf.CameraController>.From((rf.CameraController*)cam.GetCameraController());
        // The orthographic extents equal the box's X and Z widths, so the image covers exactly the
        // box.
        camController.SetOrtho(camBounds.Max.X - camBounds.Min.X, camBounds.Max.Z - camBounds.Min.Z);
        // Since the camera is one unit above the top, height plus one reaches the box's bottom.
        camController.FarPlane = camBounds.Max.Y - camBounds.Min.Y + 1;

        GameRenderView renderView = RefNativeABI<GameRenderView, ls.GameRenderView>.From(renderFrame.GameRenderView);
        renderView.SetViewMode(mode);

        // Always returns true, so the provider's skip branch is never taken for these requests.
        return true;
    }

    public void Cleanup(TimelinePreviewOffscreenFrame renderFrame)
    {
    }

    public void HandleScreenshotFinished(MScreenshot screenshot)
    {
        onFinished(this, screenshot);
    }
}
