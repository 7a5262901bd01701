// Stand-in for the toolkit: EditorFramework's commands that add to or remove from a collection.
namespace EditorFramework.Commands.Collections
{
    public class AddElementToCollectionCommand<T> : Command
    {
        private readonly T m_Element;
        private readonly ICollection<T> m_Collection;

        public AddElementToCollectionCommand(T element, ICollection<T> collection, string name)
        {
            m_Element = element;
            m_Collection = collection;
        }

        public override void Do() => m_Collection.Add(m_Element);

        public override void Undo() => m_Collection.Remove(m_Element);
    }

    public class RemoveElementFromCollectionCommand<T> : Command
    {
        private readonly T m_Element;
        private readonly ICollection<T> m_Collection;

        public RemoveElementFromCollectionCommand(T element, ICollection<T> collection, string name)
        {
            m_Element = element;
            m_Collection = collection;
        }

        public override void Do() => m_Collection.Remove(m_Element);

        public override void Undo() => m_Collection.Add(m_Element);
    }
}
