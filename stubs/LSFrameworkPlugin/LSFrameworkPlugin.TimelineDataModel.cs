// Stand-in for the toolkit: the LSFrameworkPlugin.TimelineDataModel namespace (timeline generation settings).
namespace LSFrameworkPlugin.TimelineDataModel
{
    public enum EPerformanceDrift
    {
        Off
    }
}
