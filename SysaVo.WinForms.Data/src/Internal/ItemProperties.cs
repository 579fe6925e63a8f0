/*
 * Wraps a list of PropertyDescriptors for indexed and enumerated access and adds a name lookup
 * that also understands dotted paths. Find resolves a plain name by scanning the list. For a
 * dotted name it resolves the part before the last dot recursively, then looks up the last part on
 * that property's type through TypeDescriptor. Results are kept in a dictionary created on the
 * first call. HierarchicalPropertyDescriptor joins a parent and a child descriptor so that reading
 * it walks from the component to the nested value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Internal
{
	public class ItemProperties : SysaVo.WinForms.Internal.IIndexableEnumerable<PropertyDescriptor>
	{
		private class HierarchicalPropertyDescriptor : TypedPropertyDescriptor
		{
			private PropertyDescriptor m_parentDescriptor;
			private PropertyDescriptor m_propertyDescriptor;

			/// <summary>
			/// Takes the inner property's name and type, so the joined descriptor reports the
			/// leaf's name, e.g. "City" for "Address.City".
			/// </summary>
			public HierarchicalPropertyDescriptor(PropertyDescriptor parentDescriptor, PropertyDescriptor descriptor) : base(descriptor.Name, descriptor.PropertyType)
			{
				m_parentDescriptor=parentDescriptor;
				m_propertyDescriptor=descriptor;
			}

			/// <summary>
			/// Reads the parent property from the component first, then the inner property from
			/// that result.
			/// </summary>
			public override object GetValue(object component)
			{
				component=m_parentDescriptor.GetValue(component);
		
				return m_propertyDescriptor.GetValue(component);
			}
		}
		
		private IIndexableEnumerable<PropertyDescriptor> m_indexableEnumerable;
		private Dictionary<string, PropertyDescriptor> m_dictionary;

		public ItemProperties(PropertyDescriptor[] array)
		{
			m_indexableEnumerable=IndexableEnumerable<PropertyDescriptor>.FromList((IList<PropertyDescriptor>) array);
		}

		public ItemProperties(IList list)
		{
			m_indexableEnumerable=IndexableEnumerable<PropertyDescriptor>.FromList(list);
		}

		/// <summary>
		/// Example: "Address.City" resolves "Address" through a recursive Find, then "City" on
		/// Address's property type, and caches the joined descriptor under the full path.
		/// </summary>
		public PropertyDescriptor Find(string name, bool ignoreCase)
		{
			if (name==null || name.Length==0)
				return null;

			PropertyDescriptor descriptor=null;

			// With ignoreCase the cache key is the lowercased name, so differently cased requests
			// share one entry.
			if (ignoreCase)
				name=name.ToLower();

			// The first call only creates the cache, skipping a lookup in an empty dictionary.
			if (m_dictionary==null)
				m_dictionary=new Dictionary<string,PropertyDescriptor>();
			else
				if (m_dictionary.TryGetValue(name, out descriptor))
					return descriptor;
			
			// Try to findf hierarchical path to the property
			int index=name.LastIndexOf('.');

			if (index>=0)
			{
				PropertyDescriptor parentDescriptor=Find(name.Substring(0, index), ignoreCase);

				if (parentDescriptor!=null)
				{
					PropertyDescriptor innerDescriptor=TypeDescriptor.GetProperties(parentDescriptor.PropertyType).Find(name.Substring(index+1), ignoreCase);
				
					if (innerDescriptor!=null)
					{
						innerDescriptor=new HierarchicalPropertyDescriptor(parentDescriptor, innerDescriptor);
					}

					// A failed inner lookup is cached as null, so later calls for that path return
					// null from the cache without searching again.
					m_dictionary[name]=innerDescriptor;

					return innerDescriptor; 
				}

				// A dotted path whose parent cannot be found returns null and is not cached.
				return null;
			}

			// Iterate properties and check for match
			foreach(PropertyDescriptor propDesc in m_indexableEnumerable)
				if (string.Compare(propDesc.Name, name, ignoreCase)==0)
				{
					// Only hits are cached for plain names; a miss scans the whole list again on
					// the next call.
					m_dictionary[name]=propDesc;
					
					descriptor=propDesc;
					break;
				}
			
			return descriptor;
		}

		/// <summary>
		/// Returns the first descriptor flagged as primary key, or null when there is none;
		/// descriptors that don't implement IDataBoundPropertyDescriptor are skipped.
		/// </summary>
		public PropertyDescriptor FindPrimaryKey()
		{
			IDataBoundPropertyDescriptor dataBoundDescriptor;

			foreach(PropertyDescriptor propDesc in m_indexableEnumerable)
			{
				dataBoundDescriptor=propDesc as IDataBoundPropertyDescriptor;

				if (dataBoundDescriptor!=null && dataBoundDescriptor.IsPrimaryKey)
					return propDesc;
			}

			return null;
		}

		public int Count
		{
			get { return m_indexableEnumerable.Count; }
		}

		public PropertyDescriptor this[int index]
		{
			get { return m_indexableEnumerable[index]; }
		}

		public PropertyDescriptor[] ToArray()
		{
			PropertyDescriptor[] array=new PropertyDescriptor[Count];

			for (int index=0; index<m_indexableEnumerable.Count; index++)
				array[index]=m_indexableEnumerable[index];

			return array;
		}

		#region IEnumerable Members

		public IEnumerator<PropertyDescriptor> GetEnumerator()
		{
			return m_indexableEnumerable.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_indexableEnumerable.GetEnumerator();
		}

		#endregion
	}
}
