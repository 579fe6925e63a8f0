/*
 * Pairs an axis with one of its sections as a fixed item, whose Section the highlight resolvers
 * compare against their own section.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
	public sealed class AxisSectionTest
	{
		private AxisSection axiss;

		private Axis axis;

		public AxisSection Section
		{
			get
			{
				return axiss;
			}
			private set
			{
				axiss = value;
			}
		}

		public Axis Axis
		{
			get
			{
				return axis;
			}
			private set
			{
				axis = value;
			}
		}

		public AxisSectionTest(Axis axis, AxisSection section)
		{
			Axis = axis;
			Section = section;
		}
	}
}
