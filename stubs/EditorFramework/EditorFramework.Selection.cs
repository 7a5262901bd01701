// Stand-in for the toolkit: EditorFramework's selection manager.
namespace EditorFramework.Selection
{
    public class SelectionEventArgs : EventArgs
    {
    }

    public class SelectionManager
    {
        private readonly List<object> m_Selection = new List<object>();

        public event EventHandler<SelectionEventArgs> SelectionChanged;

        public IReadOnlyList<object> CurrentSelection => m_Selection;

        public void Select(IEnumerable<object> objects)
        {
            m_Selection.Clear();
            m_Selection.AddRange(objects);
            SelectionChanged?.Invoke(this, new SelectionEventArgs());
        }

        public void ClearSelection()
        {
            Select(Enumerable.Empty<object>());
        }
    }
}
