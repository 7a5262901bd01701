// Stand-in for the toolkit: LSCSharpCore's collection and path extensions.
namespace LSCSharpCore.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items)
            where T : class
        {
            return items.Where(item => item != null);
        }

        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }

    public static class PathExtensions
    {
        public static void ThrowIfNullOrEmpty(this Path path)
        {
            if (string.IsNullOrEmpty(path.StringPath))
            {
                throw new ArgumentException("The path is empty.");
            }
        }
    }
}
