// Stand-in for the toolkit: the ModUtilities namespace (the mod utilities plugin).
using LSToolFramework;

namespace ModUtilities
{
    public class ModUtilitiesPlugin : PluginBase
    {
        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;
    }
}
