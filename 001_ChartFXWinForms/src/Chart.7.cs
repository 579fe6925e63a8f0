using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments.Internal;

namespace ChartFX.WinForms
{
	public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
	{
		private const int CurrentFileVersion = 26;

		private const int NoHeaderStyle = 2;

		private const RenderOptions TransientFlags = (RenderOptions)0x8000;

		private const RenderOptions PersistedStyleFlags = (RenderOptions)0xE0;

		/// <summary>
		/// Double-checked lock. The outer test reads aij and the inner test reads ain, so the table
		/// is filled once and later callers skip the lock.
		/// </summary>
		private void EnsurePaletteNames()
		{
			if (aij == null)
			{
				lock (typeof(Chart))
				{
					if (ain == null)
					{
						// There are 11 slots. Across the index arrays below, each slot 0–10 is
						// named exactly once and every other entry is -1, so a new non-negative
						// index must stay below 11 and must not reuse a slot.
						ain = new string[11];
						aim.GetSubPalettes("Default", ain, new int[1]);
						aim.GetSubPalettes("ChartFX7", ain, new int[] { 1 });
						aim.GetSubPalettes("Schemes", ain, new int[] { -1, 2, 7, 9 });
						aim.GetSubPalettes("Schemes2", ain, new int[] { -1, 3, 6 });
						aim.GetSubPalettes("ChartFX6", ain, new int[] { -1, -1, 5, 4 });
						aim.GetSubPalettes("Schemes3", ain, new int[] { 8 });
						aim.GetSubPalettes("HighContrast", ain, new int[] { 10 });
						aim.GetSubPalettes("Belltown", ain, new int[] { -1 });
						aim.GetSubPalettes("Blues", ain, new int[] { -1 });
						aim.GetSubPalettes("Breeze", ain, new int[] { -1 });
						aim.GetSubPalettes("Cardinal", ain, new int[] { -1 });
						aim.GetSubPalettes("Citrus", ain, new int[] { -1 });
						aim.GetSubPalettes("Granite", ain, new int[] { -1 });
						aim.GetSubPalettes("Greens", ain, new int[] { -1 });
						aim.GetSubPalettes("Jet", ain, new int[] { -1 });
						aim.GetSubPalettes("Lacquer", ain, new int[] { -1 });
						aim.GetSubPalettes("Lichen", ain, new int[] { -1 });
						aim.GetSubPalettes("Magentas", ain, new int[] { -1 });
						aim.GetSubPalettes("Metro", ain, new int[] { -1 });
						aim.GetSubPalettes("Mobile", ain, new int[] { -1, -1 });
						aim.GetSubPalettes("Mono", ain, new int[] { -1 });
						aim.GetSubPalettes("Obsidian", ain, new int[] { -1 });
						aim.GetSubPalettes("Oranges", ain, new int[] { -1 });
						aim.GetSubPalettes("Petal", ain, new int[] { -1 });
						aim.GetSubPalettes("Plastic", ain, new int[] { -1 });
						aim.GetSubPalettes("Pocket", ain, new int[] { -1 });
						aim.GetSubPalettes("Purples", ain, new int[] { -1 });
						aim.GetSubPalettes("Reds", ain, new int[] { -1 });
						aim.GetSubPalettes("Reflector", ain, new int[] { -1 });
						aim.GetSubPalettes("Robot", ain, new int[] { -1, -1 });
						aim.GetSubPalettes("SP_Classic", ain, new int[] { -1 });
						aim.GetSubPalettes("SP_Default", ain, new int[] { -1 });
						aim.GetSubPalettes("SP_Simple", ain, new int[] { -1 });
						aim.GetSubPalettes("Verdant", ain, new int[] { -1 });
						aim.GetSubPalettes("Vintage", ain, new int[] { -1 });
						aim.GetSubPalettes("Wheat", ain, new int[] { -1 });
					}
					// Assigned only after ain is filled, so the unlocked outer test passes only
					// once the table is built.
					aij = ain;
				}
			}
		}

		internal bool HasMultiFlags()
		{
			return SeriesAttributes != null && ahe.MultiMask != 0;
		}

		internal void BindSeriesData()
		{
			// Skipped while designer output is loading or the chart is serializing, so series
			// settings are not synced against half-restored data.
			if (IsInitializingFromDesignerOutput || IsSerializing)
			{
				return;
			}
			if (SeriesAttributes == null)
			{
				SeriesAttributes = new SeriesAttributesCollection(this);
			}
			if (DataSourceSettings.DataProvider == null)
			{
				((IDataEx)agi).RandomIfNeeded(false);
			}
			SeriesAttributes.SyncWithData(agj);
		}

		private bool HasClickEvent
		{
			get
			{
				return (agy & RenderOptions.Flag7) != 0;
			}
		}

		private void InitializeSeries()
		{
			if (SeriesAttributes == null)
			{
				SeriesAttributes = new SeriesAttributesCollection(this);
				if (!IsInitializingFromDesignerOutput)
				{
					// Data is read here only when there are no series yet and a data source is
					// set.
					if (Data.Series == 0 && DataSourceSettings.DataSource != null)
					{
						DataSourceSettings.ReadData();
					}
					SeriesAttributes.SyncWithData(agj);
				}
			}
			// Runs even when the collection already existed, so existing settings are synced
			// again.
			BindSeriesData();
		}

		internal SeriesAttributesCollection RawSeriesAttributes
		{
			get
			{
				// Charts whose agj is agi, or with no aik, keep their own collection.
				if (agj == agi || aik == null)
				{
					return SeriesAttributes;
				}
				return aik.Series;
			}
		}

		void IAdornmentHost.SetBackColor(Color color)
		{
			this.ApplyBackColor(color);
			agr = color;
		}

		void IAdornmentHost.SetBackColor(AdornmentElementColor color)
		{
			ags = ToElementColor(color);
		}

		Color IAdornmentHost.GetElementColor(AdornmentElementColor color)
		{
			return ((IDisplayAmbient)this).GetElementColor(ToElementColor(color));
		}

		private static ChartFX.WinForms.Internal.ElementColor ToElementColor(AdornmentElementColor color)
		{
			switch (color)
			{
				case AdornmentElementColor.Background:
					return ChartFX.WinForms.Internal.ElementColor.Background;
				case AdornmentElementColor.AlternateBackground:
					return ChartFX.WinForms.Internal.ElementColor.AlternateBackground;
				case AdornmentElementColor.Border:
					return ChartFX.WinForms.Internal.ElementColor.Border;
				case AdornmentElementColor.BorderLight:
					return ChartFX.WinForms.Internal.ElementColor.BorderLight;
			}
			// Any value not listed maps to Background.
			return ChartFX.WinForms.Internal.ElementColor.Background;
		}

		void IAdornmentHost.DrawTitle(IGraphicsEx graphics, int index, ref Rectangle bounds)
		{
			if (this.TitleCollection == null)
			{
				return;
			}
			Title title = this.TitleCollection.FindTitle(DockArea.Top, DisplayFlags.Option3);
			if (title == null)
			{
				return;
			}
			// With no graphics the title is only flagged (Option6), not painted. In both cases it
			// becomes aib.Title.
			if (graphics != null)
			{
				SeriesPainter painter = new SeriesPainter(graphics);
				title.Paint(painter, null, ref bounds, true, HighlightState.Normal);
				title.Flags |= DisplayFlags.Option2;
			}
			else
			{
				title.Flags |= DisplayFlags.Option6;
			}
			aib.Title = title;
		}

		void IAdornmentHost.PaintBackground(ref PaintInfo paintInfo, ref Rectangle bounds, DockBorder border)
		{
			if (aib != null)
			{
				AdornmentUtils.PaintBackground(ref paintInfo, ref bounds, aib.Background, BackColor);
			}
		}

		private void AttachHost(IAdornment adornment)
		{
			if (adornment != null)
			{
				adornment.Host = this;
			}
		}

		private void WriteHeader(IPersistWriter writer, ref bool handled)
		{
			bool hasNested, hasChanges;
			// Nested property state is saved first so that WriteFooter can restore it from aip
			// when aiq is set.
			aip = new MemoryStream();
			ResolveNestedProperties(new BinaryWriter(aip), 0, 0, false, out hasNested, out hasChanges);
			// Style bit 2 skips build, contents, flags and licence. Example: Style 3 has no
			// header, Style 1 has one.
			bool noHeader = ((int)((IPersistBase)writer).Style & NoHeaderStyle) != 0;
			if (!((IPersistBase)writer).Start(persistOwner, "CFX8"))
			{
				throw new FormatException(this.GetLocalizedString("InvalidFileFormat"));
			}
			// Balanced by the decrement and EndUpdate2 in WriteFooter. A failed Start throws
			// before either is raised.
			aib.IgnoreLayout += 1;
			this.BeginUpdate2();
			FileContents contents = (FileContents)((IPersistBase)writer).FileContents;
			((IPersistBase)writer).FileVersion = CurrentFileVersion;
			if (!noHeader)
			{
				writer.Write("_Build", CurrentFileVersion);
				writer.WriteEnum("FileContents", (ulong)contents, typeof(FileContents));
				// Clears 0x8000 and 0xE0 before writing, so those bits are never saved from agy.
				agy &= ~(TransientFlags | PersistedStyleFlags);
				agy |= RenderOptions.Flag2;
				writer.WriteEnum("InternalFlags", (ulong)agy, typeof(RenderOptions));
			}
			if ((contents & FileContents.License) != 0 && !noHeader)
			{
				this.WriteLicense(writer);
			}
		}

		private void WriteFooter(IPersistWriter writer)
		{
			if (aiq)
			{
				aip.Position = 0L;
				RestorePropertyManagers(new BinaryReader(aip), 0, 0, false);
			}
			aib.IgnoreLayout -= 1;
			this.EndUpdate2();
		}

		private void WriteLicense(IPersistWriter writer)
		{
			writer.Write(null, ahk.LicenseKey);
			writer.WriteEnum(null, (ulong)ahk.GetLicenseState(), typeof(RenderFlags));
		}

		private void ReadHeader(IPersistReader reader, ref bool handled)
		{
			bool found;
			air = aic;
			reader.AddAssemblyReference(typeof(DataField).Assembly.GetName());
			reader.AddAssemblyReference(AssemblyAuthorizer.ResolveControlType("SysaVo.{0}.QueryableProvider"), typeof(DataField).Assembly.GetName().Version);
			// Stays at CurrentFileVersion when the file has no header.
			int version = CurrentFileVersion;
			bool noHeader = ((int)((IPersistBase)reader).Style & NoHeaderStyle) != 0;
			if (!((IPersistBase)reader).Start(persistOwner, "CFX8"))
			{
				throw new FormatException(this.GetLocalizedString("InvalidFileFormat"));
			}
			aib.IgnoreLayout += 1;
			this.BeginUpdate2();
			FileContents contents = (FileContents)((IPersistBase)reader).FileContents;
			if (noHeader)
			{
				((IPersistBase)reader).FileVersion = version;
			}
			else
			{
				reader.Read("_Build", ref version);
				((IPersistBase)reader).FileVersion = version;
				// Files built by a newer version are rejected.
				if (version > CurrentFileVersion)
				{
					throw new FormatException(this.GetLocalizedString("InvalidFileVersion"));
				}
				contents = (FileContents)reader.ReadEnum(null, typeof(FileContents), out found);
				if (found)
				{
					((IPersistBase)reader).FileContents = (int)contents;
				}
				// TransientFlags are dropped here as well, matching WriteHeader.
				agy &= ~TransientFlags;
				RenderOptions flags = (RenderOptions)reader.ReadEnum("InternalFlags", typeof(RenderOptions), out found);
				((IPersistBase)reader).Style |= (PersistableStyle)(int)(flags & PersistedStyleFlags);
				// Flag8 comes from the file and Flag25 is kept from the current state. Every other
				// bit of agy is reset.
				agy = (flags & RenderOptions.Flag8) | (agy & RenderOptions.Flag25);
				if ((contents & FileContents.Commands) != 0)
				{
					this.ClearCommands(false);
				}
			}
			// Read at the same point where WriteHeader wrote the licence, so both sides stay
			// aligned in the stream.
			if ((contents & FileContents.License) != 0 && !noHeader)
			{
				this.ReadStyle(reader);
			}
			if (this.ConditionalAttributesCollection != null)
			{
				this.ConditionalAttributesCollection.SuspendUpdate();
			}
		}
	}
}
