/*
 * Reader that reinitializes objects without reading any stored values. Every scalar Read returns
 * false and leaves the ref value untouched, and every wasRead output is false. ReadObject,
 * ReadCollection and ReadArray walk the existing object graph instead, calling Load on
 * IPersistable instances so each can reinitialize itself through this same reader. The objects
 * dictionary lasts for the reader's lifetime, so an object reached twice is loaded only once.
 */
using System;
using System.Collections;
using CultureInfo = System.Globalization.CultureInfo;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;
using System.Collections.Generic;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Implements IPersistReader for Application Framework Persistence Support
	/// Version 8.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class PersistInit : SerializerBase, IPersistReader
	{
		/// <summary>
		/// Visited objects keyed by GetHashCode, so any later reference whose hash code matches an
		/// entry is returned as that entry and is not loaded.
		/// </summary>
		private Dictionary<long, object> objects;

		public PersistInit() : this(PersistableStyle.None)
		{}
		public PersistInit(PersistableStyle flags)
		{
			Style	 = flags;
			objects = new Dictionary<long, object>();
		}
		public bool Read(string propertyName, ref byte value)
		{
			return false;
		}
		public bool Read(string propertyName, ref bool value)
		{
			return false;
		}
		public bool Read(string propertyName, ref short value)
		{
			return false;
		}
		public bool Read(string propertyName, ref ushort value)
		{
			return false;
		}
		public bool Read(string propertyName, ref int value)
		{
			return false;
		}
		public bool Read(string propertyName, ref uint value)
		{
			return false;
		}
		public bool Read(string propertyName, ref long value)
		{
			return false;
		}
		public bool Read(string propertyName, ref ulong value)
		{
			return false;
		}
		public bool Read(string propertyName, ref double value)
		{
			return false;
		}
		public bool Read(string propertyName, ref float value)
		{
			return false;
		}
		public bool Read(string propertyName, ref string value)
		{
			return false;
		}
		public bool Read(string propertyName, ref Font value)
		{
			return false;
		}
		public bool Read(string propertyName, ref DateTime value)
		{
			return false;
		}
		public bool Read(string propertyName, ref Color value)
		{
			return false;
		}
		public bool Read(string propertyName, ref Point value)
		{
			return false;
		}
		public bool Read(string propertyName, ref Size value)
		{
			return false;
		}
		public bool Read(string propertyName, ref Image value)
		{
			return false;
		}
		public bool Read(string propertyName, ref CultureInfo value)
		{
			return false;
		}
		public bool Read(string propertyName, ref Type value)
		{
			return false;
		}
		public ulong ReadEnum(string propertyName, Type enumType, out bool wasRead)
		{
			wasRead = false;
			return 0;
		}
		/// <summary>
		/// The reference is registered before Load runs, so a cycle back to it during Load takes
		/// the TryGetValue branch and returns at once instead of recursing. A null reference
		/// returns null, and the type argument is not used.
		/// </summary>
		public object ReadObject(string propertyName, object reference, Type type, out bool wasRead)
		{
			wasRead	= false;

			if (reference != null)
			{
				if (objects.TryGetValue(reference.GetHashCode(), out object r))
				{
					return r;
				}
				else
				{
					objects.Add(reference.GetHashCode(), reference);

					if (reference is IPersistable sr)
					{
						sr.Load(this);
					}
				}
			}
			else
			{
				return null;
			}

			return reference;
		}
		/// <summary>
		/// Empties the collection in place, through IListPersist if it implements that and
		/// otherwise as IList, then lets it reload itself if it is IPersistable.
		/// </summary>
		public ICollection ReadCollection(string propertyName, ICollection collection, Type collectionType, Type itemType, out bool wasRead)
		{
			wasRead	= false;

			if (collection != null)
			{
				if (collection is IListPersist lp)
				{
					lp.Clear();
				}
				else
				{
					((IList)collection).Clear();
				}
			}

			if (collection is IPersistable sr)
			{
				sr.Load(this);
			}

			return collection;
		}
		/// <summary>
		/// Each element is loaded through ReadObject, but the results are discarded and the array's
		/// contents stay the same.
		/// </summary>
		public Array ReadArray(string propertyName, Array array, Type arrayType, Type itemType, out bool wasRead)
		{
			wasRead	= false;

			if (array != null)
			{
				foreach (object item in array)
				{
					ReadObject(propertyName, item, itemType, out wasRead);
				}
			}

			return array;
		}
		public bool Start(object mainObject, string signature)
		{
			return true;
		}
		public bool OpenElement(string name)
		{
			return true;
		}
		public void CloseElement()
		{
			// Do nothing
		}
		public void Dispose()
		{
				// Do nothing
		}
	}
}
