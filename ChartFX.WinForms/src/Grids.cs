/*
 * Holds a chart's major and minor grid lines, an interlaced flag and an interlaced color, and
 * records in a PropertyManager which of these four slots have been explicitly set. Save writes
 * each slot the manager says should be serialized. Load reads the slots back and, when the
 * reader's style bit allows, resets any that were absent. The color slot is handled only when the
 * file contents include colors and styles. The ambient is passed on to the child grid lines, and
 * setters repaint through it when one is present.
 */
using System.Drawing;
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Summary description for Grids.
	/// </summary>
	/// <include file="Documentation/main.xml" path="documentation/members[@name='Grids']"/>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public sealed class Grids : IPropertyManagerContainer, IRequiresAmbient, IPersistable
	{

		#region data
		/// <summary>
		/// Slot names in PropertyIndex order; the static constructor fills them and the
		/// PropertyManager is built from them, so their positions must match the index constants.
		/// </summary>
		static readonly string[] stPropertiesNames;
		#region properties keys map
		/// <summary>
		/// Slot numbers shared with the PropertyManager; _Save and _Load use the literals 0 to 3
		/// directly, so those must stay in step with these constants.
		/// </summary>
		private static class PropertyIndex
		{
			public const int MajorIndex = 0;
			public const int MinorIndex = 1;
			public const int InterlacedIndex = 2;
			public const int InterlacedColorIndex = 3;
		}
		#endregion
		private IAmbient iAmbient;
		private SysaVo.WinForms.Internal.PropertyManager propertyManager =
			new SysaVo.WinForms.Internal.PropertyManager(stPropertiesNames, new int[0]);
		private GridLine gridLineMajor;
		private GridLine gridLineMinor;
		bool interlaced;
		/// <summary>
		/// Fallback value that ResetInterlaced restores; it is only assigned through the internal
		/// DefaultInterlaced property.
		/// </summary>
		bool defaultInterlaced;
		/// <summary>
		/// Raw stored color, which ResetInterlacedColor sets to Color.Empty; the public getter
		/// routes it through the PropertyManager with an ambient-based delegate.
		/// </summary>
		Color interlacedColor;
		#endregion

		#region SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainersCollection()
		/// <summary>
		/// Pairs each child grid line with its slot so the manager can recurse into it;
		/// gridLineMinor is still null here if Minor has never been read.
		/// </summary>
		private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainersCollection()
		{
			SysaVo.WinForms.Internal.PropertyManager.ContainerCollection cont =
				new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(2);

			cont.Add(this.gridLineMajor, PropertyIndex.MajorIndex);
			cont.Add(this.gridLineMinor, PropertyIndex.MinorIndex);
			
			return cont;
		}
		#endregion

		#region void OnResolveNestedProperties
		private void OnResolveNestedProperties(BinaryWriter writer, int level, int index, bool writeNames,
											   out bool writeNullProps, out bool writeManagerProps)
		{
			// This object's own state is written at the current level before the children are
			// written at level+1, and OnRestorePropertyManagers reads in the same order, so the
			// two must change together.
			propertyManager.SaveState(writer, level, index);
			// Both flags start false, and the child collection may raise them through the ref
			// parameters.
			writeNullProps = writeManagerProps = false;
			this.GetPropertyManagerContainersCollection().ResolveNestedProperties(
				ref this.propertyManager, writer, level+1, 0, writeNames, 
				ref writeNullProps, ref writeManagerProps);
		}
		#endregion

		#region void IPropertyManagerContainer.ResolveNestedProperties
		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter writer, int level, int index, bool writeNames,
											   out bool writeNullProps, out bool writeManagerProps)
		{
			OnResolveNestedProperties( writer, level, index, writeNames, out writeNullProps, out writeManagerProps);
		}
		#endregion

		#region void OnRestorePropertyManagers
		/// <summary>
		/// Mirrors OnResolveNestedProperties: own state at this level first, then the children at
		/// level+1 from index 0.
		/// </summary>
		private void OnRestorePropertyManagers(BinaryReader reader, int level, int index, bool reset)
		{
			this.propertyManager.RestoreFromState(reader, level, index);
			this.GetPropertyManagerContainersCollection().RestorePropertyManagers(
				ref this.propertyManager, reader, level+1, 0, reset);
		}
		#endregion

		#region void IPropertyManagerContainer.RestorePropertyManagers
		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader reader, int level, int index, bool reset)
		{
			OnRestorePropertyManagers(reader, level, index, reset);
		}
		#endregion

		#region void OnResetDirty
		private void OnResetDirty()
		{
			this.GetPropertyManagerContainersCollection().ResetDirty(ref this.propertyManager);
		}
		#endregion

		#region void IPropertyManagerContainer.ResetDirty
		void IPropertyManagerContainer.ResetDirty()
		{
			OnResetDirty();
		}
		#endregion

		#region void OnMakeSetDirty
		private void OnMakeSetDirty()
		{
			this.GetPropertyManagerContainersCollection().MakeSetDirty(ref this.propertyManager);
		}
		#endregion

		#region void IPropertyManagerContainer.MakeSetDirty
		void IPropertyManagerContainer.MakeSetDirty()
		{
			OnMakeSetDirty();
		}
		#endregion

		#region Serialization

		#region void IPersistable.Save
		void IPersistable.Save(SysaVo.WinForms.Internal.IPersistWriter writer) 
		{
			_Save(writer);
		}
		#endregion

		#region void _Save(SysaVo.WinForms.Internal.IPersistWriter Writer) 
		private void _Save(SysaVo.WinForms.Internal.IPersistWriter Writer) 
		{
			this.propertyManager.Save(Writer);
			FileContents fc = (FileContents)Writer.FileContents;
			// Each slot is written only when the manager reports it should be, so unset properties
			// are left out of the output.
			if ( this.propertyManager.ShouldSerialize(Writer, 0) )
				Writer.WriteObject("Major", this.gridLineMajor, typeof(GridLine));
			if ( this.propertyManager.ShouldSerialize(Writer, 1) )
				Writer.WriteObject("Minor", this.gridLineMinor, typeof(GridLine));
			if ( this.propertyManager.ShouldSerialize(Writer, 2) )
				Writer.Write("Interlaced", interlaced);
			// InterlacedColor is a style value, so it is written only when the FileContents mask
			// includes ColorsAndStyles.
			if ( 0 != (fc & FileContents.ColorsAndStyles) )
			{
				if ( this.propertyManager.ShouldSerialize(Writer, 3) )
					Writer.Write("InterlacedColor", interlacedColor);
			}
		}
		#endregion

		#region void IPersistable.Load
		void IPersistable.Load(SysaVo.WinForms.Internal.IPersistReader reader) 
		{
			this._Load(reader);
		}

		#endregion

		#region void _Load(SysaVo.WinForms.Internal.IPersistReader Reader) 
		private void _Load(SysaVo.WinForms.Internal.IPersistReader Reader) 
		{
			this.propertyManager.Load(Reader);
			// bStyle is true when bit 0 of Style is clear (for example, Style 2 gives 2 & 1 = 0),
			// and in that case every property not read successfully is reset rather than left at
			// its current value.
			bool bStyle = ((int)Reader.Style & 1) == 0;
			FileContents fc = (FileContents)Reader.FileContents;
			// tmpOk is cleared before each slot so that a success on one property cannot stop the
			// reset of the next one.
			bool tmpOk = false;
			if ( this.propertyManager.ShouldSerialize(Reader, 0) )
			{
				GridLine propLocal = (GridLine)Reader.ReadObject("Major", this.gridLineMajor, typeof(GridLine), out tmpOk);
				if ( tmpOk )
					this.gridLineMajor = this.propertyManager.Set<GridLine>(propLocal, 0);
			}
			// A missing Major entry under bStyle is reset through the manager with a null default;
			// _Serialize at the end replaces a null major line with a new one.
			if ( bStyle && !tmpOk )
				this.gridLineMajor = this.propertyManager.Reset<GridLine>(0, null);

			tmpOk = false;
			if ( this.propertyManager.ShouldSerialize(Reader, 1) )
			{
				GridLine propLocal = (GridLine)Reader.ReadObject("Minor", this.gridLineMinor, typeof(GridLine), out tmpOk);
				if ( tmpOk )
					this.gridLineMinor = this.propertyManager.Set<GridLine>(propLocal, 1);
			}
			if ( bStyle && !tmpOk )
				this.gridLineMinor = this.propertyManager.Reset<GridLine>(1, null);

			tmpOk = false;
			if ( this.propertyManager.ShouldSerialize(Reader, 2) )
			{
				bool propLocal = false;
				tmpOk = Reader.Read("Interlaced", ref propLocal);
				if ( tmpOk )
					interlaced = this.propertyManager.Set<bool>(propLocal, 2);
			}
			if ( bStyle && !tmpOk )
				ResetInterlaced();

			// When colors are not part of the file, InterlacedColor keeps its current value even
			// when bStyle is true.
			if ( 0 != (fc & FileContents.ColorsAndStyles) )
			{
				tmpOk = false;
				if ( this.propertyManager.ShouldSerialize(Reader, 3) )
				{
					Color propLocal = new Color();
					tmpOk = Reader.Read("InterlacedColor", ref propLocal);
					if ( tmpOk )
						interlacedColor = this.propertyManager.Set<Color>(propLocal, 3);
				}
				if ( bStyle && !tmpOk )
					ResetInterlacedColor();
			}
			// Runs after every slot is read, so the major line exists and carries its Major flag
			// whatever the file contained.
			_Serialize(Reader);
		}
		#endregion

		private bool ShouldSerializeInterlaced()
		{
			return this.propertyManager.IsSet(PropertyIndex.InterlacedIndex);
		}

		[SysaVo.WinForms.Internal.HiddenAPIAttribute]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ResetInterlaced()
		{
			// The reset value comes from DefaultInterlaced, not from a fixed false.
			interlaced = this.propertyManager.Reset<bool>(PropertyIndex.InterlacedIndex, DefaultInterlaced);
		}

		internal bool ShouldSerializeInterlacedColor()
		{
			return this.propertyManager.IsSet(PropertyIndex.InterlacedColorIndex);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[SysaVo.WinForms.Internal.HiddenAPIAttribute]
		public void ResetInterlacedColor()
		{
			this.interlacedColor = this.propertyManager.Reset<Color>(PropertyIndex.InterlacedColorIndex, Color.Empty);
		}
		#endregion

		public Grids()
			:this(null)
		{
		}

		internal Grids(IAmbient ambient)
		{
			// Only the major line is created and registered at construction; the minor line is
			// created on first read of Minor.
			this.gridLineMajor = this.propertyManager.Set<GridLine>(new GridLine(ambient), PropertyIndex.MajorIndex);
			this.gridLineMajor.Major = true;
			this.gridLineMajor.ResetStyle();
			this.gridLineMajor.ResetVisible();
			// The ambient is stored after the major line is built, but that line already received
			// it through its constructor.
			this.iAmbient = ambient;
		}

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			// Child lines get the new ambient too; a minor line created later picks up iAmbient
			// from the Minor getter.
			this.iAmbient = ambient;
			AmbientUtils.SetAmbient(this.gridLineMajor, ambient);
			AmbientUtils.SetAmbient(this.gridLineMinor, ambient);
		}

		#endregion

		private void _Serialize(IPersistReader Reader) 
		{
			// The loop body runs once: it creates a major line only if loading left none.
			for(;;)
			{
				if ( this.gridLineMajor == null)
				{
					this.gridLineMajor = new GridLine();
				}
				break;
			}
			// Set on every load because a line restored from data, or one created just above, may
			// not carry the flag.
			this.gridLineMajor.Major = true;
		}

		/// <summary>
		/// Does nothing when there is no ambient, for example after the parameterless constructor
		/// until SetAmbient is called.
		/// </summary>
		private void Repaint(RepaintFlags flags)
		{
			for(;;) 
			{
				if ( this.iAmbient != null )
				{
					this.iAmbient.Repaint(flags);
				}
				break;
			}
		}

		public override string ToString()
		{
			return "Gridlines and Tickmarks";
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[XmlDescription("Grids.Major")]
		[System.ComponentModel.NotifyParentProperty(true)]
		public GridLine Major
		{
			get 
			{
				return this.gridLineMajor;
			}
		}

		[XmlDescription("Grids.Minor")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.NotifyParentProperty(true)]
		public GridLine Minor
		{
			get 
			{
				for(;;) 
				{
					// On first read, creates the minor line with the current ambient and registers
					// it in slot 1, so later saves and container walks see it.
					if ( this.gridLineMinor == null)
					{
						this.gridLineMinor = this.propertyManager.Set<GridLine>(new GridLine(iAmbient), PropertyIndex.MinorIndex);
						break;
					}
					break;
				}
				return this.gridLineMinor;
			}
		}

		[XmlDescription("Axis.Interlaced")]
		[System.ComponentModel.NotifyParentProperty(true)]
		public bool Interlaced
		{
			get 
			{
				return interlaced;
			}
			set 
			{
				// Recorded through the manager so that ShouldSerializeInterlaced and Save treat
				// the value as explicitly set.
				interlaced = this.propertyManager.Set<bool>(value, PropertyIndex.InterlacedIndex);
				// Turning interlacing on or off also affects axis commands, so CommandsAxis is
				// added to the invalidate.
				this.Repaint(RepaintFlags.Invalidate | RepaintFlags.CommandsAxis);
			}
		}

		[XmlDescription("Axis.InterlacedColor")]
		[System.ComponentModel.NotifyParentProperty(true)]
		public System.Drawing.Color InterlacedColor
		{
			get 
			{
				// Passes the stored color and OnGetInterlacedColor to the manager, which decides
				// whether the stored value or the delegate's ambient color is returned.
				return this.propertyManager.Get<Color>(this.interlacedColor,
					PropertyIndex.InterlacedColorIndex,
					new SysaVo.WinForms.Internal.PropertyManager.GetValueDelegate<Color>(OnGetInterlacedColor));
			}
			set 
			{
				interlacedColor = this.propertyManager.Set<Color>(value, PropertyIndex.InterlacedColorIndex);
				// A color change only invalidates; unlike Interlaced, it does not include the
				// axis-commands flag.
				this.Repaint(RepaintFlags.Invalidate);
			}
		}

		internal bool DefaultInterlaced
		{
			get 
			{
				return this.defaultInterlaced;
			}
			set 
			{
				this.defaultInterlaced = value;
			}
		}
		private Color OnGetInterlacedColor()
		{
			// Without an ambient there is no palette to draw from, so the fallback is Color.Empty.
			if ( this.iAmbient == null )
				return Color.Empty;
			// Otherwise the fallback is the ambient's AxesAlternate element color, which requires
			// the ambient to implement IDisplayAmbient.
			return ((IDisplayAmbient)this.iAmbient).GetElementColor(ElementColor.AxesAlternate);
		}

		static Grids()
		{
			// The order here defines the slots: Major 0, Minor 1, Interlaced 2, InterlacedColor 3.
			stPropertiesNames = new string[] { "Major", "Minor", "Interlaced", "InterlacedColor" };
		}		
	}
}
