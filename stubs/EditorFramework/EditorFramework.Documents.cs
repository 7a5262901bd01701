// Stand-in for the toolkit: EditorFramework's documents, their factories and the document manager.
using EditorFramework.Commands;
using LSCSharpCore;

namespace EditorFramework.Documents
{
    public class ModifiedStatusEventArgs : EventArgs
    {
        public ModifiedStatusEventArgs(bool modified)
        {
            Modified = modified;
        }

        public bool Modified { get; }
    }

    public abstract class Document
    {
        protected Document(DocumentManager manager)
        {
        }

        public CommandManager Commands { get; } = new CommandManager();

        public string FileName { get; set; }

        public bool ReadOnly { get; set; }

        public virtual bool AllowMultipleInstances => true;

        public abstract bool Load(Path filePath, bool readOnly);

        public abstract bool Save();
    }

    public abstract class Factory
    {
        public abstract string Extension { get; }

        public abstract string FileDescription { get; }

        public abstract string DefaultName { get; }

        public abstract string Name { get; }

        public abstract Document CreateDocument(DocumentManager manager);
    }

    public class DocumentManager
    {
        private readonly List<Document> m_Documents = new List<Document>();

        public Document NewDocument(Document document)
        {
            m_Documents.Add(document);
            return document;
        }

        // Opens a file with the factory for its extension (factories are found in the manager's assembly; IsSubclassOf
        // reads base types only, so a type Mono cannot lay out, one with a WPF field, is passed over).
        public Document OpenDocument(string fileName, bool readOnly)
        {
            var open = m_Documents.FirstOrDefault(d => string.Equals(d.FileName, fileName, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                return open;
            }
            var extension = System.IO.Path.GetExtension(fileName).TrimStart('.');
            var factory = LoadableTypes(GetType().Assembly)
                .Where(t => t.IsSubclassOf(typeof(Factory)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (Factory)Activator.CreateInstance(t))
                .FirstOrDefault(f => string.Equals(f.Extension, extension, StringComparison.OrdinalIgnoreCase));
            if (factory == null || !System.IO.File.Exists(fileName))
            {
                return null;
            }
            var document = factory.CreateDocument(this);
            if (!document.Load(fileName, readOnly))
            {
                return null;
            }
            document.ReadOnly = readOnly;
            return NewDocument(document);
        }

        private static IEnumerable<Type> LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public void CloseAll(bool save)
        {
            if (save)
            {
                foreach (var document in m_Documents)
                {
                    document.Save();
                }
            }
            m_Documents.Clear();
        }
    }
}
