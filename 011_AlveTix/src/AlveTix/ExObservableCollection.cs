/*
 * Adds batch-change support to ObservableCollection, plus a few List-style helpers.
 * ObservableRangeCollection writes straight into the protected Items list, which raises no
 * per-item events. It then announces the whole change at once with Count and Item[] property
 * changes and one Reset. The static class adds predicate lookups, predicate removal, item-by-item
 * adding and List conversion to any ObservableCollection.
 */
namespace AlveTix
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// 范围可见集合
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() : base() { }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// Enumerates the input once, so a lazy sequence works. An empty sequence raises no events
        /// at all. Adding three items gives one Reset notification instead of three Add
        /// notifications.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            bool haveAdd = false;
            foreach (var item in collection)
            {
                haveAdd = true;
                this.Items.Add(item);
            }

            if (haveAdd)
            {
                // These are the property names the base class raises on each single Add, so
                // bindings on Count and the indexer still refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Removes the first equal element for each input item, using T's default equality, and
        /// skips items that are absent. Unlike AddRange, the three notifications are raised even
        /// when nothing was removed.
        /// </summary>
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            foreach (var item in collection)
            {
                this.Items.Remove(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Swaps the whole content for this one item; it does not replace a matching element.
        /// </summary>
        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }
        /// <summary>
        /// Clears and refills with one Reset, so listeners never see the empty state in between.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            Items.Clear();
            foreach (var item in collection) Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// 扩展可见集合列表
    /// </summary>
    public static class ExObservableCollection
    {
        /// <summary>
        /// 定义是否存在的方法方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static bool Exists<T>(this ObservableCollection<T> list, Predicate<T> match)
        {
            // The predicate runs on this copy, not on the live collection.
            List<T> items = list.ToList();

            return items.Exists(match);
        }
        /// <summary>
        /// 移除符合条件的所有对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static void RemoveAll<T>(this ObservableCollection<T> list, Predicate<T> match)
        {
            // Walks the collection from the end, so removing an item does not shift the items
            // still to be checked.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Each RemoveAt raises its own CollectionChanged.
                if (match(list[i]))
                    list.RemoveAt(i);
            }
        }
        /// <summary>
        /// 定义FIND方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static T Find<T>(this ObservableCollection<T> list, Predicate<T> match)
        {
            List<T> items = list.ToList();
            // Returns default(T) when nothing matches, so for reference types a miss and a stored
            // null look the same.
            return items.Find(match);
        }

        /// <summary>
        /// 依次添加多个对象
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> list, IEnumerable<T> items)
        {
            // Each Add raises its own notifications. When the static type is
            // ObservableRangeCollection, its instance AddRange is chosen over this extension.
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// 转换为可观测列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="L"></param>
        /// <returns></returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this List<T> L)
        {
            // The new collection has no listeners yet, so adding one item at a time notifies no
            // one. A null list throws at the foreach.
            ObservableCollection<T> Lc = new ObservableCollection<T>();

            foreach (var item in L)
            {
                Lc.Add(item);
            }

            return Lc;
        }
    }
}
