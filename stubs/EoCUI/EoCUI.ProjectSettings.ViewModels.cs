// Stand-in for the toolkit: the project settings view models (WPF in the toolkit, plain classes here).
namespace EoCUI.ProjectSettings.ViewModels
{
    public class ProjectSettingsWindowViewModel
    {
    }

    public class ProjectSettingsPublishingViewModel
    {
        public bool IsPublished { get; private set; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PublishHandler()
        {
            IsPublished = true;
        }
    }
}
