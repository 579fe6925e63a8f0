/*
 * Supports a chart's data-analysis views, licensing, command handling, disposal and chart-area
 * painting. BuildItemsFilter and SetViewParameters copy the values an item has for a set of data
 * fields into a view's filter or parameters, and PerformDrillUp moves the current view back to its
 * parent. Command handling is set up lazily: InitializeCommands fills the command collection,
 * EnsureCommandHandler attaches one handler and reattaches it whenever the collection instance
 * changes, and DispatchCommand routes through that handler. The license members work on the static
 * ChartLicenseProvider.CurrentLicense, shared by every chart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;

namespace ChartFX.WinForms
{
	public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, SysaVo.WinForms.Internal.IPaintDCHost, IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, SysaVo.WinForms.Data.Internal.IDataFieldContainer, IReversibleOperationProvider, System.Runtime.Serialization.ISerializable, ISupportInitialize, IHitTestHandler
	{
		/// <summary>
		/// Builds one AND chain that keeps only rows whose values match the item's value for every
		/// field. The first operand is ANDed onto the parent's tree when the parent is a tree
		/// condition, otherwise it starts the tree alone, and each later operand is ANDed onto the
		/// result. Example: fields A and B with a tree parent P give And(And(P, A=a), B=b). With no
		/// fields, no operand is added and the parent is not included.
		/// </summary>
		private void BuildItemsFilter(IFilteringCondition parentFilter, IDataAnalysisTransformer transformer, DataFieldCollection fields, object item)
		{
			IOperand<bool> operand;
			ITreeFilteringCondition condition;
			TreeFilteringCondition condition2 = new TreeFilteringCondition();
			foreach (DataField field in fields)
			{
				IDataFieldEx ex = field;
				// The field's group membership decides how the field's leaf operand is compared
				// with a leaf holding the item's value.
				operand = ((IGroupMembershipEx) field.GroupMembership).CreateFilterCondition(ex.CreateLeafOperand(), ex.CreateLeafOperand(field.GetValue(item)));
				if (condition2.Tree != null)
				{
					condition2.Tree = new And(condition2.Tree, operand);
					continue;
				}
				if ((condition = parentFilter as ITreeFilteringCondition) != null)
				{
					condition2.Tree = new And(condition.Tree, operand);
				}
				else
				{
					condition2.Tree = operand;
				}
			}
			transformer.ItemsFilter = condition2;
		}

		/// <summary>
		/// Each parameter takes the value its own data field has on item, so the parameters
		/// describe that item.
		/// </summary>
		private void SetViewParameters(DataAnalysisView view, object item)
		{
			foreach (DataAnalysisViewParameter parameter in view.Parameters)
			{
				parameter.Value = parameter.DataField.GetValue(item);
			}
		}

		internal void LoadCurrentView()
		{
			// Only a current view that is not loaded yet is applied, so repeated calls do not
			// reapply it. An absent or empty collection does nothing.
			if (this.analysisViews != null && this.analysisViews.Count != 0 && !this.analysisViews.Current.IsLoaded)
			{
				this.analysisViews.Current.ApplyToChart(this);
			}
		}

		/// <summary>
		/// Returns the first series whose Y or YFrom binding has this ID, checking Y before YFrom
		/// for each series in order. A null ID, no series or no match gives null.
		/// </summary>
		internal SeriesAttributes FindSeriesByBinding(string id)
		{
			if (id != null && this.SeriesAttributes != null)
			{
				foreach (SeriesAttributes attributes in this.SeriesAttributes)
				{
					if ((object.ReferenceEquals(attributes.Bindings.Y, null) == false) && attributes.Bindings.Y.ID == id)
					{
						return attributes;
					}
					if ((object.ReferenceEquals(attributes.Bindings.YFrom, null) == false) && attributes.Bindings.YFrom.ID == id)
					{
						return attributes;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first X axis whose label binding has this ID, or null.
		/// </summary>
		internal AxisX FindAxisXByBinding(string id)
		{
			if (id != null && this.AxisXCollection != null)
			{
				foreach (AxisX axis in this.AxisXCollection)
				{
					if ((object.ReferenceEquals(axis.Bindings.Label, null) == false) && axis.Bindings.Label.ID == id)
					{
						return axis;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Simulates that a user has pressed the 'Drill up button'
		/// </summary>
		public void PerformDrillUp()
		{
			// Nothing happens while the drill-up command is hidden.
			if (DrillUpCommandVisible)
			{
				DrillDownEventArgs args = new DrillDownEventArgs(null, DrillDownDirection.Up);
				OnDrillDown(args);
				// A handler that sets Handled keeps the chart from changing the view itself.
				if (args.Handled)
				{
					return;
				}
				DataAnalysisViews.Current = DataAnalysisViews.Current.Parent;
				// The command with ID 29546 stays visible only while the new current view still
				// has a parent to go back to.
				Commands[29546].Visible = !(DataAnalysisViews.Current.Parent == null);
				Repaint(RepaintFlags.Invalidate);
				UndoRedo.ClearHistory();
			}
		}

		private void DisposeMembers()
		{
			stateFlags |= RenderOptions.Flag13 | RenderOptions.Flag14;
			if (stringResources != null)
			{
				stringResources.Dispose();
				stringResources = null;
			}
			// The second argument is true when Flag9 is clear. SetChartFont sets Flag9 when it
			// receives a font and clears it on null, so both places pass the same test.
			BorderColors.DisposeFont(ref chartFont, (stateFlags & RenderOptions.Flag9) == 0);
			if (globalAttributes != null) ((IDisposable) globalAttributes).Dispose();
			if (frame != null) frame.Dispose();

			if (adornment != null)
			{
				((IDisposable) adornment).Dispose();
				// Nulling the field lets later checks see that the adornment is gone.
				adornment = null;
			}

			ApplyUpdateFlags(ChartFlags.Flag18);

			if (scaleInfo.m_engine3D != null)
			{
				((IDisposable) scaleInfo.m_engine3D).Dispose();
			}

			((IDisposable) AxisXCollection).Dispose();
			((IDisposable) PaneCollection).Dispose();

			BorderColors.DisposeObject(toolBar);
			BorderColors.DisposeObject(bottomToolBar);
			BorderColors.DisposeObject(legendBox);
			BorderColors.DisposeObject(dataGrid);
			BorderColors.DisposeObject(highlightAttributes);
			BorderColors.DisposeObject(printer);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetLicenseString(string licenseString)
		{
			// Both static license entry points load resources before they touch the provider.
			EnsureResourcesLoaded();
			// A null string clears the current license for every chart, since CurrentLicense is
			// static.
			if (licenseString == null)
			{
				ChartLicenseProvider.CurrentLicense = null;
				return;
			}

			SubscriptionLicense key = ChartLicenseProvider.CurrentLicense;
			// A string is applied only when no license is current; an existing license is kept as
			// it is.
			if (key == null)
			{
				key = new SubscriptionLicense(typeof(Chart));
				key.SetLicenseKey(licenseString);
				ChartLicenseProvider.CurrentLicense = key;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsLicensed()
		{
			EnsureResourcesLoaded();

			SubscriptionLicense key = ChartLicenseProvider.CurrentLicense;
			if (key == null)
			{
				// With no current license, one is obtained through LicenseHelper with a new
				// provider, and the result is not stored back.
				key = LicenseHelper.GetLicense(null, typeof(Chart), null, false, new ChartLicenseProvider());
			}

			if (key == null)
			{
				return false;
			}
			else
			{
				// The chart counts as licensed only when the license state equals the default
				// RenderFlags value.
				return (key.GetLicenseState() == default(RenderFlags));
			}
		}

		/// <summary>
		/// Sets the key and the state. For a design-time-only license with a check pending, a true
		/// result from TickCheckCounter ends the static pending check, and a false result clears
		/// this license's flags.
		/// </summary>
		private static void ApplyLicense(SubscriptionLicense license, string licenseString, RenderFlags flags)
		{
			license.SetLicenseKey(licenseString);
			license.SetLicenseState(flags);
			if (license.IsDesignTimeOnly() && SubscriptionLicense.GetPendingCheck())
			{
				if (license.TickCheckCounter())
				{
					SubscriptionLicense.SetPendingCheck(false);
				}
				else
				{
					license.ClearFlags();
				}
			}
		}

		internal SubscriptionLicense License
		{
			get
			{
				return layoutEngine;
			}
		}

		internal ChartFX.WinForms.Internal.IFrame Frame
		{
			get
			{
				return frame;
			}
		}

		internal CollectionState ActionBar
		{
			get
			{
				// Created on first use, registered with the property manager under key 48, and
				// given the chart as its frame ambient.
				if (actionBar == null)
				{
					actionBar = this.propertyManager.Set(new CollectionState(), 48);
					actionBar.SetAmbient((IFrameAmbient) this);
				}
				return actionBar;
			}
		}

		internal int ToolTipSelectedSeries
		{
			get
			{
				return toolTipSeriesIndex;
			}
		}

		internal int ToolTipSelectedPoint
		{
			get
			{
				return pendingUpdates;
			}
		}

		internal void SetChartFont(System.Drawing.Font font)
		{
			this.propertyManager.Set(font, 22);

			// Passing the current font again does not dispose it.
			if (font != chartFont)
			{
				BorderColors.DisposeFont(ref chartFont, (stateFlags & RenderOptions.Flag9) == 0);
			}

			if (font != null)
			{
				chartFont = font;
				stateFlags |= RenderOptions.Flag9;
			}
			else
			{
				chartFont = null;
				stateFlags &= ~RenderOptions.Flag9;
			}

			// Margins and layout are recomputed and the chart is invalidated, because text sizes
			// can change with the font.
			Repaint(RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin
				| RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll);
		}

		internal void EnsureCommandHandler(bool reattach)
		{
			// Creating the handler forces an attach.
			if (interactionHandler == null)
			{
				interactionHandler = new ChartCommands();
				reattach = true;
			}
			// A command collection made or loaded since the handler was attached gets it too.
			if (!ReferenceEquals(handledCommands, commands))
				reattach = true;
			if (reattach)
			{
				handledCommands = commands;
				interactionHandler.Attach(this);
			}
		}

		/// <summary>The command collection the command handler listens to.</summary>
		private SysaVo.WinForms.CommandCollection handledCommands;

		internal void InitializeCommands(bool reset, bool full, bool extended)
		{
			// A missing collection forces a full reset, so InitCommands always fills a new
			// collection completely.
			if (commands == null)
			{
				commands = new SysaVo.WinForms.CommandCollection();
				reset = true;
				full = true;
			}
			if (reset)
			{
				ChartCommands.InitCommands(this, full, extended);
				// The chart handles the commands its toolbar, menus and context menus raise.
				EnsureCommandHandler(false);
			}
		}

		internal void UpdateCommands(RepaintFlags flags)
		{
			// Does nothing until a command handler exists.
			if (interactionHandler != null)
			{
				interactionHandler.RefreshCommands(flags);
			}
		}

		internal void DispatchCommand(object sender, SysaVo.WinForms.Internal.CommandsEventArgs args)
		{
			// Makes sure a handler exists and is attached to the current collection before
			// dispatching.
			EnsureCommandHandler(false);
			interactionHandler.DispatchCommand(sender, args);
		}

		private void AddDockableBar(ChartFX.WinForms.Internal.IDockableBar bar)
		{
			frame.AddBar(bar, IsDesignMode);
			// Bars added while double buffering is off are told to turn it off too.
			if ((chartStyles & ChartStyles.DoubleBuffer) == 0)
			{
				bar.BarEvent(BarEvent.SetDoubleBuffer, false);
			}
		}

		private void RemoveAllBars(bool all)
		{
			if (frame != null)
			{
				frame.RemoveAll(all);
			}
		}

		internal SeriesPainter PaintChartArea(ChartFX.WinForms.Adornments.Internal.PaintBar paintBar, SysaVo.WinForms.Internal.IGraphicsEx graphics, System.Drawing.Rectangle bounds)
		{
			// Painting is clipped to bounds. Afterwards the clip is reset and the region is
			// disposed.
			GraphicsRegion region = graphics.CreateRegion(bounds);
			graphics.Clip = region;

			// Background painting through the extensions runs only when the OnlyUserContent bit is
			// set and extensions exist.
			if ((paintBar & ChartFX.WinForms.Adornments.Internal.PaintBar.OnlyUserContent) != 0 && extensions != null)
			{
				extensions.Invoke(LoadStage.Stage1, (System.Enum)IPaintXMethod.PaintBackground, new object[]{graphics, scaleInfo.m_chartAreaBounds, scaleInfo.IsPrinting, scaleInfo.m_logicalUnitsX, scaleInfo.m_logicalUnitsY});
			}

			SeriesPainter painter = new SeriesPainter(this, graphics, paintBar);
			// The painter is kept as currentPainter and is also returned to the caller.
			currentPainter = painter;
			painter.PaintChart();
			graphics.Clip = null;
			region.Dispose();
			return painter;
		}
	}
}
