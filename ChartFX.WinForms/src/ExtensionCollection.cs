using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Galleries;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The extensions added to a chart (extra gallery types and other add-ons). The chart hands
	/// them its paint and data notifications and asks them for the gallery types numbered above
	/// the built-in ones.
	/// </summary>
	public sealed class ExtensionCollection : Collection<IExtension>, IPersistable, IPropertyManagerContainer
	{
		private Chart chart;
		private bool active = true;
		private readonly Dictionary<int, GalleryCategory> galleryCategories = new Dictionary<int, GalleryCategory>();
		private readonly List<string> hiddenCategories = new List<string>();

		internal ExtensionCollection(Chart chart)
		{
			this.chart = chart;
		}

		/// <summary>
		/// The gallery categories the extensions offer, by the command that shows them.
		/// </summary>
		internal Dictionary<int, GalleryCategory> GalleryCategories
		{
			get { return galleryCategories; }
		}

		/// <summary>
		/// Gallery categories the extensions hide.
		/// </summary>
		internal List<string> HiddenCategories
		{
			get { return hiddenCategories; }
		}

		protected override void InsertItem(int index, IExtension item)
		{
			base.InsertItem(index, item);
			Attach(item, chart);
		}

		private void Attach(IExtension item, Chart owner)
		{
			// A linked extension (the annotations) keeps the chart it belongs to.
			ILinkedExtension linked = item as ILinkedExtension;
			if (linked != null && owner != null)
				linked.Chart = owner;
			IExtensionX extension = item as IExtensionX;
			if (extension == null || owner == null)
				return;
			// The extension adds its commands (the annotations' toolbar toggle in the View menu)
			// before it attaches, which sets their state.
			extension.InitializeCommands(owner.Commands);
			if (!extension.Attach(owner))
				return;
			IEnumerable<GalleryCategory> categories = extension.GetGalleryCategories();
			if (categories != null)
			{
				foreach (GalleryCategory category in categories)
					galleryCategories[galleryCategories.Count] = category;
			}
			string[] hidden = extension.GetHiddenCategories();
			if (hidden != null)
				hiddenCategories.AddRange(hidden);
		}

		/// <summary>
		/// Connects the extensions to the chart (null disconnects them while the chart loads).
		/// </summary>
		internal void AttachChart(Chart owner)
		{
			chart = owner;
			if (owner == null)
				return;
			galleryCategories.Clear();
			hiddenCategories.Clear();
			foreach (IExtension item in this)
				Attach(item, owner);
		}

		/// <summary>
		/// Turns the notifications to the extensions on or off.
		/// </summary>
		internal void SetActive(bool value)
		{
			active = value;
		}

		/// <summary>
		/// The gallery type that handles the given gallery number (null when no extension does).
		/// </summary>
		internal IGalleryType GetGalleryType(int gallery)
		{
			foreach (IExtension item in this)
			{
				IGalleryType galleryType = item as IGalleryType;
				if (galleryType != null && galleryType.GetNumSeries(gallery) > 0)
					return galleryType;
			}
			return null;
		}

		/// <summary>
		/// Calls the paint (IPaintX), data (IDataX), mouse (IMouseX) or keyboard (IKeyboardX) method
		/// named by method on every extension that takes it. Returns true when one of them handled
		/// it; a handled mouse or keyboard message goes to no further extension.
		/// </summary>
		internal bool Invoke(LoadStage stage, Enum method, object[] args)
		{
			if (!active)
				return false;
			bool handled = false;
			foreach (IExtension item in this)
			{
				IPaintX paint = item as IPaintX;
				if (paint != null && method is IPaintXMethod)
				{
					IGraphicsEx graphics = (IGraphicsEx)args[0];
					System.Drawing.Rectangle bounds = (System.Drawing.Rectangle)args[1];
					bool printing = (bool)args[2];
					switch ((IPaintXMethod)method)
					{
						case IPaintXMethod.PaintBackground:
							handled |= paint.PaintBackground(graphics, bounds, printing, Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
							break;
						case IPaintXMethod.PaintBefore:
							handled |= paint.PaintBefore(graphics, bounds, printing, Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
							break;
						case IPaintXMethod.PaintAfter:
							handled |= paint.PaintAfter(graphics, bounds, printing, Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
							break;
						case IPaintXMethod.PaintRecalc:
							handled |= paint.PaintRecalc(graphics, bounds, printing);
							break;
					}
				}
				IDataX data = item as IDataX;
				if (data != null && method is IDataXMethod)
					handled |= data.DataChanged();
				IMouseX mouse = item as IMouseX;
				if (mouse != null && method is IMouseXMethod)
				{
					System.Windows.Forms.MouseEventArgs e = (System.Windows.Forms.MouseEventArgs)args[0];
					switch ((IMouseXMethod)method)
					{
						case IMouseXMethod.MouseDown: handled = mouse.MouseDown(e); break;
						case IMouseXMethod.MouseUp: handled = mouse.MouseUp(e); break;
						case IMouseXMethod.MouseMove: handled = mouse.MouseMove(e); break;
					}
					if (handled)
						return true;
				}
				IKeyboardX keyboard = item as IKeyboardX;
				if (keyboard != null && method is IKeyboardXMethod)
				{
					switch ((IKeyboardXMethod)method)
					{
						case IKeyboardXMethod.KeyDown: handled = keyboard.KeyDown((System.Windows.Forms.KeyEventArgs)args[0]); break;
						case IKeyboardXMethod.KeyUp: handled = keyboard.KeyUp((System.Windows.Forms.KeyEventArgs)args[0]); break;
						case IKeyboardXMethod.SetFocus: handled = keyboard.SetFocus((bool)args[0]); break;
					}
					if (handled)
						return true;
				}
			}
			return handled;
		}

		/// <summary>
		/// Writes the extensions that can be saved (IPersistable), each with its type. The chart
		/// writes this collection as an object, so the items are written here one by one (a
		/// WriteCollection of itself would only write a reference back to this object).
		/// </summary>
		void IPersistable.Save(IPersistWriter writer)
		{
			List<IExtension> saved = new List<IExtension>();
			foreach (IExtension item in this)
			{
				if (item is IPersistable)
					saved.Add(item);
			}
			writer.Write("Count", saved.Count);
			foreach (IExtension item in saved)
				writer.WriteObject("Item", item, null);
		}

		/// <summary>
		/// Reads the saved extensions back: one of the type the chart holds at that place loads
		/// into that instance (undo, or a chart saved and read back), any other takes the place or
		/// is added.
		/// </summary>
		void IPersistable.Load(IPersistReader reader)
		{
			int count = 0;
			if (!reader.Read("Count", ref count))
				return;
			List<IExtension> persistable = new List<IExtension>();
			foreach (IExtension item in this)
			{
				if (item is IPersistable)
					persistable.Add(item);
			}
			for (int i = 0; i < count; i++)
			{
				bool found;
				IExtension current = i < persistable.Count ? persistable[i] : null;
				object loaded = reader.ReadObject("Item", current, null, out found);
				IExtension extension = loaded as IExtension;
				if (!found || extension == null || ReferenceEquals(extension, current))
					continue;
				if (current != null)
					this[IndexOf(current)] = extension;
				else
					Add(extension);
			}
		}

		protected override void SetItem(int index, IExtension item)
		{
			base.SetItem(index, item);
			Attach(item, chart);
		}
	
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			EmptyPropertyState.Resolve(savedPropertyManagers, level, index, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			EmptyPropertyState.Restore(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
		}
	}
}
