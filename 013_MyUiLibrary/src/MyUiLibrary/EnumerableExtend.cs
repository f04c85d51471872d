using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MyUiLibrary
{
    /// <summary>
    /// ForEach over any sequence and AddRange on an ObservableCollection, as the controls of this
    /// library call them.
    /// </summary>
    internal static class EnumerableExtend
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
