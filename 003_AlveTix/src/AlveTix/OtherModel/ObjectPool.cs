/*
 * Spare instances are kept in a ConcurrentBag so several threads can share the pool. Objects come
 * back unchanged, so any state must be reset by the caller.
 */
using System;
using System.Collections.Concurrent;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// 对象池：Allocate取出一个空闲对象（没有则由工厂新建），Free放回，池中最多保留size个
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        private readonly Func<T> factory;
        private readonly int size;
        private readonly ConcurrentBag<T> items = new ConcurrentBag<T>();

        public ObjectPool(Func<T> factory, int size)
        {
            this.factory = factory;
            this.size = size;
        }

        public T Allocate()
        {
            if (items.TryTake(out T item))
            {
                return item;
            }
            return factory();
        }

        public void Free(T item)
        {
            // Null items and items beyond the limit are simply dropped.
            if (item != null && items.Count < size)
            {
                items.Add(item);
            }
        }
    }
}
