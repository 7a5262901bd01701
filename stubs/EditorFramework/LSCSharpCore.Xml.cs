// Stand-in for the toolkit: LSCSharpCore's XML visitor, which reads or writes an object through one Visit method.
using System.Globalization;
using System.Xml.Linq;

namespace LSCSharpCore.Xml
{
    public interface IVisitable
    {
        bool Visit(XmlVisitor visitor);
    }

    // Reads when IsReading, writes otherwise; values are attributes of the current element, lists are child elements.
    public class XmlVisitor
    {
        public XmlVisitor(XElement element, bool isReading)
        {
            Element = element;
            IsReading = isReading;
        }

        public XElement Element { get; }

        public bool IsReading { get; }

        public bool Visit(string name, ref string value)
        {
            if (IsReading)
            {
                var attribute = Element.Attribute(name);
                if (attribute == null)
                {
                    return false;
                }
                value = attribute.Value;
                return true;
            }
            Element.SetAttributeValue(name, value ?? string.Empty);
            return true;
        }

        public bool Visit(string name, ref float value) => VisitValue(name, ref value, s => float.Parse(s, CultureInfo.InvariantCulture), v => v.ToString("R", CultureInfo.InvariantCulture));

        public bool Visit(string name, ref Guid value) => VisitValue(name, ref value, Guid.Parse, v => v.ToString());

        public bool VisitList<T>(string name, ICollection<T> items, Func<T> create)
            where T : IVisitable
        {
            if (IsReading)
            {
                items.Clear();
                foreach (var child in Element.Elements(name))
                {
                    var item = create();
                    if (!item.Visit(new XmlVisitor(child, true)))
                    {
                        return false;
                    }
                    items.Add(item);
                }
                return true;
            }
            foreach (var item in items)
            {
                var child = new XElement(name);
                Element.Add(child);
                if (!item.Visit(new XmlVisitor(child, false)))
                {
                    return false;
                }
            }
            return true;
        }

        private bool VisitValue<T>(string name, ref T value, Func<string, T> parse, Func<T, string> format)
        {
            if (IsReading)
            {
                string text = null;
                if (!Visit(name, ref text))
                {
                    return false;
                }
                value = parse(text);
                return true;
            }
            Element.SetAttributeValue(name, format(value));
            return true;
        }
    }
}
