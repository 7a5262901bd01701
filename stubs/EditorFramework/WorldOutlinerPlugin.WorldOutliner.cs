// Stand-in for the toolkit: the world outliner plugin (its assembly holds the resources WorldOutlinerPlugin.WorldOutliner.Resources.Icons).
using LSToolFramework;

namespace WorldOutlinerPlugin.WorldOutliner
{
    public class WOPlugin : PluginBase
    {
        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;
    }
}
