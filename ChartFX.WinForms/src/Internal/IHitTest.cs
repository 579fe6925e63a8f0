using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;
namespace ChartFX.WinForms.Internal 
{
	/// <summary>
	/// Helper interface to implement an arbitrary hit test function.
	/// 
	/// Classes that interacts with the .NetChart Explorer and runtime HitTest
	/// (i. e. most UI elements like FormulaEditor objects like Axis, Series etc.)
	/// must implement this function to be sucessfull.
	/// </summary>
	public interface IHitTest {
		///<summary>
		/// Determines, if the passed point intersect with an piece of UI
		/// </summary>
		///<param name="location">The point to HitTest</param>
		///<return>The element matching the location query.</return>
		IHitTestElement HitTest(Point location);
	}

	/// <summary>
	/// Element returned form hit testing.
	/// </summary>
	/// <see cref="IHitTest.HitTest"></see>
	public interface IHitTestElement : IHotSpot	{
		/// <summary>
		/// Hit ressource type indicator.
		/// </summary>
		HitType HitType
		{ get; }

		/// <summary>
		/// Context ressource.
		/// </summary>
		object Context { get; }
	}

}
