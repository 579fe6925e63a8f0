/*
 * Stores per-point formatting objects in a dictionary keyed by series and point, where series -1
 * marks an entry that applies to a point across every series. Drawing-time lookups check that
 * shared entry first and then the series-specific one. Every write goes through one private
 * setter, which stamps the key onto the attributes, hands them the current ambient and requests a
 * repaint. For persistence, the non-generic enumerator yields keys, and each key is turned back
 * into a two-part index plus its value; the generic enumerator yields the attribute objects
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms {

[DebuggerDisplay("Count = {m_dictionary.Count} ({this.ToString()})")]
[DebuggerTypeProxy(typeof(PointAttributesCollection.PointAttributesDebugView))]
public sealed class PointAttributesCollection : MarshalByRefObject, IListPersist, IDisposable, IEnumerable<PointAttributes>, ICollection, IRequiresAmbient {

	private IAmbient render;
	private Dictionary<SeriesPointIndex, PointAttributes> dictionary;

	public PointAttributesCollection() {
		dictionary = new Dictionary<SeriesPointIndex, PointAttributes>();
	}

	internal PointAttributesCollection(IAmbient ambient) {
		dictionary = new Dictionary<SeriesPointIndex, PointAttributes>();
		this.render = ambient;
	}

	/// <summary>
	/// Keeps attributes that are already stored in step with a newly supplied ambient, so repaints
	/// they request later reach the same renderer.
	/// </summary>
	void IRequiresAmbient.SetAmbient(IAmbient ambient) {
		this.render = ambient;
		if (dictionary != null) {
			foreach (KeyValuePair<SeriesPointIndex, PointAttributes> kv in dictionary) {
				PointAttributes attributes = kv.Value;
				((IRequiresAmbient)attributes).SetAmbient(ambient);
			}
		}
	}

	void IDisposable.Dispose() {
		if (dictionary != null) {
			foreach (KeyValuePair<SeriesPointIndex, PointAttributes> kv in dictionary) {
				PointAttributes attributes = kv.Value;
				((IDisposable)attributes).Dispose();
			}
		}
	}

	internal void RequestRepaint(RepaintFlags flags) {
		if (this.render != null) {
			this.render.Repaint(flags);
		}
	}

	/// <summary>
	/// Returns true as soon as the shared entry for the point carries attributes; only otherwise
	/// does it reuse the key with the series filled in, e.g. (2,5) checks (-1,5) and then (2,5).
	/// </summary>
	internal bool HasAttributesAt(int series, int point) {
		SeriesPointIndex i = new SeriesPointIndex(-1, point);
		PointAttributes a = GetItemImpl(i);

		if (a == null || !a.HasAttributes) {
			i.series = series;
			a = GetItemImpl(i);
			if (a == null) {
				return false;
			}
			return a.HasAttributes;
		}

		return true;
	}

	/// <summary>
	/// Applies the shared entry first and the series-specific entry second; the result is true if
	/// either application reported true.
	/// </summary>
	internal bool ApplyAttributes(int series, int point, AttributesBase attrs) {
		SeriesPointIndex i = new SeriesPointIndex(-1, point);
		bool res = false;

		PointAttributes a = GetItemImpl(i);
		if (a != null) {
			res = a.Apply(attrs);
		}

		i.series = series;
		a = GetItemImpl(i);
		if (a != null && a.Apply(attrs)) {
			res = true;
		}

		return res;
	}

	// repaint flag caller responsibility
	private PointAttributes GetItemImpl(SeriesPointIndex i) {
		PointAttributes a;

		dictionary.TryGetValue(i, out a);

		return a;
	}

	internal PointAttributes GetAttributes(int series, int point) {
		return GetItemImpl(new SeriesPointIndex(series, point));
	}

	/// <summary>
	/// A null value deletes the entry rather than storing null; either way a repaint with
	/// AttributesChanged is requested.
	/// </summary>
	private void SetItem(int i, int point, PointAttributes attrs) {
		SeriesPointIndex k = new SeriesPointIndex(i, point);
		if (attrs == null) {
			dictionary.Remove(k);
		} else {
			if (this.render != null) {
				AmbientUtils.SetAmbient(attrs, this.render);
			}
			attrs.Series = i;
			attrs.Point = point;
			dictionary[k] = attrs;
		}
		RequestRepaint(RepaintFlags.AttributesChanged);
	}

	// caller responsibility for repainting
	internal bool RemoveAttributeFromAll(AttributeCode code) {
		int sz = 0, cnt = 0;
		foreach (KeyValuePair<SeriesPointIndex, PointAttributes> kv in dictionary) {
			PointAttributes a = kv.Value;
			if (a != null) {
				sz++;
				if (a.RemoveAttribute(code)) {
					cnt++;
				}
			}
		}
		return cnt == sz;
	}

	#region ICollection

	/// <summary>
	/// Yields keys, not values; EnumeratedItemToIndex relies on this by casting each enumerated
	/// item back to the key type.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() {
		return dictionary.Keys.GetEnumerator();
	}

	void ICollection.CopyTo(Array items, int index) {
		((ICollection)dictionary.Keys).CopyTo(items, index);
	}

	object ICollection.SyncRoot {
		get {
			return ((ICollection)dictionary.Keys).SyncRoot;
		}
	}

	bool ICollection.IsSynchronized {
		get {
			return ((ICollection)dictionary.Keys).IsSynchronized;
		}
	}

	public void CopyTo(PointAttributes[] items, int index) {
		dictionary.Values.CopyTo(items, index);
	}

	public int Count {
		get {
			return dictionary.Count;
		}
	}

	IEnumerator<PointAttributes> IEnumerable<PointAttributes>.GetEnumerator() {
		return dictionary.Values.GetEnumerator();
	}

	#endregion ICollection

	#region IList

	#region IListPersist

	int IListPersist.GetIndexes(out string[] indexNames) {
		indexNames = new string[] { "series", "point" };
		return indexNames.Length;
	}

	/// <summary>
	/// indexes[0] is the series and indexes[1] the point, matching the order of names returned by
	/// GetIndexes.
	/// </summary>
	void IListPersist.SetItem(int[] indexes, object value) {
		SetItem(indexes[0], indexes[1], (PointAttributes)value);
	}

	void IListPersist.EnumeratedItemToIndex(object enumItem, out int[] indexes, out object value) {
		value = null;
		indexes = new int[2];

		if (enumItem == null) {
			value = null;
			indexes = new int[2];
		} else {
			SeriesPointIndex i = (SeriesPointIndex)enumItem;
			value = dictionary[i];
			indexes = new int[] { i.series, i.point };
		}
	}

	object IListPersist.ItemFromIndex(int[] indexes) {
		return this[indexes[0], indexes[1]];
	}

	#endregion IListPersist

	/// <summary>
	/// Reading never returns null: a missing entry is created, stored and triggers an attributes
	/// repaint, so plain reads grow the collection.
	/// </summary>
	public PointAttributes this[int series, int point] {
		get {
			PointAttributes a = GetAttributes(series, point);
			if (a == null) {
				a = new PointAttributes(render);
				SetItem(series, point, a);
			}
			return a;
		}

		set {
			SetItem(series, point, value);

			if (render != null) {
				// Beyond the repaint SetItem already requested, assignment also invalidates the
				// chart and the legend box.
				render.Repaint(RepaintFlags.Invalidate | RepaintFlags.LegendBox);
			}
		}
	}

	/// <summary>
	/// The single-index form addresses the shared entry at series -1.
	/// </summary>
	public PointAttributes this[int point] {
		get {
			return this[-1, point];
		}

		set {
			this[-1, point] = value;
		}
	}

	/// <summary>
	/// Empties the dictionary without requesting any repaint.
	/// </summary>
	public void Clear() {
		dictionary.Clear();
	}

	#endregion IList

	#region Debugging

	internal class PointAttributesDebugView {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private PointAttributesCollection collection;

		public PointAttributesDebugView(PointAttributesCollection collection) {
			this.collection = collection;
		}

		public PointAttributesDebugItem[] ToItemArray() {
			Dictionary<SeriesPointIndex, PointAttributes> items = collection.dictionary;
			PointAttributesDebugItem[] array = new PointAttributesDebugItem[items.Count];
			// Filling from the last slot backwards shows entries in the debugger in the reverse of
			// dictionary enumeration order.
			int index = array.Length - 1;
			foreach (var kvp in collection.dictionary) {
				array[index] = new PointAttributesDebugItem(items, kvp.Key, kvp.Value);
				index--;
			}
			return array;
		}
	}

	#endregion Debugging
}

}
