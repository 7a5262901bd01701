// Stand-in for the toolkit: EditorFramework's undoable commands and a document's command stack.
namespace EditorFramework.Commands
{
    public abstract class Command
    {
        protected Command(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public abstract void Do();

        public abstract void Undo();
    }

    public class CommandManager
    {
        private readonly List<Command> m_Done = new List<Command>();
        private int m_CleanIndex;

        public bool IsClean => m_CleanIndex == m_Done.Count;

        public void Do(IEnumerable<Command> commands)
        {
            foreach (var command in commands)
            {
                command.Do();
                m_Done.Add(command);
            }
        }

        public void Undo()
        {
            if (m_Done.Count == 0)
            {
                return;
            }
            var command = m_Done[m_Done.Count - 1];
            m_Done.RemoveAt(m_Done.Count - 1);
            command.Undo();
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
