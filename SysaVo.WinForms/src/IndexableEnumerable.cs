using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SysaVo.WinForms.Internal
{
  /// <summary>
  /// Provides methods to create indexable enumerable from array and generic lists
  /// </summary>
  public static class IndexableEnumerable<T>
  {
    /// <summary>
    /// Creates indexable enumerable from array
    /// </summary>
    /// <param name="array">Array</param>
    /// <returns>IIndexableEnumerable interface</returns>
    public static IIndexableEnumerable<T> FromArray(T[] array)
    {
      // An array implements IList<T>, so it shares the wrapper used for generic lists.
      return new ListEnumerable(array);
    }
    /// <summary>
    /// Creates indexable enumerable from list of items
    /// </summary>
    /// <param name="list">Any class thet supports IList generic interface</param>
    /// <returns>IIndexableEnumerable interface</returns>
    public static IIndexableEnumerable<T> FromList(IList<T> list)
    {
      return new ListEnumerable(list);
    }

    /// <summary>
    /// Creates indexable enumerable from a generic list
    /// </summary>
    /// <param name="list">List of items</param>
    /// <returns>IIndexableEnumerable interface</returns>
    public static IIndexableEnumerable<T> FromList(List<T> list)
    {
      return new ListEnumerable(list);
    }

    /// <summary>
    /// Creates indexable enumerable from list of items
    /// </summary>
    /// <param name="list">Any class thet supports IList interface</param>
    /// <returns>IIndexableEnumerable interface</returns>
    public static IIndexableEnumerable<T> FromList(IList list)
    {
      // For non-generic lists each item is cast to T when read, so an item of another type throws
      // InvalidCastException then, not at creation.
      return new LegacyListEnumerable(list);
    }

    private sealed class LegacyListEnumerable : IIndexableEnumerable<T>, IIndexableEnumerable
    {
      private IList list;
      public LegacyListEnumerable(IList list)
      {
        this.list = list;
      }

      #region IIndexableEnumerable<T> Members
      public int Count
      {
        get { return list.Count; }
      }

      public IEnumerator<T> GetEnumerator()
      {
        // The cast happens per element as enumeration proceeds, so a bad element fails partway
        // through.
        foreach (T v in list)
          yield return v;
      }

      T IIndexableEnumerable<T>.this[int index]
      {
        get { return (T)list[index]; }
      }

      #endregion

      #region IEnumerable Members
      IEnumerator IEnumerable.GetEnumerator()
      {
        // The non-generic enumerator returns the list's items as they are, with no cast to T.
        return list.GetEnumerator();
      }

      object IIndexableEnumerable.this[int index]
      {
        get { return list[index]; }
      }

      #endregion
    }

    private sealed class ListEnumerable : IIndexableEnumerable<T>, IIndexableEnumerable
    {
      private IList<T> list;

      public ListEnumerable(IList<T> list)
      {
        this.list = list;
      }

      #region IIndexableEnumerable<T> Members

      public int Count
      {
        get { return list.Count; }
      }

      public IEnumerator<T> GetEnumerator()
      {
        return list.GetEnumerator();
      }

      T IIndexableEnumerable<T>.this[int index]
      {
        get { return list[index]; }
      }

      #endregion

      #region IEnumerable Members

      IEnumerator IEnumerable.GetEnumerator()
      {
        return list.GetEnumerator();
      }

      object IIndexableEnumerable.this[int index]
      {
        get { return list[index]; }
      }

      #endregion
    }

  }

}
