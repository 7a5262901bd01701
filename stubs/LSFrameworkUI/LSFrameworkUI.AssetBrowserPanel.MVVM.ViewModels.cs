// Stand-in for the toolkit: LSFrameworkUI's asset browser view model of a template.
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using LSFrameworkPlugin;

namespace LSFrameworkUI.AssetBrowserPanel.MVVM.ViewModels
{
    public class TemplateAssetViewModel
    {
        private string m_Name;
        private readonly bool m_IsWip;

        public TemplateAssetViewModel(LSFrameworkPlugin.MGameObjectTemplate model, string name, bool isWip)
        {
            Model = model;
            m_Name = name;
            m_IsWip = isWip;
        }

        // MGameObjectTemplate sits in EditorFramework (stubs/EditorFramework/LSFrameworkPlugin.cs) so that this assembly can name it.
        public LSFrameworkPlugin.MGameObjectTemplate Model { get; }

        public List<string> Labels { get; } = new List<string>();

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => m_IsWip ? m_Name + " [WIP]" : m_Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MeetLabelCriteria(ReadOnlyCollection<string> labels)
        {
            return labels.All(Labels.Contains);
        }
    }
}
