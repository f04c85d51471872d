/*
 * Adds List-style search and removal helpers to ObservableCollection, and a conversion from List.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Collections.Generic;

namespace AlveTix;

public static class ExObservableCollection
{
    /// <summary>
    /// Exists and Find copy the collection into a List and search that copy, so the predicate sees
    /// a snapshot.
    /// </summary>
    public static bool Exists<T>(this ObservableCollection<T> list, Predicate<T> match)
    {
        return list.ToList().Exists(match);
    }
    public static void RemoveAll<T>(
        this ObservableCollection<T> list,
        Predicate<T> match)
    {
        // Walks the collection from the end, so removing an item does not shift the items
        // still to be checked.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (match(list[i]))
                list.RemoveAt(i);
        }
    }
    public static T Find<T>(this ObservableCollection<T> list, Predicate<T> match)
    {
        return list.ToList().Find(match);
    }
    /// <summary>
    /// Items are added one at a time in list order, and an empty list gives an empty collection.
    /// </summary>
    public static ObservableCollection<T> ToObservableCollection<T>(this List<T> L)
    {
        ObservableCollection<T> c = new ObservableCollection<T>();
        foreach (var v in L)
        {
            c.Add(v);
        }
        return c;
    }
}
