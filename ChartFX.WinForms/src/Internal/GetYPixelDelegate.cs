/*
 * Maps a logical item, passed by reference, to an integer Y pixel.
 */
namespace ChartFX.WinForms.Internal {
  public delegate int GetYPixelDelegate(ref LogicalItem logicalItem);
}
