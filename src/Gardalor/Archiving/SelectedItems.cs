using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Archiving
{
    /// <summary>
    /// A selection of items for a search: either all of them, or the given set.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SelectedItems<T>
    {
        private readonly bool _isAll;
        private readonly T[] _items;

        protected SelectedItems(bool isAll, IEnumerable<T> items)
        {
            _isAll = isAll;
            _items = items == null ? new T[0] : items.ToArray();
        }

        /// <summary>
        /// True when every item is selected; Items is then empty.
        /// </summary>
        public bool IsAll
        {
            get { return _isAll; }
        }

        public T[] Items
        {
            get { return _items; }
        }

        public static SelectedItems<T> CreateAll()
        {
            return new SelectedItems<T>(true, null);
        }

        public static SelectedItems<T> CreateSelective(IEnumerable<T> items)
        {
            return new SelectedItems<T>(false, items);
        }
    }

    /// <summary>
    /// A selection that names its items: the given set, which may be empty.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SelectedItemsStrict<T> : SelectedItems<T>
    {
        private SelectedItemsStrict(IEnumerable<T> items)
            : base(false, items)
        {
        }

        public static SelectedItemsStrict<T> CreateStrictNothing()
        {
            return new SelectedItemsStrict<T>(null);
        }

        public static SelectedItemsStrict<T> CreateStrictSelective(IEnumerable<T> items)
        {
            return new SelectedItemsStrict<T>(items);
        }
    }

    public static class SelectedItemsExtensions
    {
        public static SelectedItemsStrict<T> ToSelectedItemsStrict<T>(this IEnumerable<T> items)
        {
            return SelectedItemsStrict<T>.CreateStrictSelective(items);
        }
    }
}
