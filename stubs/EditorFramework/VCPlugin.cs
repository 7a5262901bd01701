// Stand-in for the toolkit: the version control plugin (no Perforce here: a version control that leaves files to the file system).
using EditorFramework.VersionControl;
using LSToolFramework;

namespace VCPlugin
{
    public class VersionControlPlugin : PluginBase
    {
        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;

        public IVersionControl BuildVersionControl() => new FileSystemVersionControl();

        private sealed class FileSystemVersionControl : IVersionControl
        {
        }
    }
}
