using System;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Globalization;
using System.Windows.Forms;
using System.Collections.Generic;

using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Galleries;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace ChartFX.WinForms.Annotation
{
	/// <summary>
	/// The annotation extension. Added to a chart's Extensions it paints the annotations of its
	/// List after the series; while EnableUI is set the user draws, selects, moves and resizes
	/// them with the mouse and acts on them through the annotation toolbar.
	/// </summary>
	public class Annotations : IExtensionX, ILinkedExtension, IPaintX, IMouseX, IPersistable, IPropertyManagerContainer, IDisposable
	{
		private static class PropertyIndex
		{
			public const int List = 0, EnableUI = 1, ToolBar = 2;
		}

		private static readonly string[] propertyNames = new string[] { "List", "EnableUI", "ToolBar" };

		// The list and the toolbar are untraced: they are always written.
		private PropertyManager propertyManager = new PropertyManager(propertyNames, PropertyIndex.List, PropertyIndex.ToolBar);
		private AnnotationList list;
		private AnnotationToolBar toolBar;
		private IContainerX container;
		private Chart chart;
		private bool enableUI;
		private ExtensionInfo extensionInfo;

		// The annotation a mouse drag acts on, the part that was hit and where the mouse was.
		private AnnotationObject dragObject;
		private HitFlag dragFlag;
		private Point dragLast;
		private bool dragMoved;

		public event EventHandler SelectionChanged;
		public event EventHandler SelectionDeleted;
		public event EventHandler<AnnotationCommandEventArgs> UserCommand;
		public event EventHandler<AnnotationCommandEventArgs> InternalCommand;

		public Annotations()
		{
			list = new AnnotationList(this);
			toolBar = new AnnotationToolBar(this);
		}

		public AnnotationList List
		{
			get { return list; }
		}

		public Chart Chart
		{
			get { return chart; }
			set { chart = value; }
		}

		/// <summary>
		/// The annotation toolbar; it is docked on the chart, hidden until shown.
		/// </summary>
		public DockableToolBar ToolBar
		{
			get { return toolBar.GetToolBar(); }
		}

		/// <summary>
		/// Whether the user edits the annotations with the mouse; clearing it drops the selection.
		/// </summary>
		public bool EnableUI
		{
			get { return enableUI; }
			set
			{
				enableUI = propertyManager.Set(value, PropertyIndex.EnableUI);
				if (!value)
				{
					list.ClearSelection();
					dragObject = null;
				}
			}
		}

		internal IContainerX Container
		{
			get { return container; }
		}

		/// <summary>
		/// Repaints r of the chart, or all of it when r is empty; nothing while the list updates.
		/// </summary>
		internal void Invalidate(Rectangle r)
		{
			if (container == null || list.IsUpdating)
				return;
			Control window = container.Window as Control;
			if (r.IsEmpty && window != null)
				window.Invalidate();
			else
				container.Invalidate(r);
		}

		// ~ Resources -------------------------------------------------------------------------------

		/// <summary>
		/// The resources named name beside this class (the "Commands" of the toolbar, the
		/// "Strings" of its texts).
		/// </summary>
		internal ResourceSet GetResourceSet(string name, Type usingResourceSet)
		{
			ResourceManager manager = new ResourceManager(typeof(Annotations).Namespace + "." + name, typeof(Annotations).Assembly, usingResourceSet);
			return manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
		}

		internal string GetUIString(string key)
		{
			return GetResourceSet("Strings", null).GetString(key);
		}

		/// <summary>
		/// Enables the toolbar commands the selection allows.
		/// </summary>
		internal void UpdateCommandStates()
		{
			toolBar.UpdateCommandStates();
		}

		// ~ Events ----------------------------------------------------------------------------------

		internal void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}

		internal void OnSelectionDeleted(EventArgs e)
		{
			if (SelectionDeleted != null)
				SelectionDeleted(this, e);
		}

		internal void OnUserCommand(AnnotationCommandEventArgs e)
		{
			if (UserCommand != null)
				UserCommand(this, e);
		}

		internal void OnInternalCommand(AnnotationCommandEventArgs e)
		{
			if (InternalCommand != null)
				InternalCommand(this, e);
		}

		// ~ IExtensionX -----------------------------------------------------------------------------

		bool IExtensionX.Attach(IContainerX newContainer)
		{
			if (container != null && container != newContainer)
				toolBar.DetachFromContainer();
			container = newContainer;
			if (container != null)
				toolBar.AttachToContainer(container);
			return true;
		}

		ExtensionInfo IExtensionX.ExtensionInfo
		{
			get
			{
				if (extensionInfo == null)
				{
					extensionInfo = new ExtensionInfo();
					extensionInfo.Name = "Annotation";
					extensionInfo.Version = 1;
				}
				return extensionInfo;
			}
		}

		bool IExtensionX.InitializeCommands(CommandCollection commands)
		{
			toolBar.AddToolBarCommand(commands);
			return true;
		}

		IHitTestElement IExtensionX.GetUIObjectFromString(string[] argList)
		{
			return null;
		}

		IEnumerable<ICommand> IExtensionX.InvisibleCommands
		{
			get { return new ICommand[0]; }
		}

		IEnumerable<ICommand> IExtensionX.ContextMenuCommands
		{
			get { return new ICommand[0]; }
		}

		IEnumerable<GalleryCategory> IExtensionX.GetGalleryCategories()
		{
			return new GalleryCategory[0];
		}

		string[] IExtensionX.GetHiddenCategories()
		{
			return new string[0];
		}

		// ~ IPaintX ---------------------------------------------------------------------------------

		bool IPaintX.PaintBackground(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
		{
			return false;
		}

		bool IPaintX.PaintBefore(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
		{
			return false;
		}

		/// <summary>
		/// The annotations go over the series.
		/// </summary>
		bool IPaintX.PaintAfter(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
		{
			list.Paint(gx);
			return false;
		}

		bool IPaintX.PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing)
		{
			return false;
		}

		// ~ IMouseX ---------------------------------------------------------------------------------

		/// <summary>
		/// A press on an annotation selects it (Control adds it to the selection) and starts moving
		/// it, or resizing it on an edge; a press elsewhere draws a new NewObjectType or drops the
		/// selection.
		/// </summary>
		bool IMouseX.MouseDown(MouseEventArgs e)
		{
			if (!enableUI || e.Button != MouseButtons.Left)
				return false;
			Point point = e.Location;
			HitFlag flag = HitFlag.NoHit;
			AnnotationObject hit = list.HitTest(point, ref flag);
			dragMoved = false;
			dragLast = point;
			if (hit == null)
			{
				list.ClearSelection();
				if (list.NewObjectType != null)
				{
					hit = list.CreateObject(new Rectangle(point, Size.Empty));
					list.Select(hit, false);
					flag = HitFlag.Right | HitFlag.Bottom;
				}
			}
			else if (!hit.selected)
			{
				list.Select(hit, (Control.ModifierKeys & Keys.Control) != 0);
			}
			dragObject = hit;
			dragFlag = flag;
			if (hit != null && (((AnnotationFlags)hit.GetAttribute(StdAttr.Enable, 0)) & AnnotationFlags.Movable) == 0)
				dragFlag = HitFlag.NoHit;
			OnSelectionChanged(EventArgs.Empty);
			return hit != null;
		}

		bool IMouseX.MouseMove(MouseEventArgs e)
		{
			if (dragObject == null)
				return false;
			int dx = e.X - dragLast.X, dy = e.Y - dragLast.Y;
			if (dx == 0 && dy == 0)
				return true;
			dragLast = e.Location;
			dragMoved = true;
			if (dragFlag == HitFlag.Inside)
				list.Selection.ApplyFlagsToAll(dx, dy, true, true);
			else if (dragFlag != HitFlag.NoHit)
				dragObject.ResizeBy(dx, dy, false, dragFlag, true);
			return true;
		}

		/// <summary>
		/// Ends a drag; a press and release without moving clicks the annotation. The right button
		/// opens the annotation menu.
		/// </summary>
		bool IMouseX.MouseUp(MouseEventArgs e)
		{
			if (enableUI && e.Button == MouseButtons.Right && list.HasSelection())
			{
				toolBar.ShowContextMenu(e.Location, ContextMenuSource.Mouse);
				return true;
			}
			AnnotationObject item = dragObject;
			dragObject = null;
			if (item == null)
				return false;
			if (!dragMoved)
				item.OnClick();
			return true;
		}

		// ~ IPropertyManagerContainer ---------------------------------------------------------------

		private PropertyManager.ContainerCollection GetContainers()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(2);
			containers.Add(list, PropertyIndex.List);
			containers.Add(toolBar, PropertyIndex.ToolBar);
			return containers;
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = isAnyPropertyDirty = false;
			GetContainers().ResolveNestedProperties(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
			GetContainers().RestorePropertyManagers(ref propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			GetContainers().ResetDirty(ref propertyManager);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			GetContainers().MakeSetDirty(ref propertyManager);
		}

		// ~ IPersistable ----------------------------------------------------------------------------

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.List))
				writer.WriteCollection("List", list, typeof(AnnotationList), null);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.EnableUI))
				writer.Write("EnableUI", enableUI);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.ToolBar))
				writer.WriteObject("ToolBar", toolBar, typeof(AnnotationToolBar));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			bool resetMissing = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool found = false;
			list.ClearSelection();
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.List))
				reader.ReadCollection("List", list, typeof(AnnotationList), null, out found);
			if (resetMissing && !found)
				list.Clear();

			found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.EnableUI))
			{
				bool value = enableUI;
				found = reader.Read("EnableUI", ref value);
				if (found)
					enableUI = propertyManager.Set(value, PropertyIndex.EnableUI);
			}
			if (resetMissing && !found)
				enableUI = propertyManager.Reset(PropertyIndex.EnableUI, false);

			if (propertyManager.ShouldSerialize(reader, PropertyIndex.ToolBar))
				reader.ReadObject("ToolBar", toolBar, typeof(AnnotationToolBar), out found);
		}

		public void Dispose()
		{
			toolBar.ReleaseResources();
			((IDisposable)list).Dispose();
		}
	}
}
