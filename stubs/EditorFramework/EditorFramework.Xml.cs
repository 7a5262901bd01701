// Stand-in for the toolkit: EditorFramework's loading and saving of visitable objects as XML files.
using System.Xml.Linq;
using LSCSharpCore;
using LSCSharpCore.Xml;

namespace EditorFramework.Xml
{
    public static class XmlFileExtensions
    {
        public static bool LoadFile(this IVisitable visitable, Path path)
        {
            if (!LSCSharpCore.IO.File.Exists(path))
            {
                return false;
            }
            var document = XDocument.Load(path.StringPath);
            return visitable.Visit(new XmlVisitor(document.Root, true));
        }

        public static bool SaveFile(this IVisitable visitable, Path path)
        {
            var root = new XElement("root");
            if (!visitable.Visit(new XmlVisitor(root, false)))
            {
                return false;
            }
            var directory = System.IO.Path.GetDirectoryName(path.StringPath);
            if (!string.IsNullOrEmpty(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }
            new XDocument(root).Save(path.StringPath);
            return true;
        }
    }
}
