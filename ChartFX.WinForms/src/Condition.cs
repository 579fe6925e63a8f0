using System;
using System.ComponentModel;
using System.Globalization;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// What selects the points conditional attributes apply to.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class Condition : IPersistable, IRequiresAmbient, IPropertyManagerContainer
	{
		/// <summary>The conditional attributes this condition belongs to.</summary>
		internal ConditionalAttributes context;

		private IAmbient ambient;

		protected Condition()
		{
		}

		internal IAmbient Ambient
		{
			get { return ambient; }
		}

		/// <summary>True when the point's value meets the condition.</summary>
		protected internal abstract bool Evaluate(IData data, int series, int point);

		/// <summary>Asks the owning collection to apply the conditions again.</summary>
		protected void Changed()
		{
			if (ambient != null)
			{
				ambient.ReloadLegendBox();
				ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.LegendBox);
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		internal abstract void Save(IPersistWriter writer);

		internal abstract void Load(IPersistReader reader);

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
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

	/// <summary>
	/// Selects the points whose value lies between From and To (both included); a NaN end is
	/// open.
	/// </summary>
	public class RangeCondition : Condition
	{
		private double from = double.NaN;
		private double to = double.NaN;

		public RangeCondition()
		{
		}

		public RangeCondition(double from, double to)
		{
			this.from = from;
			this.to = to;
		}

		internal RangeCondition(ConditionalAttributes context)
		{
			this.context = context;
		}

		/// <summary>Gets or sets the lowest value selected (NaN: no lower bound).</summary>
		[NotifyParentProperty(true)]
		public double From
		{
			get { return from; }
			set { from = value; Changed(); }
		}

		/// <summary>Gets or sets the highest value selected (NaN: no upper bound).</summary>
		[NotifyParentProperty(true)]
		public double To
		{
			get { return to; }
			set { to = value; Changed(); }
		}

		protected internal override bool Evaluate(IData data, int series, int point)
		{
			if (double.IsNaN(from) && double.IsNaN(to))
				return false;
			double value = data.Y[series, point];
			if (double.IsNaN(value))
				return false;
			double low = from, high = to;
			if (!double.IsNaN(low) && !double.IsNaN(high) && low > high)
			{
				double t = low;
				low = high;
				high = t;
			}
			if (!double.IsNaN(low) && value < low)
				return false;
			if (!double.IsNaN(high) && value > high)
				return false;
			return true;
		}

		internal override void Save(IPersistWriter writer)
		{
			writer.Write("From", from);
			writer.Write("To", to);
		}

		internal override void Load(IPersistReader reader)
		{
			reader.Read("From", ref from);
			reader.Read("To", ref to);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0} - {1}", from, to);
		}
	}

	/// <summary>
	/// Selects the points above (or below) a custom grid line of an axis.
	/// </summary>
	public class CustomGridLineCondition : Condition
	{
		private CustomGridLine gridLine;
		private bool above = true;

		public CustomGridLineCondition()
		{
		}

		public CustomGridLineCondition(CustomGridLine gridLine, bool above)
		{
			this.gridLine = gridLine;
			this.above = above;
		}

		/// <summary>Gets or sets the grid line the values are compared with.</summary>
		public CustomGridLine GridLine
		{
			get { return gridLine; }
			set { gridLine = value; Changed(); }
		}

		/// <summary>Gets or sets whether the values above (true) or below the line are selected.</summary>
		[DefaultValue(true)]
		public bool Above
		{
			get { return above; }
			set { above = value; Changed(); }
		}

		protected internal override bool Evaluate(IData data, int series, int point)
		{
			if (gridLine == null)
				return false;
			double value = data.Y[series, point];
			if (double.IsNaN(value))
				return false;
			double line = gridLine.NumericValue;
			return above ? value > line : value < line;
		}

		internal override void Save(IPersistWriter writer)
		{
			writer.Write("Above", above);
		}

		internal override void Load(IPersistReader reader)
		{
			reader.Read("Above", ref above);
		}
	}

	/// <summary>
	/// Shows a series index in the property grid, with -1 as "(All)".
	/// </summary>
	internal sealed class SeriesIndexConverter : Int32Converter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is int && (int)value == -1)
				return "(All)";
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string && string.Equals(((string)value).Trim(), "(All)", StringComparison.OrdinalIgnoreCase))
				return -1;
			return base.ConvertFrom(context, culture, value);
		}
	}
}
