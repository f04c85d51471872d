using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Collections.Generic;

namespace AlveTix;

public static class ExObservableCollection
{
    public static bool Exists<T>(this ObservableCollection<T> list, Predicate<T> match)
    {
        // Works on a snapshot copy, so the match is not run against the live collection.
        return list.ToList().Exists(match);
    }
    public static void RemoveAll<T>(
        this ObservableCollection<T> list,
        Predicate<T> match)
    {
        // Uses null as "not found", so for value types it never stops when default(T) matches, and
        // a matching null reference item is never removed. Each pass copies the list, so n
        // removals cost about n squared steps.
        var remove = list.Find(match);
        while (remove != null)
        {
            list.Remove(remove);
            remove = list.Find(match);
        }
    }
    public static T Find<T>(this ObservableCollection<T> list, Predicate<T> match)
    {
        return list.ToList().Find(match);
    }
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
