/*
 * Conversion direction passed to IContainerX.SolveAttach: physical-to-logical or
 * logical-to-physical.
 */
namespace ChartFX.WinForms.Internal {

	public enum AttachOperation {
		PhysicalToLogical,
		LogicalToPhysical
	}
}
