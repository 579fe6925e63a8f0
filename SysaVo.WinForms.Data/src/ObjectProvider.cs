/*
 * Wraps any enumerable as a random-access data provider, keeping it also cast to ICollection and
 * IList so that count and indexing work only when the source supports them. Column descriptors
 * come from the item type: an object-typed item gives the properties of the first non-null item
 * through TypeDescriptor. A simple type such as int or string yields one column named Field0 of
 * that type.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SysaVo.WinForms.Internal;
    using System.ComponentModel;
    using SysaVo.WinForms.Data.Internal;

    public sealed class ObjectProvider : IRandomAccessDataProvider
    {
        #region Constructor

        /// <summary>
        /// Either cast may be null; the indexer and Count check for that instead of throwing.
        /// </summary>
        public ObjectProvider(IEnumerable enumerable)
        {
            m_collection = enumerable as ICollection;
            m_list = enumerable as IList;
            m_enumerable = enumerable;
        }

        #endregion

        #region IDataProvider Members

        ItemProperties IDataProvider.GetItemProperties()
        {
            Type itemType = GetItemType(m_enumerable);
            if (Type.GetTypeCode(itemType) == TypeCode.Object)
            {
                // Only the first non-null item is inspected, so the columns come from it alone; an
                // empty source passes null to TypeDescriptor.
                object obj = null;
                foreach (object o in m_enumerable)
                {
                    if (o == null)
                        continue;
                    obj = o;
                    break;
                }
                return new ItemProperties( TypeDescriptor.GetProperties(obj));
            }
            else
            {
                TypedPropertyDescriptor[] pdT = { new TypedPropertyDescriptor("Field0", itemType) };
                return new ItemProperties( pdT );
            }
        }

        #region Private functions

        /// <summary>
        /// Takes the array element type unless it is missing or object; otherwise the first item
        /// that is neither null nor DBNull decides, with object as the fallback. Example: a List of
        /// ints has no element type, so its first int gives Int32.
        /// </summary>
        internal static Type GetItemType(IEnumerable list)
        {
            Type itemType = list.GetType().GetElementType();

            if (itemType != null && itemType != typeof(object))
                return itemType;

            foreach (object o in list)
            {
                if (o != null && o != DBNull.Value)
                    return o.GetType();
            }
            return typeof(object);
        }
        #endregion

        #endregion

        #region IIndexableEnumerable Members

        object IIndexableEnumerable.this[int index]
        {
            get 
            {
                // Returns null rather than throwing when the source is not an IList.
                if (m_list != null)
                    return m_list[index];
                else
                    return null;
            }
        }

        int IIndexableEnumerable.Count
        {
            get 
            {
                // -1 stands for an unknown count when the source is not an ICollection.
                if (m_collection != null)
                    return m_collection.Count;
                else
                    return -1;
            }
        }


        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_enumerable.GetEnumerator();
        }

        #endregion

        #region Private fields

        private ICollection m_collection;
        private IList m_list;
        private IEnumerable m_enumerable;

        #endregion

    }
}
