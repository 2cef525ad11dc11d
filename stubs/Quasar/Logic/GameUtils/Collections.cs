// Stand-in for the engine's object pools and deferred-removal lists (Quasar.GameUtils.Logic).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quasar.GameUtils.Logic
{
    /// <summary>
    /// Makes new instances for a pooled list.
    /// </summary>
    public interface ICreator<T>
    {
        /// <summary>Creates a new, unused instance.</summary>
        T Create();
    }

    /// <summary>
    /// An object that a pooled list releases when it leaves the list, and re-initialises itself when fetched again.
    /// </summary>
    public interface IReusableEntity
    {
        /// <summary>Whether the object is currently released (not in use).</summary>
        bool Released { get; }

        /// <summary>Marks the object unused.</summary>
        void Release();
    }

    /// <summary>
    /// A shared static pool of reusable objects of one type.
    /// </summary>
    public static class Pool<T> where T : class, new()
    {
        private static readonly Stack<T> items = new Stack<T>();

        /// <summary>Makes sure at least <paramref name="capacity"/> objects wait in the pool.</summary>
        public static void SetCapacity(int capacity)
        {
            while (items.Count < capacity)
            {
                items.Push(new T());
            }
        }

        /// <summary>Takes an object from the pool, or a new one when the pool is empty.</summary>
        public static T Fetch()
        {
            return items.Count > 0 ? items.Pop() : new T();
        }

        /// <summary>Gives an object back to the pool (null is ignored).</summary>
        public static void Insert(T item)
        {
            if (item != null)
            {
                items.Push(item);
            }
        }
    }

    /// <summary>
    /// A list whose removals are deferred: <see cref="RemoveLater"/> only marks an item, and
    /// <see cref="RemovePending"/> takes the marked items out, raising <see cref="OnItemRemoved"/>
    /// for each. Adding is immediate. Iterating is by index over the live list, so items may be
    /// added or marked while a foreach runs (added items are visited in the same pass).
    /// </summary>
    public class LazyList<T> : IEnumerable<T> where T : class
    {
        /// <summary>The items in the list, including those marked for removal.</summary>
        protected readonly List<T> items;

        /// <summary>Items marked for removal, in marking order (each at most once).</summary>
        protected readonly List<T> pending = new List<T>();

        /// <summary>Raised for each item after it has been taken out of the list.</summary>
        public event Action<T> OnItemRemoved;

        /// <summary>An empty list.</summary>
        public LazyList()
        {
            items = new List<T>();
        }

        /// <summary>An empty list with room for <paramref name="capacity"/> items.</summary>
        public LazyList(int capacity)
        {
            items = new List<T>(capacity);
        }

        /// <summary>Number of items in the list, including those marked for removal.</summary>
        public int Count { get { return items.Count; } }

        /// <summary>Number of items not marked for removal.</summary>
        public int EffectiveCount { get { return items.Count - pending.Count; } }

        /// <summary>The item at <paramref name="index"/>.</summary>
        public T this[int index] { get { return items[index]; } }

        /// <summary>Adds an item at once.</summary>
        public virtual void Add(T item)
        {
            items.Add(item);
        }

        /// <summary>Marks an item for removal at the next <see cref="RemovePending"/>; repeated marks and items not in the list are ignored.</summary>
        public void RemoveLater(T item)
        {
            if (item != null && items.Contains(item) && !pending.Contains(item))
            {
                pending.Add(item);
            }
        }

        /// <summary>Marks every item for removal.</summary>
        public void RemoveAllLater()
        {
            foreach (T item in items)
            {
                if (!pending.Contains(item))
                {
                    pending.Add(item);
                }
            }
        }

        /// <summary>Takes out the marked items, in marking order.</summary>
        public void RemovePending()
        {
            while (pending.Count > 0)
            {
                T item = pending[0];
                pending.RemoveAt(0);
                if (items.Remove(item))
                {
                    ItemRemoved(item);
                }
            }
        }

        /// <summary>Takes out every item at once (list order).</summary>
        public void RemoveAllNow()
        {
            pending.Clear();
            while (items.Count > 0)
            {
                T item = items[0];
                items.RemoveAt(0);
                ItemRemoved(item);
            }
        }

        /// <summary>Called for each item after it left the list: raises <see cref="OnItemRemoved"/>.</summary>
        protected virtual void ItemRemoved(T item)
        {
            if (OnItemRemoved != null)
            {
                OnItemRemoved(item);
            }
        }

        /// <summary>Index-based enumerator over the live list.</summary>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks the list by index, reading the live count each step, so changes during the walk do not throw.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            private readonly LazyList<T> list;
            private int index;
            private T current;

            internal Enumerator(LazyList<T> list)
            {
                this.list = list;
                index = 0;
                current = null;
            }

            /// <summary>The current item.</summary>
            public T Current { get { return current; } }

            object IEnumerator.Current { get { return current; } }

            /// <summary>Moves to the next item.</summary>
            public bool MoveNext()
            {
                if (index < list.items.Count)
                {
                    current = list.items[index++];
                    return true;
                }
                current = null;
                return false;
            }

            /// <summary>Starts over.</summary>
            public void Reset()
            {
                index = 0;
                current = null;
            }

            /// <summary>Nothing to free.</summary>
            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// A <see cref="LazyList{T}"/> whose items come from a private pool: <see cref="FetchAndAdd"/>
    /// reuses a removed item (or asks the creator for a new one), and removed items go back to the pool.
    /// </summary>
    public class LazyPooledList<T> : LazyList<T> where T : class
    {
        private readonly ICreator<T> creator;
        private readonly Stack<T> pool = new Stack<T>();

        /// <summary>A list whose new items come from <paramref name="creator"/> (capacity is the initial list size; nothing is created up front).</summary>
        public LazyPooledList(ICreator<T> creator, int capacity)
            : base(capacity)
        {
            this.creator = creator;
        }

        /// <summary>Takes an item from the pool (or creates one), adds it and returns it.</summary>
        public T FetchAndAdd()
        {
            T item = pool.Count > 0 ? pool.Pop() : creator.Create();
            Add(item);
            return item;
        }

        /// <summary>Raises the removal event, recycles the item and returns it to the pool.</summary>
        protected override void ItemRemoved(T item)
        {
            base.ItemRemoved(item);
            Recycle(item);
            if (!pool.Contains(item))
            {
                pool.Push(item);
            }
        }

        /// <summary>Called after the removal event, before the item goes back to the pool.</summary>
        protected virtual void Recycle(T item)
        {
        }
    }

    /// <summary>
    /// A <see cref="LazyPooledList{T}"/> of reusable entities: an item that leaves the list is
    /// released (after the removal event) before it returns to the pool.
    /// </summary>
    public class LazyPooledReusableEntityList<T> : LazyPooledList<T> where T : class, IReusableEntity
    {
        /// <summary>A list whose new items come from <paramref name="creator"/>.</summary>
        public LazyPooledReusableEntityList(ICreator<T> creator, int capacity)
            : base(creator, capacity)
        {
        }

        /// <summary>Releases the item unless it already is.</summary>
        protected override void Recycle(T item)
        {
            if (!item.Released)
            {
                item.Release();
            }
        }
    }
}
