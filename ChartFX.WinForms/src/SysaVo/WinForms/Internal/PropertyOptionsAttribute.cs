/*
 * Holds option values for a property in private fields, each paired with a Get and a Set method,
 * with no validation and no link between fields. Since the options are reachable only through
 * methods, an attribute usage cannot set them as named arguments, so an instance read through
 * reflection carries the constructor defaults until its Set methods are called. Because the class
 * is marked Conditional("NEVER"), the compiler keeps its applications in metadata only where the
 * NEVER symbol is defined.
 */
using System;
using System.Diagnostics;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Attributes that are applied to properties,
	/// to describe their behaviours.
	/// </summary>
	[Conditional("NEVER")]
	[System.AttributeUsage(AttributeTargets.Property)]
	sealed class PropertyOptionsAttribute: Attribute
	{
		#region Constructor
		/// <summary>
		/// Only browsable and nullable start true. Every other bool starts false, every string
		/// starts null, and order starts at 0.
		/// </summary>
		public PropertyOptionsAttribute()
		{
			//Defaults
			//browsable = true by default
			this.browsable = true;
			//nullable = true by default
			this.nullable = true;
		}
		#endregion

		#region Required
		//--------
		bool required;
		/// <summary>
		/// False unless SetRequired is called, since the constructor leaves it unset.
		/// </summary>
		public bool GetRequired()
		{
			return required;
		}
		public void SetRequired(bool value)
		{
			required = value;
		}
		#endregion

		#region Browsable
		//--------
		bool browsable;
		/// <summary>
		/// True by default, so it reads false only after SetBrowsable(false).
		/// </summary>
		public bool GetBrowsable()
		{
			return browsable;
		}
		public void SetBrowsable(bool value)
		{
			browsable = value;
		}
		#endregion

		#region Category
		//--------
		string category;
		/// <summary>
		/// Null until set. Nothing supplies a fallback category.
		/// </summary>
		public string GetCategory()
		{
			return category;
		}
		public void SetCategory(string value)
		{
			category = value;
		}
		#endregion

		#region DisplayName
		//--------
		string displayName;
		public string GetDisplayName()
		{
			return displayName;
		}
		public void SetDisplayName(string value)
		{
			displayName = value;
		}
		#endregion

		#region Sortable
		//--------
		bool sortable;
		public bool GetSortable()
		{
			return sortable;
		}
		public void SetSortable(bool value)
		{
			sortable = value;
		}
		#endregion

		#region Editable
		//--------
		bool editable;
		public bool GetEditable()
		{
			return editable;
		}
		public void SetEditable(bool value)
		{
			editable = value;
		}
		#endregion

		#region Visible
		//--------
		bool visible;
		/// <summary>
		/// Visible and Hidden are separate fields, and nothing here keeps them opposite, so both
		/// can read true.
		/// </summary>
		public bool GetVisible()
		{
			return visible;
		}
		public void SetVisible(bool value)
		{
			visible = value;
		}
		#endregion

		#region Format
		//--------
		string format;
		public string GetFormat()
		{
			return format;
		}
		/// <summary>
		/// The format text is stored as given and is not parsed or checked here.
		/// </summary>
		public void SetFormat(string value)
		{
			format = value;
		}
		#endregion

		#region Prefix
		//--------
		string prefix;
		public string GetPrefix()
		{
			return prefix;
		}
		public void SetPrefix(string value)
		{
			prefix = value;
		}
		#endregion

		#region Nullable
		//--------
		bool nullable;
		/// <summary>
		/// True by default, so callers see nullable unless SetNullable(false) is called.
		/// </summary>
		public bool GetNullable()
		{
			return nullable;
		}
		public void SetNullable(bool value)
		{
			nullable = value;
		}
		#endregion

		#region Tooltip
		//--------
		string tooltip;
		public string GetTooltip()
		{
			return tooltip;
		}
		public void SetTooltip(string value)
		{
			tooltip = value;
		}
		#endregion

		#region Group
		//--------
		string group;
		public string GetGroup()
		{
			return group;
		}
		public void SetGroup(string value)
		{
			group = value;
		}
		#endregion

		#region Unit
		//--------
		string unit;
		public string GetUnit()
		{
			return unit;
		}
		public void SetUnit(string value)
		{
			unit = value;
		}
		#endregion

		#region Serialized
		//--------
		bool serialized;
		public bool GetSerialized()
		{
			return serialized;
		}
		public void SetSerialized(bool value)
		{
			serialized = value;
		}
		#endregion

		#region Searchable
		//--------
		bool searchable;
		public bool GetSearchable()
		{
			return searchable;
		}
		public void SetSearchable(bool value)
		{
			searchable = value;
		}
		#endregion

		#region Cached
		//--------
		bool cached;
		public bool GetCached()
		{
			return cached;
		}
		public void SetCached(bool value)
		{
			cached = value;
		}
		#endregion

		#region Derived
		//--------
		bool derived;
		public bool GetDerived()
		{
			return derived;
		}
		public void SetDerived(bool value)
		{
			derived = value;
		}
		#endregion

		#region Hidden
		//--------
		bool hidden;
		/// <summary>
		/// Defaults to false and is independent of GetVisible.
		/// </summary>
		public bool GetHidden()
		{
			return hidden;
		}
		public void SetHidden(bool value)
		{
			hidden = value;
		}
		#endregion

		#region Order
		//--------
		int order;
		public int GetOrder()
		{
			return order;
		}
		/// <summary>
		/// Any int is stored unchanged, including negatives and duplicates shared with other
		/// properties.
		/// </summary>
		public void SetOrder(int value)
		{
			order = value;
		}
		#endregion

		#region Indexed
		//--------
		bool indexed;
		public bool GetIndexed()
		{
			return indexed;
		}
		public void SetIndexed(bool value)
		{
			indexed = value;
		}
		#endregion

		#region Cloneable
		//--------
		bool cloneable;
		/// <summary>
		/// False until SetCloneable(true) is called.
		/// </summary>
		public bool GetCloneable()
		{
			return cloneable;
		}
		public void SetCloneable(bool value)
		{
			cloneable = value;
		}
		#endregion

		#region Exportable
		//--------
		bool exportable;
		public bool GetExportable()
		{
			return exportable;
		}
		/// <summary>
		/// Like every setter here, it simply overwrites the field, so the last call wins.
		/// </summary>
		public void SetExportable(bool value)
		{
			exportable = value;
		}
		#endregion
	}
}
