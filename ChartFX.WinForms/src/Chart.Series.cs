/*
 * Sets up the chart's series, answers the adornment host's callbacks, and writes and reads the
 * header and footer of a saved chart. The series attributes collection is created on first need
 * and synced with chartData, reading from the data source first when no series are loaded.
 * WriteHeader and ReadHeader both start the persistence session, raise frame.IgnoreLayout and call
 * BeginUpdate2, and WriteFooter undoes this on the write side. WriteHeader also saves the nested
 * property state into layoutStream, and WriteFooter reads it back only when keepSavedStream is
 * set. The static palette name table is built once, under a lock shared by every Chart.
 */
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
		/// <summary>
		/// Written as _Build, and used on reading as the highest build accepted: a file with _Build
		/// 27 throws, while 26 or lower loads.
		/// </summary>
		private const int CurrentFileVersion = 26;

		/// <summary>
		/// Bit of the writer's or reader's Style; when set, _Build, FileContents, InternalFlags and
		/// the license are neither written nor read.
		/// </summary>
		private const int NoHeaderStyle = 2;

		/// <summary>
		/// Transient bit of stateFlags, cleared before saving and again when a header is read.
		/// </summary>
		private const RenderOptions TransientFlags = (RenderOptions)0x8000;

		/// <summary>
		/// Bits of the stored InternalFlags that ReadHeader merges into the reader's Style.
		/// </summary>
		private const RenderOptions PersistedStyleFlags = (RenderOptions)0xE0;

		/// <summary>
		/// Double-checked lock. The outer test reads seriesNames and the inner test reads defaultNames, so the table
		/// is filled once and later callers skip the lock.
		/// </summary>
		private void EnsurePaletteNames()
		{
			if (seriesNames == null)
			{
				lock (typeof(Chart))
				{
					if (defaultNames == null)
					{
						// The table has 11 slots, and the index arrays passed below use only 0 to
						// 10 or -1.
						defaultNames = new string[11];
						defaultPalette.GetSubPalettes("Default", defaultNames, new int[1]);
						defaultPalette.GetSubPalettes("ChartFX7", defaultNames, new int[] { 1 });
						defaultPalette.GetSubPalettes("Schemes", defaultNames, new int[] { -1, 2, 7, 9 });
						defaultPalette.GetSubPalettes("Schemes2", defaultNames, new int[] { -1, 3, 6 });
						defaultPalette.GetSubPalettes("ChartFX6", defaultNames, new int[] { -1, -1, 5, 4 });
						defaultPalette.GetSubPalettes("Schemes3", defaultNames, new int[] { 8 });
						defaultPalette.GetSubPalettes("HighContrast", defaultNames, new int[] { 10 });
						defaultPalette.GetSubPalettes("Belltown", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Blues", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Breeze", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Cardinal", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Citrus", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Granite", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Greens", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Jet", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Lacquer", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Lichen", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Magentas", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Metro", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Mobile", defaultNames, new int[] { -1, -1 });
						defaultPalette.GetSubPalettes("Mono", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Obsidian", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Oranges", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Petal", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Plastic", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Pocket", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Purples", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Reds", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Reflector", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Robot", defaultNames, new int[] { -1, -1 });
						defaultPalette.GetSubPalettes("SP_Classic", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("SP_Default", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("SP_Simple", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Verdant", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Vintage", defaultNames, new int[] { -1 });
						defaultPalette.GetSubPalettes("Wheat", defaultNames, new int[] { -1 });
					}
					// Assigned only after defaultNames is filled, so the unlocked outer test passes only
					// once the table is built.
					seriesNames = defaultNames;
				}
			}
		}

		/// <summary>
		/// True only when the series collection exists and globalAttributes.MultiMask has at least
		/// one bit set.
		/// </summary>
		internal bool HasMultiFlags()
		{
			return SeriesAttributes != null && globalAttributes.MultiMask != 0;
		}

		internal void BindSeriesData()
		{
			// While designer output is loading or the chart is serializing, returns without
			// creating or syncing anything.
			if (IsInitializingFromDesignerOutput || IsSerializing)
			{
				return;
			}
			if (SeriesAttributes == null)
			{
				SeriesAttributes = new SeriesAttributesCollection(this);
			}
			// With no data provider, RandomIfNeeded(false) is called on dataValues before the
			// sync.
			if (DataSourceSettings.DataProvider == null)
			{
				((IDataEx)dataValues).RandomIfNeeded(false);
			}
			// Runs on every call, even when the collection already existed.
			SeriesAttributes.SyncWithData(chartData);
		}

		private bool HasClickEvent
		{
			get
			{
				// Flag7 of stateFlags. ReadHeader keeps only Flag8 and Flag25, so reading a file
				// with a header clears this bit.
				return (stateFlags & RenderOptions.Flag7) != 0;
			}
		}

		/// <summary>
		/// On the first call it creates the collection and, unless designer output is loading,
		/// reads from the data source when no series exist yet, then syncs. BindSeriesData then
		/// runs as well, so a new collection can be synced twice.
		/// </summary>
		internal void InitializeSeries()
		{
			if (SeriesAttributes == null)
			{
				SeriesAttributes = new SeriesAttributesCollection(this);
				if (!IsInitializingFromDesignerOutput)
				{
					if (Data.Series == 0 && DataSourceSettings.DataSource != null)
					{
						DataSourceSettings.ReadData();
					}
					SeriesAttributes.SyncWithData(chartData);
				}
			}
			BindSeriesData();
		}

		internal SeriesAttributesCollection RawSeriesAttributes
		{
			get
			{
				// Charts whose chartData is dataValues, or with no geometryState, keep their own collection.
				if (chartData == dataValues || geometryState == null)
				{
					return SeriesAttributes;
				}
				return geometryState.Series;
			}
		}

		void IAdornmentHost.SetBackColor(Color color)
		{
			// ApplyBackColor runs before the backColor field is updated.
			this.ApplyBackColor(color);
			backColor = color;
		}

		void IAdornmentHost.SetBackColor(AdornmentElementColor color)
		{
			// Only stores the mapped element color; unlike the Color overload it leaves backColor
			// unchanged.
			elementColor = ToElementColor(color);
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
				case AdornmentElementColor.AlternateBorder:
					// AlternateBorder maps to BorderLight, and any unlisted value falls back to
					// Background.
					return ChartFX.WinForms.Internal.ElementColor.BorderLight;
			}
			return ChartFX.WinForms.Internal.ElementColor.Background;
		}

		void IAdornmentHost.DrawTitle(IGraphicsEx graphics, int index, ref Rectangle bounds)
		{
			// With no title collection, or no title docked at the top with Option3, frame.Title is
			// left as it was.
			if (this.TitleCollection == null)
			{
				return;
			}
			Title title = this.TitleCollection.FindDockable(DockArea.Top, DisplayFlags.Option3);
			if (title == null)
			{
				return;
			}
			// With no graphics the title is only flagged (Option6), not painted. In both cases it
			// becomes frame.Title.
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
			frame.Title = title;
		}

		void IAdornmentHost.PaintBackground(ref PaintInfo paintInfo, ref Rectangle bounds, DockBorder border)
		{
			// Does nothing while frame is null.
			if (frame != null)
			{
				AdornmentUtils.PaintBackground(ref paintInfo, ref bounds, frame.Background, BackColor);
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
			// Nested property state is saved first so that WriteFooter can restore it from layoutStream
			// when keepSavedStream is set.
			layoutStream = new MemoryStream();
			// The snapshot is taken before Start, so it exists even when Start fails and throws.
			ResolveNestedProperties(new BinaryWriter(layoutStream), 0, 0, false, out hasNested, out hasChanges);
			bool noHeader = ((int)((IPersistBase)writer).Style & NoHeaderStyle) != 0;
			// A false result throws FormatException before IgnoreLayout or BeginUpdate2 are
			// touched.
			if (!((IPersistBase)writer).Start(this, "CFX8"))
			{
				throw new FormatException(this.GetLocalizedString("InvalidFileFormat"));
			}
			frame.IgnoreLayout += 1;
			this.BeginUpdate2();
			FileContents contents = (FileContents)((IPersistBase)writer).FileContents;
			((SerializerBase)writer).FileVersion = CurrentFileVersion;
			if (!noHeader)
			{
				writer.Write("_Build", CurrentFileVersion);
				writer.WriteEnum("FileContents", (ulong)contents, typeof(FileContents));
				// Clears 0x8000 and 0xE0 before writing, so those bits are never saved from stateFlags.
				stateFlags &= ~(TransientFlags | PersistedStyleFlags);
				// Flag2 is set on stateFlags itself, so it stays set after the save, not only in
				// the written value.
				stateFlags |= RenderOptions.Flag2;
				writer.WriteEnum("InternalFlags", (ulong)stateFlags, typeof(RenderOptions));
			}
			// The license is written only when FileContents includes License and the header is
			// enabled.
			if ((contents & FileContents.License) != 0 && !noHeader)
			{
				this.WriteLicense(writer);
			}
		}

		private void WriteFooter(IPersistWriter writer)
		{
			if (keepSavedStream)
			{
				// Rewinds first, because the snapshot written in WriteHeader left the stream at
				// its end.
				layoutStream.Position = 0L;
				RestorePropertyManagers(new BinaryReader(layoutStream), 0, 0, false);
			}
			// Reverses the increment and BeginUpdate2 from WriteHeader, so each footer must follow
			// one header.
			frame.IgnoreLayout -= 1;
			this.EndUpdate2();
		}

		private void WriteLicense(IPersistWriter writer)
		{
			// Both values are written without element names, so only their order identifies them.
			writer.Write(null, layoutEngine.LicenseKey);
			writer.WriteEnum(null, (ulong)layoutEngine.GetLicenseState(), typeof(RenderFlags));
		}

		private void ReadHeader(IPersistReader reader, ref bool handled)
		{
			bool found;
			// toolCommands is pointed at commands before any reading starts.
			toolCommands = commands;
			reader.AddAssemblyReference(typeof(DataField).Assembly.GetName());
			reader.AddAssemblyReference(AssemblyAuthorizer.ResolveControlType("SysaVo.{0}.QueryableProvider"), typeof(DataField).Assembly.GetName().Version);
			// Starts at the current version, so a no-header read is treated as version 26.
			int version = CurrentFileVersion;
			bool noHeader = ((int)((IPersistBase)reader).Style & NoHeaderStyle) != 0;
			if (!((IPersistBase)reader).Start(this, "CFX8"))
			{
				throw new FormatException(this.GetLocalizedString("InvalidFileFormat"));
			}
			frame.IgnoreLayout += 1;
			this.BeginUpdate2();
			FileContents contents = (FileContents)((IPersistBase)reader).FileContents;
			if (noHeader)
			{
				((SerializerBase)reader).FileVersion = version;
			}
			else
			{
				reader.Read("_Build", ref version);
				((SerializerBase)reader).FileVersion = version;
				// Older builds load; a newer build, such as 27, throws after FileVersion has been
				// set.
				if (version > CurrentFileVersion)
				{
					throw new FormatException(this.GetLocalizedString("InvalidFileVersion"));
				}
				// Read under the name WriteHeader writes it with (the text formats find elements by name).
				contents = (FileContents)reader.ReadEnum("FileContents", typeof(FileContents), out found);
				// FileContents is replaced only when the file holds it; otherwise the value from
				// Start is kept.
				if (found)
				{
					((IPersistBase)reader).FileContents = (int)contents;
				}
				stateFlags &= ~TransientFlags;
				// The bits under PersistedStyleFlags in these stored flags are added to the
				// reader's Style on the next line.
				RenderOptions flags = (RenderOptions)reader.ReadEnum("InternalFlags", typeof(RenderOptions), out found);
				((IPersistBase)reader).Style |= (PersistableStyle)(int)(flags & PersistedStyleFlags);
				// Flag8 comes from the file and Flag25 is kept from the current state. Every other
				// bit of stateFlags is reset.
				stateFlags = (flags & RenderOptions.Flag8) | (stateFlags & RenderOptions.Flag25);
				// Existing commands are cleared before reading only when the file includes
				// commands.
				if ((contents & FileContents.Commands) != 0)
				{
					this.ClearCommands(false);
				}
			}
			// Reads at the spot where WriteHeader writes the license, under the same FileContents
			// and header test.
			if ((contents & FileContents.License) != 0 && !noHeader)
			{
				this.ReadStyle(reader);
			}
			// Updates of conditional attributes are suspended during the read when that collection
			// exists.
			if (this.ConditionalAttributesCollection != null)
			{
				this.ConditionalAttributesCollection.SuspendUpdate();
			}
		}
	}
}
