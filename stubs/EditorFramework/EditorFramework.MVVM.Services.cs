// Stand-in for the toolkit: EditorFramework's panel and tool bar services (panels are WPF views in the toolkit: object here).
using EditorFramework.MVVM.ViewModels;

namespace EditorFramework.MVVM.Services
{
    public enum EDockState
    {
        Document,
    }

    public class PanelService
    {
        public void AddPanel(object view, string title, EDockState dockState)
        {
        }

        public void Show(object view)
        {
        }
    }

    public class ToolBarService
    {
        public Dictionary<string, List<ToolButtonViewModel>> ToolBars { get; } = new Dictionary<string, List<ToolButtonViewModel>>();

        public void AddItem(ToolButtonViewModel item, string toolBar)
        {
            if (!ToolBars.TryGetValue(toolBar, out var items))
            {
                items = new List<ToolButtonViewModel>();
                ToolBars[toolBar] = items;
            }
            items.Add(item);
        }
    }
}
