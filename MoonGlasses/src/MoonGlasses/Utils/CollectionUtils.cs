/*
 * Keeps an ObservableCollection of mapped items in step with a source collection, assuming both
 * have the same order and length.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using LSCSharpCore.Extensions;

namespace MoonGlasses.Utils
{
    public static class CollectionUtils
    {
        // THIS IS A VERY LIMITED IMPLEMENTATION: Multiple items are not supported.
        // See https://learn.microsoft.com/en-us/dotnet/desktop/wpf/data/how-to-update-the-contents-of-a-bound-observablecollection-object
        public static void SyncComputedCollection<S, T>(ObservableCollection<S> source, ObservableCollection<T> target, Func<S, T> mapper) where S : class
        {
            // The target is rebuilt from the source's current items first, so later index-based
            // changes line up.
            target.Clear();
            target.AddRange(source.Select(mapper));

            // The handler stays subscribed for the life of the source. Example: source [a, b] with
            // c inserted at index 1 gives NewStartingIndex 1, so the target becomes [A, C, B].
            source.CollectionChanged += (_, args) =>
            {
                // Any change event carrying more than one new or old item throws before the target
                // is touched.
                if (args.NewItems?.Count > 1 || args.OldItems?.Count > 1)
                    throw new ArgumentException("Collection change is assumed to always affect one item at a time.");

                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        target.Insert(args.NewStartingIndex, mapper(args.NewItems?[0] as S ?? throw new InvalidOperationException()));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        target.RemoveAt(args.OldStartingIndex);
                        break;
                    // ObservableCollection.Clear raises Reset with an empty source, so clearing
                    // the target matches it.
                    case NotifyCollectionChangedAction.Reset:
                        target.Clear();
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        target[args.NewStartingIndex] = mapper(args.NewItems?[0] as S ?? throw new InvalidOperationException());
                        break;
                    case NotifyCollectionChangedAction.Move:
                        target.Move( args.OldStartingIndex, args.NewStartingIndex);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };
        }
    }
}
