/*
 * Extension methods that copy any sequence into a new ObservableCollection, or into a read-only
 * view of one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VBECS.Contract.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static ReadOnlyObservableCollection<T> ToReadOnlyObservableCollection<T>(this IEnumerable<T> source)
        {
            // The inner collection is referenced only by the wrapper, so the returned view's
            // contents never change after creation.
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(source));
        }
    }
}
