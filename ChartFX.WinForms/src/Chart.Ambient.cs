/*
 * Explicit interface members through which the chart's data, series, axis and legend objects query
 * the chart and report changes to it. Series queries resolve each index through GetSeries and
 * answer from that series' attributes. Data notifications resync series attributes, update
 * calculators and conditional attributes, drop the cached list views offered for binding, refresh
 * the "All" currency manager, and queue repaints or scale recalculation. Shared state kept here
 * includes the overlay item list, the legend item cache, chartData and scaleInfo's pending
 * updates.
 */
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
namespace ChartFX.WinForms
{
	public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, SysaVo.WinForms.Internal.IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
	{
		bool IAmbient.DesignMode => IsDesignMode;

		bool IAmbient.HasDataSource => DataSource != null;

		bool IAmbient.IsSeriesVisible(int series)
		{
			return GetSeries(series).Visible;
		}

		bool IAmbient.IsSeriesStacked(int series)
		{
			SeriesAttributes seriesAttributes = GetSeries(series);
			// A series counts as stacked only when its gallery type carries the Stacked property
			// bit; otherwise its own Stacked setting is ignored and false is returned.
			if ((seriesAttributes.TypeProp & GalleryProp.Stacked) == 0)
			{
				return false;
			}
			return seriesAttributes.Stacked;
		}

		void IAmbient.GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY)
		{
			SeriesAttributes seriesAttributes = GetSeries(series);
			axisX = seriesAttributes.AxisX;
			axisY = seriesAttributes.AxisY;
		}

		void IAmbient.OnDataFieldAdded(DataField field)
		{
			// Fields announced while designer output is being applied are not added.
			if (IsInitializingFromDesignerOutput)
			{
				return;
			}
			// Null fields, ReferenceDataField instances and fields with an empty DataPath are
			// never registered.
			if (field == null || field is ReferenceDataField || string.IsNullOrEmpty(field.DataPath))
			{
				return;
			}
			// Lookup by ID keeps a field from being added twice; the cast to Collection<DataField>
			// reaches the Add method.
			if (DataSourceSettings.DataFields.Find(field.ID) == null)
			{
				((Collection<DataField>)DataSourceSettings.DataFields).Add(field);
			}
			// The field is also added to the current analysis view, but only when analysis views
			// exist and one is current.
			if (analysisViews == null || DataAnalysisViews.Current == null)
			{
				return;
			}
			if (DataAnalysisViews.Current.DataFields.Find(field.ID) == null)
			{
				((Collection<DataField>)DataAnalysisViews.Current.DataFields).Add(field);
			}
		}

		void IAmbient.ReplaceAxis(Axis oldAxis, Axis newAxis)
		{
			using (IEnumerator<SeriesAttributes> enumerator = Series.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SeriesAttributes current = enumerator.Current;
					// The cast means newAxis must be the same axis kind as the one it replaces, or
					// an InvalidCastException is thrown.
					if (current.AxisX == oldAxis)
					{
						current.AxisX = (AxisX)newAxis;
					}
					else if (current.AxisY == oldAxis)
					{
						current.AxisY = (AxisY)newAxis;
					}
				}
			}
			// The global attributes get the same replacement, checking the X axis before the Y
			// axis.
			if (globalAttributes.AxisX == oldAxis)
			{
				globalAttributes.AxisX = (AxisX)newAxis;
			}
			else
			{
				if (globalAttributes.AxisY != oldAxis)
				{
					return;
				}
				globalAttributes.AxisY = (AxisY)newAxis;
			}
		}

		void IAmbient.RegisterOverlayItem(IOverlayItem item)
		{
			// The list is created on the first registration.
			if (overlayItems == null)
			{
				overlayItems = new List<IOverlayItem>();
			}
			// A repeated registration is ignored, so DrawingAsOverlay is set only once and cleared
			// again by UnregisterOverlayItem.
			if (!overlayItems.Contains(item))
			{
				overlayItems.Add(item);
				item.DrawingAsOverlay = true;
			}
		}

		void IAmbient.UnregisterOverlayItem(IOverlayItem item)
		{
			if (overlayItems != null && overlayItems.Contains(item))
			{
				overlayItems.Remove(item);
				item.DrawingAsOverlay = false;
			}
		}

		ICommand IAmbient.GetCommand(CommandId command)
		{
			// Command ids are offset by 29440 from their index in Commands; for example an id of
			// 29441 maps to index 1.
			return ((ICommandCollection)Commands).GetCommandFromIndex((int)command - 29440);
		}

		ScaleInfoBase IAmbient.ScaleInfo => scaleInfo;

		AttributesBase IAmbient.GlobalAttributes
		{
			get
			{
				if (globalAttributes == null)
				{
					return null;
				}
				return globalAttributes.Attributes;
			}
		}

		void IAmbient.PrepareGraphics(IGraphicsEx graphics)
		{
			SmoothFlags smooth = smoothFlags;
			if (BorderColors.UseSimpleSmoothing())
			{
				// Clears bits 0x10 and 0x20 of the chart's smoothing flags, so flags of 0x3F
				// become 0x0F.
				smooth &= (SmoothFlags)(~0x30);
			}
			graphics.Smooth = smooth;
		}

		IHighlightManager IAmbient.HighlightManager => highlightAttributes;

		AllSeriesCalculator IAmbient.Calculators => AllSeries.AllCalculators;

		ILegendItemCollection[] IAmbient.LegendBoxItems
		{
			get
			{
				// The array is built once and reused until ReloadLegendBox clears it. The order is
				// series, conditional attributes, the X axis, each axis's custom grid lines and
				// sections when they hold non-default content, legend custom items, and the
				// gallery type if it supplies legend items.
				if (legendItemCache == null)
				{
					List<ILegendItemCollection> list = new List<ILegendItemCollection>();
					list.Add(Series as ILegendItemCollection);
					if (this.ConditionalAttributesCollection != null)
					{
						list.Add((ILegendItemCollection)this.ConditionalAttributesCollection);
					}
					list.Add((ILegendItemCollection)AxisX);
					Axis[] array = GetAllAxes(true);
					foreach (Axis axis in array)
					{
						if (axis.ShouldSerializeCustomGridLines())
						{
							list.Add(axis.CustomGridLines as ILegendItemCollection);
						}
						if (axis.ShouldSerializeSections())
						{
							list.Add(axis.Sections as ILegendItemCollection);
						}
					}
					if (legendBox != null && legendBox.ShouldSerializeCustomItems())
					{
						list.Add(legendBox.CustomItems as ILegendItemCollection);
					}
					if (globalAttributes.GalleryType is ILegendItemCollection)
					{
						list.Add(globalAttributes.GalleryType as ILegendItemCollection);
					}
					legendItemCache = new ILegendItemCollection[list.Count];
					list.CopyTo(legendItemCache);
				}
				return legendItemCache;
			}
		}

		void IAmbient.ReloadLegendBox()
		{
			legendItemCache = null;
		}

		void IAmbient.UpdateScaleInfo(IGraphicsEx graphics, bool measure, System.Drawing.Rectangle bounds)
		{
			// Measuring needs non-empty bounds; a measure request with empty bounds falls through
			// to ApplyLayout.
			if (measure && !bounds.IsEmpty)
			{
				MeasureLayout(graphics, measure, ref bounds);
			}
			else
			{
				ApplyLayout(graphics, measure);
			}
		}

		void IAmbient.RemoveSeriesAttributes(int series)
		{
			if (SeriesAttributes != null)
			{
				SeriesAttributes.RemoveAndShift(series);
			}
		}

		/// <summary>
		/// A null extensions list makes the lifted comparison false.
		/// </summary>
		bool IAmbient.HasExtensions => extensions?.Count > 0;

		void IDataAmbient.DataSizeChanged(IData data)
		{
			// Only the chart's own data resyncs series attributes, but every size change triggers
			// a layout recalculation and gallery check.
			if (data == chartData && SeriesAttributes != null)
			{
				SeriesAttributes.SyncWithData(chartData);
			}
			Repaint(RepaintFlags.RecalcLayout | RepaintFlags.GalleryCheck);
		}

		void IDataAmbient.DataChanged(IData data)
		{
			AllSeries.AllCalculators.Update(data);
			// Extensions and gallery data conversion run only for changes in dataValues;
			// calculators are updated for any data.
			if (data == dataValues)
			{
				if (extensions != null)
				{
					extensions.Invoke(LoadStage.Stage2, IDataXMethod.DataChanged, new object[0]);
				}
				if (globalAttributes.GalleryTypeEx != null)
				{
					globalAttributes.GalleryTypeEx.ConvertData();
				}
			}
			if (this.ConditionalAttributesCollection != null)
			{
				this.ConditionalAttributesCollection.Recalculate();
			}
			// The list the chart offers to bound controls is built again from the new data.
			bindingListSource = null;
			randomAccessProvider = null;
			// Contains is checked first because the BindingContext indexer creates a binding
			// manager when none exists.
			if (BindingContext != null && BindingContext.Contains(this, "All"))
			{
				CurrencyManager currencyManager = BindingContext[this, "All"] as CurrencyManager;
				if (currencyManager != null && currencyManager.List != null)
				{
					currencyManager.Refresh();
				}
			}
			OnDataChanged(EventArgs.Empty);
			// Stacked values change the totals drawn on the scale, so a scale recalculation is
			// requested.
			if (globalAttributes.Attributes.stacked != 0 || globalAttributes.HasMultiFlag(MultiFlag.Stacked))
			{
				Repaint(RepaintFlags.RecalcScale);
			}
		}

		void IDataAmbient.AdjustAxesScale()
		{
			Axis[] array = GetAllAxes(true);
			for (int i = 0; i < array.Length; i++)
			{
				Axis axis = array[i];
				// Axes with a fixed minimum or maximum keep their scale.
				if (!axis.HasFixedMin && !axis.HasFixedMax)
				{
					axis.AdjustScale();
				}
			}
		}

		void IDataAmbient.ResetAxesScale()
		{
			// Under this state flag, or while a pending scale recalculation is worked off, scales
			// reset right away. Otherwise the reset waits as a pending scale update.
			if ((stateFlags & RenderOptions.Flag13) != 0 || recalculatingScale)
			{
				Axis[] array = GetAllAxes(true);
				for (int i = 0; i < array.Length; i++)
				{
					Axis axis = array[i];
					axis.ResetScale(false);
				}
			}
			else
			{
				// Outside those cases the reset is deferred as a pending scale recalculation.
				scaleInfo.m_pendingUpdates |= RepaintFlags.RecalcScale;
			}
		}

		ILabelCollection IDataAmbient.GetSeriesLegend(IData data)
		{
			// Data other than chartData takes its labels from the geometry state when one exists.
			if (geometryState != null && data != chartData)
			{
				return geometryState.SeriesLabels;
			}
			return Series as ILabelCollection;
		}

		ILabelCollection IDataAmbient.GetValuesLegend(IData data, bool keys)
		{
			if (geometryState != null && data != chartData)
			{
				if (keys)
				{
					return geometryState.KeyLabels;
				}
				return geometryState.ValueLabels;
			}
			if (keys)
			{
				return AxisX.KeyLabels as ILabelCollection;
			}
			return AxisX.Labels as ILabelCollection;
		}

		void IDataAmbient.ReadFromDataProvider(IDataProvider provider)
		{
			DataSourceSettings.ReadFrom(provider);
		}

		void IDataAmbient.SetData(DataValues values)
		{
			chartData = values;
			// scaleInfo reads the data again after the chart's data object is replaced.
			scaleInfo.GetData();
		}

		void IDataAmbient.ClearBindings()
		{
			// Bindings are cleared only in design mode; at run time the call does nothing.
			if (IsDesignMode)
			{
				ClearBindings();
			}
		}

		object IDataAmbient.GetDataItemByIndex(int series, int point)
		{
			return GetDataValueAt(series, point);
		}

		DataFieldCollection IDataFieldContainer.DataFields => DataSourceSettings.DataFields;

		void IDataFieldContainer.InvalidateData(ListChangedEventArgs e)
		{
			((IDataFieldContainer)DataSourceSettings).InvalidateData(e);
		}
	}
}
