/*
 * Represents one pane of a chart: a slice of the plot area with its own y-axis collection,
 * optional title and background. A PropertyManager records which properties were explicitly set,
 * which drives persistence, reset-to-default and nested save/restore of the background, axes and
 * title. For layout, CalculateExtent stores the title margin. ComputeOffsets then reads that
 * margin to set the pane's offsets from the plot area's min and max edges, so it must run after
 * CalculateExtent. GetPlotRectangle, GetTitleRectangle, painting and hit testing all derive
 * geometry from those offsets. A hidden pane skips layout and painting and reports an empty plot
 * rectangle.
 */
using System;
using System.Drawing;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.UI;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;

namespace ChartFX.WinForms {
	/// <summary>
	/// Represents a Pane. Panes are almost invisible containers that subdivide the Chart area.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class Pane : MarshalByRefObject, IPropertyManagerContainer, IRequiresAmbient, IRequiresIndex, IPersistable, IVisualHitTestElement, IDisposable, ICommandContext {
		/// <summary>
		/// Property names handed to the PropertyManager; each name's position must equal the
		/// matching PropertyIds constant, e.g. "Proportion" at 1 and "Visible" at 7.
		/// </summary>
		private static readonly string[] s_hc = new string[]{ "Index","Proportion","Separation","BackColor","Background","Axes","Title","Visible" };

		/// <summary>
		/// Indexes into s_hc and into the property store; reordering either side breaks
		/// ShouldSerialize, Set and Reset lookups.
		/// </summary>
		private static class PropertyIds {
			public const int Index2=0;
			public const int Proportion2=1;
			public const int Separation3=2;
			public const int BackColor2=3;
			public const int Background2=4;
			public const int Axes2=5;
			public const int Title2=6;
			public const int Visible2=7;
		}
		
		/// <summary>
		/// Tracks which properties were set or made dirty and answers ShouldSerialize for Save and
		/// Load.
		/// </summary>
		private PropertyManager m_propertyStore=new PropertyManager(s_hc,new int[1]);

		private IAmbient m_ambient;
		private Color m_backColor;
		private Title m_title;
		/// <summary>
		/// Pixel distances trimmed from the plot area's min and max edges to get this pane's slice;
		/// ComputeOffsets sets them and ResetOffsets zeroes them.
		/// </summary>
		private int m_offsetFromMin;
		private int m_offsetFromMax;
		/// <summary>
		/// Relative share of the plot area that this pane takes in ComputeOffsets; the default is
		/// 1.
		/// </summary>
		private double m_proportion;
		/// <summary>
		/// Negative means automatic, so CalculateExtent uses TITLE_DEFAULT_SEPARATION or
		/// SIDE_MIN_MARGIN instead.
		/// </summary>
		private int m_separation;
		/// <summary>
		/// Holds -1 until CalculateExtent runs; ComputeOffsets and GetTitleRectangle read it.
		/// </summary>
		private int m_titleMargin;
		private IAdornment m_background;
		private int m_index;
		private bool m_visible;
		private AxisYCollection m_axisCollection;

		/// <summary>
		/// Gap used when there is no title, automatic separation is active and skipMinimum is
		/// false.
		/// </summary>
		private const int SIDE_MIN_MARGIN=15;
		/// <summary>
		/// Gap added below a visible title when separation is automatic.
		/// </summary>
		private const int TITLE_DEFAULT_SEPARATION=4;

		/// <summary>
		/// Built anew on every access, pairing each child container with its property id so that
		/// save, restore and dirty operations recurse into the background, axes and title in that
		/// order.
		/// </summary>
		private PropertyManager.ContainerCollection NestedContainers {
			get {
				PropertyManager.ContainerCollection ret=new PropertyManager.ContainerCollection(3);
                ret.Add((m_background as IPropertyManagerContainer),PropertyIds.Background2);
				ret.Add(AxisCollection,PropertyIds.Axes2);
				ret.Add(m_title,PropertyIds.Title2);
				return ret;
			}
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
			// Saves this pane's own state at the current level first, then the children one level
			// deeper starting at index 0; RestorePropertyManagers reads in the same order, so the
			// two must change together.
			m_propertyStore.SaveState(savedPropertyManagers, level, index);
			// Both outputs start false, and the nested call then accumulates into them by ref.
			isAnyPropertySet=isAnyPropertyDirty=false;
			NestedContainers.ResolveNestedProperties(ref m_propertyStore,savedPropertyManagers,level+1,0,reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

        /// <summary>
        /// Forwards to the protected virtual method so that derived panes can override the
        /// interface behavior.
        /// </summary>
        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
        }

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
			// Mirrors ResolveNestedProperties: own state first, then the children at level+1.
			m_propertyStore.RestoreFromState(savedPropertyManagers,level,index);
			NestedContainers.RestorePropertyManagers(ref m_propertyStore,savedPropertyManagers,level+1,0,reverseOperations);
		}

        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations) {
            RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
        }

		/// <summary>
		/// Clears dirty flags through the nested containers, using this pane's store.
		/// </summary>
		protected virtual void ResetDirty() {
			NestedContainers.ResetDirty(ref m_propertyStore);
		}

        void IPropertyManagerContainer.ResetDirty() {
            ResetDirty();
        }

		/// <summary>
		/// Marks set properties dirty across the nested containers.
		/// </summary>
		protected virtual void MakeSetDirty() {
			NestedContainers.MakeSetDirty(ref m_propertyStore);
		}

        void IPropertyManagerContainer.MakeSetDirty() {
            MakeSetDirty();
        }

        void IPersistable.Save(IPersistWriter writer) {
            Save(writer);
        }

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer) {
			// The store's own data is written before any property, and Load reads it first as
			// well.
			m_propertyStore.Save(writer);
			// isCompact only controls whether Index is written.
			bool isCompact=(writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;
			FileContents fileContents=(FileContents)(writer.FileContents);

			// Index bypasses ShouldSerialize and is written whenever the output is not compact.
			if (!isCompact)
				writer.Write("Index",m_index);

			if (m_propertyStore.ShouldSerialize(writer,PropertyIds.Proportion2))
				writer.Write("Proportion",m_proportion);

			if (m_propertyStore.ShouldSerialize(writer,PropertyIds.Separation3))
				writer.Write("Separation",m_separation);

			// BackColor and Background are written only when the writer's FileContents includes
			// ColorsAndStyles.
			if ((fileContents & FileContents.ColorsAndStyles) != 0) {
				if (m_propertyStore.ShouldSerialize(writer,PropertyIds.BackColor2))
					writer.Write("BackColor",m_backColor);

				if (m_propertyStore.ShouldSerialize(writer,PropertyIds.Background2))
					writer.WriteObject("Background",m_background,null);
			}

			if (m_propertyStore.ShouldSerialize(writer,PropertyIds.Axes2))
				writer.WriteCollection("Axes",AxisCollection,typeof(AxisYCollection),typeof(AxisY));

			// The title needs both the Titles content flag and a positive ShouldSerialize answer.
			if ((fileContents & FileContents.Titles) != 0 && m_propertyStore.ShouldSerialize(writer,PropertyIds.Title2))
				writer.WriteObject("Title",m_title,typeof(Title));

			if (m_propertyStore.ShouldSerialize(writer,PropertyIds.Visible2))
				writer.Write("Visible",m_visible);
		}

        void IPersistable.Load(IPersistReader reader) {
            Load(reader);
        }

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader) {
			// Reads the store's state first, matching Save, so that the ShouldSerialize checks
			// below see the loaded flags.
			m_propertyStore.Load(reader);
			bool isCompact=(reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;
			// Unless KeepOldValues is requested, every property missing from the input is reset to
			// its default. With KeepOldValues, missing properties keep their current values.
			bool saveDefaultValues=(reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			FileContents fileContents=(FileContents)(reader.FileContents);

			// isAssigned is cleared before each property so that a successful earlier read cannot
			// suppress the next property's reset.
			bool isAssigned;
			if (!isCompact) {
				isAssigned=false;
				// Index is assigned straight to the field and is not recorded in the store.
				if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Index2)) {
					int index=0;
					isAssigned=reader.Read("Index",ref index);
					if (isAssigned)
						m_index=index;
				}
				// With default style and no stored Index, the index becomes 0 rather than the
				// constructor's -1.
				if (saveDefaultValues && !isAssigned)
					m_index=0;
			}

			isAssigned=false;
			if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Proportion2)) {
				double proportion=0;
				isAssigned=reader.Read("Proportion",ref proportion);
				if (isAssigned)
					m_proportion=m_propertyStore.Set<double>(proportion,PropertyIds.Proportion2);
			}
			if (saveDefaultValues && !isAssigned)
				ResetProportion();

			isAssigned=false;
			if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Separation3)) {
				int separation=0;
				isAssigned=reader.Read("Separation",ref separation);
				if (isAssigned)
					m_separation=m_propertyStore.Set<int>(separation,PropertyIds.Separation3);
			}
			if (saveDefaultValues && !isAssigned)
				ResetSeparation();

			if ((fileContents & FileContents.ColorsAndStyles) != 0) {
				isAssigned=false;
				if (m_propertyStore.ShouldSerialize(reader,PropertyIds.BackColor2)) {
					Color backColor=Color.Empty;
					isAssigned=reader.Read("BackColor",ref backColor);
					if (isAssigned)
						m_backColor=m_propertyStore.Set<Color>(backColor,PropertyIds.BackColor2);
				}
				if (saveDefaultValues && !isAssigned)
					ResetBackColor();

				isAssigned=false;
				if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Background2)) {
					// The current background is passed to ReadObject as the existing instance,
					// with no fixed type.
					IAdornment background=reader.ReadObject("Background",m_background,null,out isAssigned) as IAdornment;
					if (isAssigned)
						m_background=m_propertyStore.Set<IAdornment>(background,PropertyIds.Background2);
				}
				if (saveDefaultValues && !isAssigned)
					m_background=m_propertyStore.Reset<IAdornment>(PropertyIds.Background2,null);
			}

			isAssigned=false;
			if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Axes2)) {
				// The current axis collection is handed to ReadCollection along with its
				// collection and element types.
				AxisYCollection axes=reader.ReadCollection("Axes",AxisCollection,typeof(AxisYCollection),typeof(AxisY),out isAssigned) as AxisYCollection;
				if (isAssigned)
					AxisCollection=m_propertyStore.Set<AxisYCollection>(axes,PropertyIds.Axes2);
			}
			if (saveDefaultValues && !isAssigned)
				AxisCollection=m_propertyStore.Reset<AxisYCollection>(PropertyIds.Axes2,new AxisYCollection(m_ambient,this));

			if ((fileContents & FileContents.Titles) != 0) {
				isAssigned=false;
				if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Title2)) {
					Title title=reader.ReadObject("Title",m_title,typeof(Title),out isAssigned) as Title;
					if (isAssigned)
						m_title=m_propertyStore.Set<Title>(title,PropertyIds.Title2);
				}
				if (saveDefaultValues && !isAssigned)
					m_title=m_propertyStore.Reset<Title>(PropertyIds.Title2,null);
			}

			isAssigned=false;
			if (m_propertyStore.ShouldSerialize(reader,PropertyIds.Visible2)) {
				bool visible=false;
				isAssigned=reader.Read("Visible",ref visible);
				if (isAssigned)
					m_visible=m_propertyStore.Set<bool>(visible,PropertyIds.Visible2);
			}
			if (saveDefaultValues && !isAssigned)
				ResetVisible();
		}

		/// <summary>
		/// Follows the component-model ShouldSerialize/Reset naming pattern that designers discover
		/// by reflection; the result is true only when the store has the property marked as set.
		/// </summary>
		private bool ShouldSerializeProportion() {
			return m_propertyStore.IsSet(PropertyIds.Proportion2);
		}

		/// <summary>
		/// Resets the Proportion to the Default Value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),HiddenAPI]
		public void ResetProportion() {
			// The default 1.0 comes back from Reset; only an invalidate is requested, without a
			// size change.
			m_proportion=m_propertyStore.Reset<double>(PropertyIds.Proportion2,1.0);
            OnPropertyChanged();
		}

		private bool ShouldSerializeSeparation() {
			return m_propertyStore.IsSet(PropertyIds.Separation3);
		}

		/// <summary>
		/// Resets the Separation to the Default Value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),HiddenAPI]
		public void ResetSeparation() {
			// Resets to -1, the automatic separation.
			m_separation=m_propertyStore.Reset<int>(PropertyIds.Separation3,-1);
            OnPropertyChanged();
		}

		private bool ShouldSerializeBackColor() {
			return m_propertyStore.IsSet(PropertyIds.BackColor2);
		}

		/// <summary>
		/// Resets the BackColor to the Default Value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),HiddenAPI]
		public void ResetBackColor() {
			// Color.Empty is the stored default; the BackColor getter gives the store
			// GetDefaultBackColor as its fallback source.
			m_backColor=m_propertyStore.Reset<Color>(PropertyIds.BackColor2,Color.Empty);
            OnPropertyChanged();
		}

		private bool ShouldSerializeVisible() {
			return m_propertyStore.IsSet(PropertyIds.Visible2);
		}

		/// <summary>
		/// Resets the Visible to the Default Value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),HiddenAPI]
		public void ResetVisible() {
			// Panes are visible by default.
			m_visible=m_propertyStore.Reset<bool>(PropertyIds.Visible2,true);
            OnPropertyChanged();
		}

		/// <summary>
		/// The setter is private, so only the constructor and Load replace the collection.
		/// </summary>
		internal AxisYCollection AxisCollection {
			get { return m_axisCollection; }
			private set { m_axisCollection=value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pane"/> class.
		/// </summary>
		public Pane() : this(null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Pane"/> class.
		/// </summary>
		/// <param name="index">The index.</param>
		public Pane(int index) : this(null) { m_index=index; }

		/// <summary>
		/// Both public constructors pass a null ambient, so every repaint path checks for null. The
		/// index starts at -1 until SetIndex or Pane(int) assigns it.
		/// </summary>
		internal Pane(IAmbient Ambient) {
			this.m_ambient = Ambient;
			this.m_index = -1;
			this.m_separation = -1; // Auto
			this.m_proportion = 1;
			// Marks the title margin as not yet computed by CalculateExtent.
			this.m_titleMargin = -1;
			this.AxisCollection = new AxisYCollection(Ambient,this);
			this.m_backColor=Color.Empty;
			this.m_visible=true;
		}

		/// <summary>
		/// Pushes the new ambient to the axes, the title and the background host. An existing title
		/// gets Near as its default alignment here, while the Title getter gives a newly created
		/// title Center.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			m_ambient = ambient;
			AmbientUtils.SetAmbient(this.AxisCollection, ambient);
			AmbientUtils.SetAmbient(m_title,ambient);
			if (m_title != null)
				m_title.AlignmentDefault = StringAlignment.Near;
			if (m_background != null)
				m_background.Host = ambient as IAdornmentHost;
		}

		/// <summary>
		/// Called with the pane's position; ToString and the hot spot ID both use this value.
		/// </summary>
		void IRequiresIndex.SetIndex(int index) { m_index = index; }

		/// <summary>
		/// Disposes the axis collection and, if present, the title.
		/// </summary>
		void IDisposable.Dispose() {
			((IDisposable)this.AxisCollection).Dispose();
			if (m_title != null)
				m_title.Dispose();
		}

		/// <summary>
		/// Requests only an invalidate; setters whose change affects size call Repaint with
		/// SizeChanged instead.
		/// </summary>
		private void OnPropertyChanged() {
			if (m_ambient != null) {
				this.m_ambient.Repaint(RepaintFlags.Invalidate);
			}
		}

		private void Repaint(RepaintFlags flags) {
			if (m_ambient != null) {
				this.m_ambient.Repaint(flags);
			}
		}

		/// <summary>
		/// Computes the space reserved before the pane's slice. Examples: a title 20 thick with
		/// separation -1 gives 24. No title with separation -1 gives 15, or 0 when skipMinimum is
		/// true. No title with separation 6 gives 6.
		/// </summary>
		internal int CalculateExtent(IGraphicsEx graphics,bool skipMinimum) {
			int y=0;

			if (m_title != null)
				y = this.m_title.GetThickness(graphics);

			// y is positive only when a title exists and reports a positive thickness.
			if (y > 0) {
				if (this.m_separation >= 0)
					y = y + this.m_separation;
				else
					y = y + TITLE_DEFAULT_SEPARATION;
			} else {
				if (this.m_separation >= 0)
					y = y + this.m_separation;
				else
					y = y + (skipMinimum ? 0 : SIDE_MIN_MARGIN);
			}

			// Stored so that ComputeOffsets and GetTitleRectangle use the same margin.
			m_titleMargin=y;
			return m_titleMargin;
		}

		/// <summary>
		/// A hidden pane leaves the bounds untouched and takes no margin.
		/// </summary>
		internal void AdjustLayoutMargins(ScaleInfoBase scaleInfo, IGraphicsEx graphics,RepaintFlags flags,ref Rectangle bounds)
		{
			if (!m_visible) return;
			this.AxisCollection.AdjustMargins(scaleInfo,graphics,flags, ref bounds);
		}

		/// <summary>
		/// Forwards this pane's current offsets to its axes so that they size to the pane's slice.
		/// </summary>
		internal void ResizeLayout(ScaleInfoBase scaleInfo,IGraphicsEx graphics,int start,int end,bool recalc) {
			if (!m_visible) return;
			this.AxisCollection.Resize(scaleInfo,graphics,start,end,m_offsetFromMin,m_offsetFromMax,recalc);
		}

		/// <summary>
		/// A hidden pane paints nothing and returns Choice0. The title is drawn only when flags
		/// contain Choice8, and it is drawn before the axes.
		/// </summary>
		internal LayoutFlags PaintAxes(SeriesPainter painter, Rectangle[] rectangles, LayoutFlags flags) {
			if (!m_visible) return LayoutFlags.Choice0;
			if ((flags & LayoutFlags.Choice8) != 0)
				this.DrawTitle(painter);
			return AxisCollection.Paint(painter, rectangles, flags);
		}

		/// <summary>
		/// Uses the 3D wall path when Show3D is set and the 2D frame path otherwise; axis
		/// backgrounds are painted only on request.
		/// </summary>
		internal void PaintAdornment(SeriesPainter painter, IAdornment background, bool paintBackground) {
			if (!m_visible) return;
			if (painter.IsFlag(AttributesFlags.Show3D))
				this.PaintBorders3D(painter);
			else
				this.PaintBorders(painter, background);
			if (paintBackground)
				AxisCollection.PaintBackground(painter);
		}

        /// <summary>
        /// Fills the pane's plot rectangle, then draws frame lines chosen by the painter's axes
        /// style and by the margins in use.
        /// </summary>
        private void PaintBorders(PaintMarkBase painter, IAdornment background) {
            // Monochrome forces a transparent color, so only a background adornment can still fill
            // the pane.
            Color color = painter.IsStyle(ChartStyles.Monochrome) ? Color.Transparent : this.BackColor;
            // The pane's own background takes precedence over the one passed in.
            if (this.Background != null)
                background = m_background;
            // There is something to fill when the color has nonzero alpha or an adornment exists.
            bool flag = color.A != 0 ? true : background != null;
            Rectangle rectangle = this.GetPlotRectangle(painter.m_scaleInfo);
            // The fill also needs the value-2 bit of m_paintBarFlags. CurrentObject names this
            // pane during the fill and is cleared afterwards.
            if (flag && ((int)painter.m_paintBarFlags & 2) != 0) {
                painter.m_gx.CurrentObject = this;
                AdornmentUtils.PaintBackground(painter.m_gx, ref rectangle, background, color);
                painter.m_gx.CurrentObject = null;
            }

            AxesStyle style = painter.m_axesStyle;
            // None returns at once. Non-monochrome Frame3D draws an edge and returns, while
            // monochrome Frame3D falls through to plain lines. The Math, FlatFrame, XAxisOnly and
            // YAxisOnly styles draw lines, and any other style returns.
            switch (style) {
                case AxesStyle.None:
                    return;
                case AxesStyle.Frame3D:
                    if (!painter.IsStyle(ChartStyles.Monochrome)) {
                        // The rectangle grows by one pixel each way before DrawEdge.
                        rectangle.Width++;
                        rectangle.Height++;
                        // Uses the pane's opaque BackColor if it has one, otherwise the ambient's
                        // Background element color; this needs a non-null ambient.
                        Color edgeColor = this.BackColor.A != 0 ? this.BackColor : ((IDisplayAmbient)this.Ambient).GetElementColor(ElementColor.Background);
                        SimpleBorderCore.DrawEdge(painter.m_gx, ref rectangle, (BorderCoreType)66, (BorderCoreFlag)15, edgeColor, false);
                        return;
                    }
                    break;
                case AxesStyle.Math:
                case AxesStyle.FlatFrame:
                case AxesStyle.XAxisOnly:
                case AxesStyle.YAxisOnly:
                    break;
                default:
                    return;
            }

            bool drawLeft, drawRight, drawTop, drawBottom;
            // FlatFrame draws all four sides whatever margins are in use.
            if (style == AxesStyle.FlatFrame) {
                drawLeft = drawRight = drawTop = drawBottom = true;
            } else {
                UsedMargins marginLeft, marginRight, marginBottom, marginTop;
                // On horizontal charts the margins rotate: the plot's left side maps to the Bottom
                // margin and its top side maps to the Right margin. So a Bottom margin in use
                // makes drawLeft true.
                if (painter.m_scaleInfo.m_horizontalChart) {
                    marginLeft = UsedMargins.Bottom;
                    marginRight = UsedMargins.Top;
                    marginBottom = UsedMargins.Left;
                    marginTop = UsedMargins.Right;
                } else {
                    marginLeft = UsedMargins.Left;
                    marginRight = UsedMargins.Right;
                    marginBottom = UsedMargins.Bottom;
                    marginTop = UsedMargins.Top;
                }
                // A side is drawn only when its mapped margin bit is set in m_usedMargins.
                UsedMargins usedMargins = painter.m_scaleInfo.m_usedMargins;
                drawLeft = (usedMargins & marginLeft) != 0;
                drawRight = (usedMargins & marginRight) != 0;
                drawBottom = (usedMargins & marginBottom) != 0;
                drawTop = (usedMargins & marginTop) != 0;
                // XAxisOnly drops the left and right lines on vertical charts and the top and
                // bottom lines on horizontal charts; YAxisOnly does the opposite.
                if (style == AxesStyle.XAxisOnly) {
                    if (painter.m_scaleInfo.m_horizontalChart)
                        drawTop = drawBottom = false;
                    else
                        drawLeft = drawRight = false;
                } else if (style == AxesStyle.YAxisOnly) {
                    if (painter.m_scaleInfo.m_horizontalChart)
                        drawLeft = drawRight = false;
                    else
                        drawTop = drawBottom = false;
                }
            }

            // Monochrome draws black lines; otherwise Color.Empty is passed to CreatePen.
            Color axesColor = painter.IsStyle(ChartStyles.Monochrome) ? Color.Black : Color.Empty;
            // Vertical sides use the Y axis line style. Inverted makes each line run from top to
            // bottom instead of from bottom to top.
            Axis axisY = painter.m_attributesGlobal.axisY;
            Pen pen = axisY.Line.CreatePen(axesColor);
            try {
                if (drawLeft) {
                    if (axisY.Inverted)
                        painter.m_gx.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Bottom);
                    else
                        painter.m_gx.DrawLine(pen, rectangle.Left, rectangle.Bottom, rectangle.Left, rectangle.Top);
                }
                if (drawRight) {
                    if (axisY.Inverted)
                        painter.m_gx.DrawLine(pen, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom);
                    else
                        painter.m_gx.DrawLine(pen, rectangle.Right, rectangle.Bottom, rectangle.Right, rectangle.Top);
                }
            }
            finally {
                // The pen is disposed in finally, so it is released even if drawing throws.
                if (pen != null) {
                    ((IDisposable)pen).Dispose();
                }
            }

            // Horizontal sides use the X axis line style; Inverted draws them from right to left.
            Axis axisX = painter.m_attributesGlobal.axisX;
            Pen pen2 = axisX.Line.CreatePen(axesColor);
            try {
                if (drawTop) {
                    if (axisX.Inverted)
                        painter.m_gx.DrawLine(pen2, rectangle.Right, rectangle.Top, rectangle.Left, rectangle.Top);
                    else
                        painter.m_gx.DrawLine(pen2, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
                }
                if (drawBottom) {
                    if (axisX.Inverted)
                        painter.m_gx.DrawLine(pen2, rectangle.Right, rectangle.Bottom, rectangle.Left, rectangle.Bottom);
                    else
                        painter.m_gx.DrawLine(pen2, rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Bottom);
                }
            }
            finally {
                if (pen2 != null) {
                    ((IDisposable)pen2).Dispose();
                }
            }
        }

		/// <summary>
		/// For frame styles, draws the walls and the optional floor as 3D cuboids; for Math, draws
		/// three axis lines in 3D space.
		/// </summary>
		private void PaintBorders3D(PaintMarkBase painter) {
			ScaleInfoBase scaleInfo=painter.m_scaleInfo;
			Color color=painter.IsStyle(ChartStyles.Monochrome) ? Color.Transparent : this.BackColor;
			// Wall thickness, converted from logical to physical units.
			int gap=painter.m_scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
			Rectangle rectangle=this.GetPlotRectangle(scaleInfo);
			painter.m_gx.CurrentObject=null;
			AxesStyle style=painter.m_axesStyle;
			switch (style) {
				case AxesStyle.None:
					return;
				case AxesStyle.Math:
					break;
				case AxesStyle.Frame3D:
				case AxesStyle.FlatFrame:
				case AxesStyle.XAxisOnly:
				case AxesStyle.YAxisOnly: {
					// Without monochrome, a transparent pane color is replaced with the ambient's
					// Background element color; monochrome keeps it transparent.
					if (!painter.IsStyle(ChartStyles.Monochrome) && color.A == 0)
						color=((IDisplayAmbient)this.Ambient).GetElementColor(ElementColor.Background);
					// Draw Walls
					Pen borderPen=new Pen(SeriesPainter.GetBorderColor(BorderEffect.Opposite,color));
					Brush backBrush=new SolidBrush(color);
					bool showFloor=scaleInfo.HasFloor;
					painter.m_engine3D.SelectColor(painter.m_gx,backBrush,color,BorderEffect.None);
					// When scrolling is allowed and an axis auto-scrolls, its wall is at least 8
					// thick: a gap of 4 gives 8, and a gap of 10 stays 10.
					bool allowScroll=scaleInfo.IsStyle(ChartStyles.ScrollBars) && scaleInfo.IsStyle(ChartStyles.AllowScroll);
					int num=(allowScroll && painter.m_attributesGlobal.axisY.AutoScroll) ? Math.Max(gap,8) : gap;
					int num2=(allowScroll && painter.m_attributesGlobal.axisX.AutoScroll) ? Math.Max(gap,8) : gap;
					painter.m_gx.CurrentObject=this;
					Point3D point3D=default(Point3D);
					Point3D point3D2=default(Point3D);
					// The first cuboid is the side wall at m_xWall, num thick in the m_x3DSig
					// direction. It spans the plot height, plus the floor thickness when there is
					// a floor.
					point3D.x=scaleInfo.m_xWall;
					point3D2.x=scaleInfo.m_xWall + num*scaleInfo.m_x3DSig;
					point3D.y=rectangle.Y;
					point3D2.y=rectangle.Bottom + (showFloor?num2:0);
					// If m_zSig is positive, the depth runs from 0 to m_zMax+gap; otherwise it
					// runs from -gap to m_zMax.
					point3D.z=scaleInfo.m_zSig > 0 ? 0 : -gap;
					point3D2.z=scaleInfo.m_zSig > 0 ? scaleInfo.m_zMax + gap : scaleInfo.m_zMax;
					painter.m_engine3D.Cuboid(painter.m_gx,point3D,point3D2,backBrush,borderPen,null,Face.All,Flag3D.None);
					// The second cuboid is the back wall across the plot width, gap thick along z
					// starting at m_zWall. It reuses the y range set above.
					point3D.x=rectangle.Left;
					point3D2.x=rectangle.Right;
					point3D.z=scaleInfo.m_zWall;
					point3D2.z=scaleInfo.m_zWall + gap*scaleInfo.m_zSig;
					painter.m_engine3D.Cuboid(painter.m_gx,point3D,point3D2,backBrush,borderPen,null,Face.All,Flag3D.None);
					// The floor lies below the plot, num2 tall and spanning depth 0 to m_zMax.
					if (showFloor) {
						point3D.x=rectangle.Left;
						point3D2.x=rectangle.Right;
						point3D.y=rectangle.Bottom;
						point3D2.y=rectangle.Bottom + num2;
						point3D.z=0;
						point3D2.z=scaleInfo.m_zMax;
						painter.m_engine3D.Cuboid(painter.m_gx,point3D,point3D2,backBrush,borderPen,null,Face.All,Flag3D.None);
					}
					// The brush and pen are disposed and CurrentObject is cleared before the early
					// return.
					backBrush.Dispose();
					borderPen.Dispose();
					painter.m_gx.CurrentObject=null;
					return;
				}
				default:
					return;
			}
			// Math style draws a vertical line at m_xWall with the X axis pen, then the bottom
			// edge and the depth line with the Y axis pen.
			Color axesColor=painter.IsStyle(ChartStyles.Monochrome)?Color.Black:Color.Empty;
			Axis axisX=painter.m_attributesGlobal.axisX;
			Pen pen=axisX.Line.CreatePen(axesColor);
			// The line starts one pixel above the rectangle top; the bottom edge below extends one
			// pixel past Right.
			painter.m_engine3D.DrawLine(painter.m_gx,pen,scaleInfo.m_xWall,rectangle.Y - 1,0,scaleInfo.m_xWall,rectangle.Bottom,0);
			pen.Dispose();
			Axis axisY=painter.m_attributesGlobal.axisY;
			pen=axisY.Line.CreatePen(axesColor);
			painter.m_engine3D.DrawLine(painter.m_gx,pen,rectangle.Left,rectangle.Bottom,0,rectangle.Right+1,rectangle.Bottom,0);
			// The depth line runs along z from 0 to m_zMax at the bottom of the wall.
			painter.m_engine3D.DrawLine(painter.m_gx,pen,scaleInfo.m_xWall,rectangle.Bottom,0,scaleInfo.m_xWall,rectangle.Bottom,scaleInfo.m_zMax);
			pen.Dispose();
		}

		/// <summary>
		/// Uses the highlight state Never unless the painter's highlight mode is nonzero; in that
		/// case it asks the resolver for the Pane state of this pane.
		/// </summary>
		private void DrawTitle(SeriesPainter painter)
		{
		  ScaleInfoBase scaleInfo=painter.m_scaleInfo;
		  if (ShouldPaintTitle(painter))
		  {
			Rectangle rectTitle=GetTitleRectangle(scaleInfo);
			HighlightState state=HighlightState.Never;
			if ((int)painter.m_modeHighlight != 0)
				state=painter.m_highlightManager.Resolver.GetState(ChartFX.WinForms.Internal.Highlight.HighlightType.Pane,this);
			m_title.Paint(painter,null, ref rectTitle, true, state);
		  }
		}

		/// <summary>
		/// Reading the public Title property creates a title, so after that this returns true for
		/// any unrotated view.
		/// </summary>
		private bool ShouldPaintTitle(PaintMarkBase painter) {
			return m_title != null && !painter.m_scaleInfo.m_rotatedView;
		}

		/// <summary>
		/// Checks axes first, then the plot area unless excludeArea is set, then the title. The
		/// first match is returned, and null means nothing was hit.
		/// </summary>
		internal IHitTestElement HitTest(SeriesPainter painter, Rectangle[] rectangles, int x, int y, bool excludeArea) 
		{
            IHitTestElement ret=AxisCollection.HitTest(painter,rectangles,x,y,excludeArea);
			
			if (ret != null)
				return ret;
			if (!excludeArea && GetPlotRectangle(painter.m_scaleInfo).Contains(x,y))
				return this;
			if (ShouldPaintTitle(painter) && GetTitleRectangle(painter.m_scaleInfo).Contains(x,y))
				return m_title;
			return null;
		}

		/// <summary>
		/// Horizontal charts slice along X and vertical charts along Y. Example: a vertical chart
		/// with bounds Y=10 and Height=300, offsetFromMax 20 and offsetFromMin 160 gives Y=30 and
		/// Height=120.
		/// </summary>
		internal Rectangle GetPlotRectangle(ScaleInfoBase scaleInfo)
		{
			if (m_visible) {
				if (scaleInfo.m_horizontalChart) {
					Rectangle top=scaleInfo.m_plotAreaBounds;
					top.X=top.X+m_offsetFromMin;
					top.Width=(top.Width - (m_offsetFromMin + m_offsetFromMax));
					return top;
				} else {
					Rectangle top1=scaleInfo.m_plotAreaBounds;
					top1.Y=top1.Y+m_offsetFromMax;
					top1.Height=(top1.Height - (m_offsetFromMin + m_offsetFromMax));
					return top1;
				}
			} else
				return Rectangle.Empty;
		}

		/// <summary>
		/// Shifts by the 3D projection waste, then takes a strip m_titleMargin thick. Vertical
		/// example: Y=10, waste 0, offsetFromMax 40 and margin 24 give Y=27 and Height=24, ending
		/// at the pane's top at 50.
		/// </summary>
		private Rectangle GetTitleRectangle(ScaleInfoBase scaleInfo)
		{
			Rectangle titleBounds=scaleInfo.m_plotAreaBounds;
			titleBounds.Y-= scaleInfo.m_3DProyectionWaste;
			titleBounds.X+= scaleInfo.m_3DProyectionWaste;
			int height=m_titleMargin;
			if (!scaleInfo.m_horizontalChart) {
				titleBounds.Y+=(m_offsetFromMax - height+1);
				titleBounds.Height=height;
			} else {
				titleBounds.X=titleBounds.Right - m_offsetFromMax-1;
				titleBounds.Width=height;
			}
			return titleBounds;
		}

		/// <summary>
		/// The dock side follows the chart orientation: Top on horizontal charts, Left otherwise.
		/// </summary>
		internal void UpdateTitleDock(ScaleInfoBase scaleInfo) {
			if (m_title != null)
				m_title.Dock=scaleInfo.m_horizontalChart ? DockArea.Top : DockArea.Left;
		}

		/// <summary>
		/// before and after are changed by ref for the caller: the title margin is added to before
		/// and subtracted from after. Example with zero margins, size 300, total 2 and proportions
		/// 1: position 1 gives min 0 and max 150 (bottom half), while position 2 gives min 150 and
		/// max 0 (top half). Casts truncate.
		/// </summary>
		internal void ComputeOffsets(int size, double position, double total,ref int before, ref int after) {
			before+=m_titleMargin;
			after-=m_titleMargin;
			m_offsetFromMin=(int)(((position - m_proportion)*size / total + after));
			m_offsetFromMax=(int)(((total - position)*size / total + before));
		}

		internal int OffsetFromMin { get { return m_offsetFromMin; } }

		internal int OffsetFromMax { get { return m_offsetFromMax; } }

		/// <summary>
		/// Zeroes both offsets so that GetPlotRectangle returns the whole plot area.
		/// </summary>
		internal void ResetOffsets() { m_offsetFromMin=m_offsetFromMax=0; }

		internal int Index { get { return m_index; } }

		internal IAmbient Ambient { get { return m_ambient; } }

		/// <summary>
		/// A hit on the pane counts as inside the area and carries no context object.
		/// </summary>
		HitType IHitTestElement.HitType { get { return HitType.InsideArea; } }
		object IHitTestElement.Context { get { return null; } }

		/// <summary>
		/// Enables EditTitle when titles may change and there is no rich-text title. Shows the
		/// gallery command only when a container type exists and global gallery changes are
		/// allowed. Returns a fixed number. This requires the ambient to be a Chart.
		/// </summary>
		int ICommandContext.GetCommandMenu(out string title) {
			m_ambient.GetCommand(CommandId.EditTitle).Enabled=((Chart)m_ambient).IsChangeAllowed(AllowChanges.Titles) && (m_title==null || !m_title.RichText);
			Type elementType=GalleryMenu.GetContainerType(m_ambient.GlobalAttributes);
			if (elementType != null) {
				Ambient.GetCommand(CommandId.AllSeriesGallery).ControlTypeName= elementType.AssemblyQualifiedName;
			}
			Ambient.GetCommand(CommandId.AllSeriesGallery).Visible=elementType != null && ((Chart)m_ambient).IsChangeAllowed(AllowChanges.GlobalGallery);
			title=Chart.GetResourceString("MenuTitleAllSeries");
			return 29474;
		}

		/// <summary>
		/// EditTitle creates the title if needed and starts editing, leaving handled false. Any
		/// command other than EditTitle, Color or AddTitle sets bContinue so that others can
		/// process it.
		/// </summary>
		void ICommandContext.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled) {
			CommandId nID = (CommandId)(e.nID);
			if (nID == CommandId.EditTitle)
			{
				handled = false;
				this.Title.BeginEdit();
				return;
			}
			// A transparent pane color sets the chart's BackColor. An explicitly set pane color
			// keeps its alpha and takes the palette RGB, so alpha 128 with red gives
			// ARGB(128,255,0,0). Otherwise the chart's PlotAreaColor changes, keeping its alpha.
			if (nID == CommandId.Color)
			{
				Color backColor = BackColor;
				Color paletteColor = this.m_ambient.GetPaletteColor(e.nID2);
				if (backColor.A == 0)
				{
					((Chart) (this.m_ambient)).BackColor = paletteColor;
					return;
				}
				if (m_propertyStore.IsSet(PropertyIds.BackColor2))
				{
					BackColor = Color.FromArgb((int) m_backColor.A, paletteColor);
					return;
				}
				Chart chart = (Chart)(this.m_ambient);
				chart.PlotAreaColor = Color.FromArgb((int) chart.PlotAreaColor.A, this.m_ambient.GetPaletteColor(e.nID2));
				return;
			}
			if (nID != CommandId.AddTitle) {
				e.bContinue=true;
				return;
			}
			((Chart)(this.m_ambient)).Titles.Add(new TitleDockable(Chart.GetResourceString("NewTitle")));
		}

        #region IHotSpot

		/// <summary>
		/// Formatted with the invariant culture; an index of 2 gives "B,2".
		/// </summary>
		string IHotSpot.ID { get { return (string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0},{1}",'B',m_index)); } }
		/// <summary>
		/// Returns null instead of creating a title, unlike the public Title getter.
		/// </summary>
		string IHotSpot.Title {
			get {
				if (m_title != null)
					return m_title.Text;
				else
					return null;
			}
		}
		ILink IHotSpot.Link { get { return null; } }

		#endregion

		/// <summary>
		/// Panes report no foreground color or font of their own, only the BackColor below.
		/// </summary>
		Color IVisualHitTestElement.ForeColor { get { return Color.Empty; } }

		Color IVisualHitTestElement.BackColor { get { return BackColor; } }

		Font IVisualHitTestElement.Font { get { return null; } }

		/// <summary>
		/// Shown one-based, so the constructor's index of -1 displays as "Pane #0".
		/// </summary>
		public override string ToString() {
			return "Pane #"+(m_index+1).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		#region Pubic API
		/// <summary>
		/// Gets or sets a value indicating whether the Pane is displayed or hidden.
		/// </summary>
		/// <value><c>true</c> if the Pane is visible; otherwise, <c>false</c>.</value>
		[NotifyParentProperty(true),DefaultValue(true),SysaVo.WinForms.Internal.XmlDescription("Pane.Visible")]
		public bool Visible { 
			get { return m_visible; }
			set {
				m_visible=m_propertyStore.Set<bool>(value,PropertyIds.Visible2);
				// Showing or hiding a pane changes the layout, so all margins, a layout
				// recalculation and ApplyToAll are requested rather than a plain invalidate.
				this.Repaint(RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin |RepaintFlags.Invalidate | RepaintFlags.RecalcLayout |RepaintFlags.ApplyToAll);
			}
		}

		/// <summary>
		/// Gets the Axes collection.
		/// </summary>
		/// <value>The Axes collection.</value>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Collection<AxisY> Axes { get { return AxisCollection; } }

		///<summary>
		/// Gets the AxisY collection associated with the Pane.
		///</summary>
		[SysaVo.WinForms.Internal.XmlDescription("Pane.AxisY"),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisY AxisY { get { return AxisCollection[0]; } }

		/// <summary>
		/// Gets or sets the Proportion.
		/// </summary>
		/// <value>The Proportion.</value>
		[NotifyParentProperty(true),DefaultValue(1.0),SysaVo.WinForms.Internal.XmlDescription("Pane.Proportion")]
		public double Proportion {
			get { return m_proportion; }
			set {
				// Proportion feeds ComputeOffsets, so a size change is requested.
				m_proportion=m_propertyStore.Set<double>(value,PropertyIds.Proportion2);
				this.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the Separation.
		/// </summary>
		/// <value>The Separation.</value>
		[NotifyParentProperty(true),DefaultValue(-1),SysaVo.WinForms.Internal.XmlDescription("Pane.Separation")]
		public int Separation { 
			get { return m_separation; }
			set {
				// Separation feeds CalculateExtent, so a size change is requested.
				m_separation=m_propertyStore.Set<int>(value,PropertyIds.Separation3);
				this.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		[NotifyParentProperty(true),TypeConverter(typeof(ExpandableObjectConverter)),DesignerSerializationVisibility(DesignerSerializationVisibility.Content),SysaVo.WinForms.Internal.XmlDescription("Pane.Title")]
		public Title Title {
			// Created lazily with centered alignment, a font 2 points larger and separation 5. The
			// Reset calls apply these defaults, and the ambient, which may be null, is attached.
			get {
				if (m_title == null)
				{
					m_title=new Title();
					m_title.AlignmentDefault = StringAlignment.Center;
					m_title.AdditionalFontSize = 2f;
					m_title.DefaultSeparation = 5;
					m_title.ResetAlignment();
					m_title.ResetSeparation();
					AmbientUtils.SetAmbient(m_title,m_ambient);
				}
				return m_title;
			}
			set {
				// Null is accepted, in which case a later get creates a fresh default title.
				m_title=m_propertyStore.Set<Title>(value,PropertyIds.Title2);
				this.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the background that is displayed behind the Markings.
		/// </summary>
		/// <value>The background.</value>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ChartFX.WinForms.Adornments.IBackgroundAdornment Background {
			// Returns null when the stored adornment does not implement IBackgroundAdornment.
			get { return m_background as ChartFX.WinForms.Adornments.IBackgroundAdornment; }
			set {
				// A value that is not an IAdornment is stored as null; a non-null background is
				// hosted by the ambient.
				m_background=m_propertyStore.Set<IAdornment>(value as IAdornment,PropertyIds.Background2);
				if (m_background != null)
					m_background.Host = Ambient as IAdornmentHost;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		/// <value>Color which is used for drawing the background of the Pane.</value>
		[SysaVo.WinForms.Internal.XmlDescription("Pane.BackColor")]
		public Color BackColor {  
			// Gets the stored color, with GetDefaultBackColor given to the store as the fallback.
			get { return m_propertyStore.Get<Color>(m_backColor,PropertyIds.BackColor2,new PropertyManager.GetValueDelegate<Color>(GetDefaultBackColor)); }
			set {
				m_backColor=m_propertyStore.Set<Color>(value,PropertyIds.BackColor2);
				this.OnPropertyChanged();
			}
		}

		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle BoundingRectangle {
			get {
				Rectangle result;
				// Scale info is refreshed first so that the rectangle reflects current layout;
				// this needs a non-null ambient and yields Empty when the pane is hidden.
				m_ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				result = this.GetPlotRectangle(m_ambient.ScaleInfo);
				return result;
			}
		}

		/// <summary>
		/// Depends on Show3D: PlotArea3D or PlotArea2D from the ambient, or Color.Empty when no
		/// ambient is attached.
		/// </summary>
		private Color GetDefaultBackColor() {
			if (m_ambient != null) {
				return ((IDisplayAmbient)m_ambient).GetElementColor(m_ambient.GlobalAttributes.IsFlag(AttributesFlags.Show3D) ? ElementColor.PlotArea3D : ElementColor.PlotArea2D);
			}
			return Color.Empty;
		}
		#endregion
	}
}
