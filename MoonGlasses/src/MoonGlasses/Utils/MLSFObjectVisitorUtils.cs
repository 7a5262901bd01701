/*
 * Adds a two-way list helper to MLSFObjectVisitor. When reading, it builds new items and appends
 * them; when writing, it visits the items already in the list. Each item is visited inside its own
 * node named by the entry string.
 */
using System.Collections.Generic;
using LSFrameworkPlugin;

namespace MoonGlasses.Utils
{
    public static class MLSFObjectVisitorUtils
    {
        public delegate bool Visit<T>(T value, MLSFObjectVisitor visitor);

        public static bool VisitList<T>(this MLSFObjectVisitor visitor, string entryStr, ref List<T> list, Visit<T> visit) where T : new()
        {
            var success = true;
            if (visitor.IsReading)
            {
                int count = 0;
                // The count read here decides how many new T are built, and zero adds none. Items
                // are appended to the list that was passed in, so entries already in it are kept.
                visitor.VisitCount(entryStr, ref count);
                for (int index = 0; index < count; ++index)
                {
                    var obj = new T();
                    using (visitor.EnterNodeDisposable(entryStr, string.Empty))
                    {
                        // Using &= means a failed item does not stop the loop: every item is still
                        // visited, but the result is false if any one of them failed.
                        success &= visit(obj, visitor);
                    }

                    list.Add(obj);
                }
            }
            else
            {
                foreach (var t in list)
                {
                    using (visitor.EnterNodeDisposable(entryStr, string.Empty))
                    {
                        success &= visit(t, visitor);
                    }
                }
            }

            return success;
        }
    }
}
