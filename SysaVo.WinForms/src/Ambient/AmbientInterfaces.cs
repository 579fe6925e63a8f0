using System;
using System.ComponentModel;
using System.Globalization;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Gives the culture and the localized strings of the object's owner.
	/// </summary>
	public interface IStringAmbient
	{
		CultureInfo Culture { get; }
		string GetStringFromTable(string key);
	}

	/// <summary>
	/// An object that is handed the IStringAmbient of its owner.
	/// </summary>
	public interface IRequireStringAmbient
	{
		void SetAmbient(IStringAmbient ambient);
	}

	/// <summary>
	/// An object known by a string ID, which tells when that ID changes.
	/// </summary>
	public interface IStringIndexed
	{
		string ID { get; }
		string IDPrefix { get; }
		event ValueChangedEventHandler<string> IDChanged;
	}

	public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);

	/// <summary>
	/// The product description a ProductInfoBase singleton gives.
	/// </summary>
	public interface IProductInfo
	{
	}

	/// <summary>
	/// A control whose selected data items can be read (for example by a BindingListSource).
	/// </summary>
	public interface IItemSelectionProvider
	{
		object SelectedItem { get; }
		bool AllowMultiple { get; set; }
		event EventHandler SelectionChanged;
		IIndexableEnumerable<PropertyDescriptor> GetItemProperties();
	}

	/// <summary>
	/// A control that shows a tooltip for one data item.
	/// </summary>
	public interface IToolTipSelectionProvider
	{
		object ToolTipSelectedItem { get; }
		void UpdateSelectedItem(object item);
	}
}
