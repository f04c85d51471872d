/*
 * Extends ObservableCollection with bulk add, remove and replace operations. Each writes the
 * underlying Items list directly, then raises a single Reset notification instead of one event per
 * item, so bound views refresh once per batch.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;

namespace AlveTix;
/// <summary>
/// 可成组操作的可观测集合
/// </summary>
/// <typeparam name="T">类型</typeparam>
public class ObservableRangeCollection<T> : ObservableCollection<T>
{
    public ObservableRangeCollection() : base()
    {
    }

    public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    public void AddRange(IEnumerable<T> collection)
    {
        // Writing to Items skips the per-item events. The Count, indexer and Reset notifications
        // afterwards tell listeners to re-read everything. Nothing is raised when the sequence is
        // empty.
        if (collection == null) throw new ArgumentNullException(nameof(collection));

        bool needChange = false;
        foreach (var item in collection)
        {
            needChange = true;
            Items.Add(item);
        }
        if (needChange)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public void RemoveRange(IEnumerable<T> collection)
    {
        if (collection == null) throw new ArgumentNullException(nameof(collection));
        foreach (var item in collection)
        {
            // Each item removes only its first equal entry, and unknown items are ignored. The
            // notifications below are raised even if nothing was removed.
            Items.Remove(item);
        }
        OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
    /// <summary>
    /// 替换
    /// </summary>
    /// <param name="item"></param>
    public void Replace(T item)
    {
        // After this call the collection holds exactly this one item.
        ReplaceRange(new T[] { item });
    }
    /// <summary>
    /// 替换
    /// </summary>
    /// <param name="collection"></param>
    public void ReplaceRange(IEnumerable<T> collection)
    {
        if (collection == null) throw new ArgumentNullException(nameof(collection));
        // Clearing and then refilling means an empty sequence leaves the collection empty, still
        // followed by one Reset.
        this.Items.Clear();
        foreach (var item in collection) this.Items.Add(item);
        OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
