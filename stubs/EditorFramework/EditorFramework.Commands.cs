// Stand-in for the toolkit: EditorFramework's undoable commands and a document's command stack.
namespace EditorFramework.Commands
{
    public abstract class Command
    {
        public abstract void Do();

        public abstract void Undo();
    }

    public class CommandManager
    {
        // Each Do is one undoable step, however many commands it holds.
        private readonly List<Command[]> m_Done = new List<Command[]>();
        private int m_CleanIndex;

        public bool IsClean => m_CleanIndex == m_Done.Count;

        public void Do(IEnumerable<Command> commands)
        {
            var step = commands.ToArray();
            foreach (var command in step)
            {
                command.Do();
            }
            m_Done.Add(step);
        }

        public void Undo()
        {
            if (m_Done.Count == 0)
            {
                return;
            }
            var step = m_Done[m_Done.Count - 1];
            m_Done.RemoveAt(m_Done.Count - 1);
            foreach (var command in step.Reverse())
            {
                command.Undo();
            }
        }

        public void Clear()
        {
            m_Done.Clear();
            m_CleanIndex = 0;
        }

        public void MarkAsClean()
        {
            m_CleanIndex = m_Done.Count;
        }
    }
}
