// Stand-in for the toolkit: the project settings window (WPF in the toolkit, a plain class here).
using EoCUI.ProjectSettings.ViewModels;

namespace EoCUI.ProjectSettings
{
    public class ProjectSettingsDescriptor
    {
    }

    public class ProjectSettingsWindow
    {
        private ProjectSettingsWindowViewModel m_ViewModel;

        public ProjectSettingsWindow(ProjectSettingsDescriptor descriptor, bool isNewProject)
        {
            m_ViewModel = new ProjectSettingsWindowViewModel();
        }

        // The window's WPF content (a Grid in the toolkit); none here.
        public object Content { get; set; }
    }
}
