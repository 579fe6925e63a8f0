using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Security.Permissions;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Represents a versatile chart control.
	/// </summary>
	public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, SysaVo.WinForms.Internal.IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
	{
		private SysaVo.WinForms.Internal.PropertyManager propertyManager = new SysaVo.WinForms.Internal.PropertyManager(PropertyNames, new int[] { 14, 23, 29, 37 });
		private bool keepSavedStream = true;

		/// <summary>
		/// Initializes a new instance of the Chart class.
		/// </summary>
		public Chart()
		{
			EnsureResourcesLoaded();
			// Layout is suspended so that setting defaults and background does not trigger
			// repeated layouts.
			SuspendLayout();
			// LicenseManager.Validate throws when no valid license is found, so the control is
			// never built without one.
			layoutEngine = (SubscriptionLicense)LicenseManager.Validate(typeof(Chart), this);
			InitializeDefaults();
			InitializeBackground();
			ResumeLayout();
		}

		// raise internal command events
		protected virtual internal void OnInternalCommand(CommandUIEventArgs e)
		{
			// call event handler
			if (AllowEvents && internalCommandHandler != null)
				internalCommandHandler(this, e);
		}

		// raise user command events
		protected virtual internal void OnUserCommand(CommandUIEventArgs e)
		{
			// call event handler
			if (AllowEvents && userCommandHandler != null)
				userCommandHandler(this, e);
		}

		// raise changed by user events
		protected virtual internal void OnChangedByUser(ChangedByUserEventArgs e)
		{
			// call event handler
			if (AllowEvents && changedByUserHandler != null)
				changedByUserHandler(this, e);
		}

		// raise conditional attributes events
		protected virtual internal void OnConditionalAttributes(ConditionalAttributesEventArgs e)
		{
			// call event handler
			if (AllowEvents && conditionalAttributesHandler != null)
				conditionalAttributesHandler(this, e);
		}

		// raise attributes changed events
		protected virtual internal void OnAttributesChanged(EventArgs e)
		{
			// call event handler
			if (AllowEvents && attributesChangedHandler != null)
				attributesChangedHandler(this, e);
		}

		// raise drilldown events
		protected virtual internal void OnDrillDown(DrillDownEventArgs e)
		{
			// call event handler
			if (AllowEvents && drillDownHandler != null)
				drillDownHandler(this, e);
		}

		// raise data changed events
		protected virtual internal void OnDataChanged(EventArgs e)
		{
			// call event handler
			if (AllowEvents && dataChangedHandler != null)
				dataChangedHandler(this, e);
		}

		/// <summary>
		/// Returns whether the series are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeSeries() {
			// Series are serialized only when a gallery exists and Flag20 is clear.
			if (HasGallery()) return (InternalFlag & RenderOptions.Flag20) == 0;
			return false;
		}

		/// <summary>
		/// Returns whether the global point attributes are to be serialized
		/// </summary>
		internal Boolean ShouldSerializePoint() {
			return PointAttributes != null && PointAttributes.Count > 0;
		}

		/// <summary>
		/// Returns whether the titles collection are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeTitles() {
			return TitleCollection != null && TitleCollection.Count > 0;
		}

		/// <summary>
		/// Returns whether the conditional attributes collection are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeConditionalAttributes() {
			return ConditionalAttributesCollection != null && ConditionalAttributesCollection.Count > 0;
		}

		/// <summary>
		/// Returns whether the commands are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeCommands() {
			return commands != null;
		}

		/// <summary>
		/// Returns whether the panes are to be serialized
		/// </summary>
		internal Boolean ShouldSerializePanes() {
			// A chart with only its single default pane writes no panes.
			return PaneCollection.Count > 1;
		}

		/// <summary>
		/// Returns whether the legend box is to be serialized
		/// </summary>
		internal Boolean ShouldSerializeLegendBox() {
			return legendBox != null;
		}

		/// <summary>
		/// Returns whether the data grid is to be serialized
		/// </summary>
		internal Boolean ShouldSerializeDataGrid() {
			return dataGrid != null;
		}

		/// <summary>
		/// Returns whether the tool bar is to be serialized
		/// </summary>
		internal Boolean ShouldSerializeToolBar() {
			return toolBar != null;
		}

		/// <summary>
		/// Returns whether the menu bar is to be serialized
		/// </summary>
		internal Boolean ShouldSerializeMenuBar() {
			return bottomToolBar != null;
		}

		/// <summary>
		/// Returns whether the extensions collection are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeExtensions() {
			return extensions != null;
		}

		/// <summary>
		/// Returns whether the gallery are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeGallery() {
			return globalAttributes.ShouldSerializeGallery();
		}

		/// <summary>
		/// Returns whether the gallery attributes are to be serialized
		/// </summary>
		internal Boolean ShouldSerializeGalleryAttributes() {
			// Attributes are serialized only when they can persist themselves and the gallery
			// value is 20 or less.
			if (GalleryAttributes == null || !(GalleryAttributes is SysaVo.WinForms.Internal.IPersistable))
				return false;
			// return whether we should serialize attributes of this type
			return (int)globalAttributes.Gallery <= 20;
		}

		/// <summary>
		/// Initializes a new instance of the Chart class during deserialization.
		/// </summary>
		/// <param name="info">The serialization info object.</param>
		/// <param name="context">The serialization context object.</param>
		protected Chart(SerializationInfo info, StreamingContext context) : this()
		{
			// deserialize block
			byte[] data = (byte[])info.GetValue("Data", typeof(byte[]));
			// The stream is read-only, because Import only needs to read the saved binary block.
			MemoryStream block = new MemoryStream(data, false);
			// The instance is fully built by this() before the saved state is imported over the
			// defaults.
			Import(FileFormat.Binary, block);
		}

		/// <summary>
		/// The Conditional attribute makes the compiler drop every call to this method, including
		/// evaluation of its arguments, unless the symbol NEVER is defined.
		/// </summary>
		[Conditional("NEVER")]
		private static void HandleHotSpot(IHotSpot param0)
		{
		}

		// events are always raised
		private Boolean AllowEvents {
			// Because this is always true, every On... method raises its event whenever a handler
			// is attached.
			get { return true; }
		}

		/// <summary>
		/// Updates the gallery commands if needed and lays out the chart.
		/// </summary>
		private void RefreshGalleryLayout()
		{
			// This uses the same threshold of 20 as ShouldSerializeGalleryAttributes: only
			// galleries above it update their commands.
			if ((int)globalAttributes.Attributes.gallery > 20)
				UpdateCommands(RepaintFlags.CommandsGallery);
			PerformLayout();
			// Initialization is finalized only after PerformLayout, and the highlight attributes
			// are then applied to the laid-out chart.
			layoutManager.FinalizeInitialization();
			layoutManager.SetHighlightAttributes(highlightAttributes);
		}

		/// <summary>
		/// Determines if the object is initializing from the designer output.
		/// </summary>
		internal Boolean IsInitializingFromDesignerOutput {
			get { return initializingDepth != 0; }
		}

		/// <summary>
		/// Exports data to a binary stream.
		/// </summary>
		/// <param name="info">The serialization info object.</param>
		/// <param name="context">The serialization context object.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// save current object state as a binary block
			MemoryStream block = new MemoryStream();
			Export(FileFormat.Binary, block);
			byte[] data = block.ToArray();
			// The key "Data" must match the one read by the deserialization constructor.
			info.AddValue("Data", data);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			GetObjectData(info, context);
		}

		/// <summary>
		/// Called at runtime to see if painting operations are allowed within the current paint.
		/// </summary>
		internal bool CanDrawGraphics(IGraphicsEx g)
		{
			// always allow painting operations
			return true;
		}

		/// <summary>
		/// Calls to this method are removed at compile time unless NEVER is defined, so callers
		/// cannot rely on it running.
		/// </summary>
		[Conditional("NEVER")]
		internal void ResetDesignState()
		{
		}

		/// <summary>
		/// Calls are compiled away unless NEVER is defined, so no link handler is ever removed
		/// through this method.
		/// </summary>
		[Conditional("NEVER")]
		internal void RemoveLinkHandler(ILink param0)
		{
		}

		/// <summary>
		/// Gets a string that uniquely identifies this chart.
		/// </summary>
		internal String ClientID
		{
			get
			{
				// check name first
				String uniqueId = Name;
				// An unnamed chart falls back to a fixed id, so two unnamed charts under the same
				// parent share an id.
				if (string.IsNullOrEmpty(uniqueId))
					uniqueId = "Chart1";			// we need a generic id
				// then check to see if there is a parent with a Name and if so prefix with that
				if (Parent != null)
				{
					String parentName = Parent.Name;
					if (parentName != null)
						uniqueId = parentName + "." + uniqueId;
				}
				// prefix with the product name if available
				if (!string.IsNullOrEmpty(System.Windows.Forms.Application.ProductName))
					uniqueId = System.Windows.Forms.Application.ProductName + "." + uniqueId;
				// The id has the form Product.Parent.Name, with each prefix added only when it is
				// available.
				return uniqueId;
			}
		}

		/// <summary>
		/// Gets the language to use for user-visible strings.
		/// </summary>
		private System.Globalization.CultureInfo CultureResource
		{
			// The explicitly set culture is used only when property 15 has been set; otherwise the
			// current UI culture applies.
			get { return propertyManager.IsSet(15) ? culture : System.Globalization.CultureInfo.CurrentUICulture; }
		}

		/// <summary>
		/// Gets the default size for the control. Overridden.
		/// </summary>
		protected override Size DefaultSize
		{
			get { return new Size(375, 250); }
		}

		/// <summary>
		/// Gets a value indicating whether an input key should be processed.
		/// </summary>
		/// <param name="keyData">A <see cref="Keys"/> representing the key to check.</param>
		/// <returns>True, if the key presses is somehow needed by the chart for navigation; False otherwise.</returns>
		protected override Boolean IsInputKey(Keys keyData) {
			// Arrow, paging, Home and End keys are claimed here so the chart receives them instead
			// of the form using them to move focus.
			switch (keyData) {
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
				case Keys.Home:
				case Keys.End:
					return true;
				default:
					return base.IsInputKey(keyData);
			}
		}

		/// <summary>
		/// Sets formatting that should be inherited by child controls based on the BindingContext. Overridden.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnBindingContextChanged(EventArgs e) {
			// The cached binding source is cleared before the base class raises the event, so
			// handlers see a reset binding.
			bindingListSource = null;
			DataSourceSettings.ResetBinding();
			base.OnBindingContextChanged(e);
		}

		/// <summary>
		/// Called when a handle is first created. Overridden.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e) {
			// The frame gets a size before the base raises HandleCreated, so anything reacting to
			// the new handle finds the chart already sized.
			if (!frame.HasSize)
				OnResize(e);
			base.OnHandleCreated(e);
		}

		/// <summary>
		/// Called when the visible state of the chart changes. Overridden.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			// While this flag is set, visibility changes are not passed on to the bars and no
			// repaint is done.
			if ((stateFlags & RenderOptions.Flag14) != 0)
				return;
			frame.SendBarEvent(BarEvent.ParentVisible, Visible);
			if (Visible)
				FinishPopupsOutside();
			// recalculate layout if it is pending while becoming visible
			if (Visible && (scaleInfo.m_pendingUpdates & RepaintFlags.RecalcLayout) != 0) {
				// The chart is painted immediately to a paint DC, so a layout that was postponed
				// while hidden is finished as soon as the chart shows.
				IGraphicsEx dc = CreateGraphicsEx();
				PaintChart(dc, false);
				((IDisposable)dc).Dispose();
			}
		}

		/// <summary>
		/// Gets or sets whether the chart is in tool tip mode during design-time.
		/// </summary>
		[SysaVo.WinForms.Internal.HiddenAPI]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Boolean DesignToolTipMode {
			get { return designToolTipMode; }
			set {
				ChartSnapshotAdornment decorator = frame == null ? null : frame.Background as ChartSnapshotAdornment;
				if (value) {
					if (decorator == null) {
						decorator = new ChartSnapshotAdornment(this);
						decorator.Attach();
					}
				} else if (decorator != null) {
					decorator.Detach();
				}
				// update flag
				ShowToolTipPanel(value);
				// The field must be updated after ShowToolTipPanel, because that method compares
				// the new value with designToolTipMode and returns early when they match.
				designToolTipMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the panel that holds the contents of tool tips.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Control ToolTipContentPanel {
			get { return layoutManager.GetToolTipContentPanel(); }
			set { layoutManager.SetToolTipContentPanel(value); }
		}

		// ShowToolTipPanel method
		// Shows or hides the tool tip panel when the design tool tip mode changes.
		private void ShowToolTipPanel(Boolean inDesignMode) {
			// performs all design tool tip updates on value change
			if (inDesignMode == designToolTipMode)
				return;
			// Layout is suspended while the panel is added or removed and the control is resized,
			// so only one layout runs at ResumeLayout.
			SuspendLayout();
			Control toolPanel = ToolTipContentPanel;
			if (inDesignMode) {
				// A disposed panel cannot be shown again, so a new one replaces it.
				if (toolPanel == null || toolPanel.IsDisposed) {
					toolPanel = new System.Windows.Forms.Panel();
					ToolTipContentPanel = toolPanel;
				}
				if (!Controls.Contains(toolPanel))
					Controls.Add(toolPanel);
				// The panel is placed at ToolTipOffset, which is the same offset FitToControl uses
				// to work out the size.
				toolPanel.Location = new Point(ToolTipOffset.Width, ToolTipOffset.Height);
			} else {
				if (toolPanel == null)
					return;
				// remove our tooltip when we are not designing
				if (Controls.Contains(toolPanel))
					Controls.Remove(toolPanel);
			}
			FitToControl(toolPanel, inDesignMode);
			// done updating
			ResumeLayout();
			Invalidate();
		}

		// FitToControl
		// Enlarges the control so the tool tip panel fits, or restores the previous size.
		private void FitToControl(Control toolTipPanel, Boolean inDesignMode) {
			if (!inDesignMode) {
				// Restores the size that was saved when design mode was entered, undoing any
				// enlargement made for the panel.
				Size = preferredSize;
				return;
			}
			Int32 offset = 15;
			// store old size
			preferredSize = Size;
			Boolean scrollX = false;
			// if control too small, enlarge it
			if (Size.Width < ToolTipOffset.Width + toolTipPanel.Width + offset) {
				scrollX = true;
			}
			if (Size.Height < ToolTipOffset.Height + toolTipPanel.Height + offset) {
				scrollX = true;
			}
			// When either dimension is too small, both are reset to the minimum fit. With the
			// example numbers, a 300 by 50 control becomes 225 by 125, so its width shrinks.
			if (scrollX) {
				Size = new Size(ToolTipOffset.Width + toolTipPanel.Width + offset, ToolTipOffset.Height + toolTipPanel.Height + offset);
			}
			// display toolpanel
			toolTipPanel.Visible = true;
		}

		#region WinForms overrides and functions
		protected override void CreateHandle()
		{
			// listen for components being removed while designing
			if (DesignMode)
			{
				// The component change service is only requested in design mode, where the
				// designer provides it.
				IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
				changeService.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
			}
			// Subscribing before the base creates the handle means removals that happen during
			// handle creation are also reported.
			base.CreateHandle();
		}
		#endregion

	}
}
