// Stand-in for the toolkit: the thumbnail cache's renderer.
using LSFrameworkPlugin;

namespace ThumbnailCache.Private
{
    public class ThumbnailRenderer
    {
        private MThumbnailScreenshot m_RenderSystemAPI;

        private void CreateRenderSystemAPI()
        {
            m_RenderSystemAPI = new MThumbnailScreenshot();
        }
    }
}
