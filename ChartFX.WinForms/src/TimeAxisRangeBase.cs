/*
 * Chooses time-axis step sizes for stacked layouts. Derived classes supply a table of TimeStep
 * entries, and ComputeTimeRange replaces a proposed step and minor step with the first entry that
 * fits. Above maxStep, the step instead becomes a whole multiple of a fixed span.
 */
using System;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms {
  internal abstract class TimeAxisRangeBase: StackedAxisLayout {
    #region Construction
    public TimeAxisRangeBase(Axis axis, IDataElement element, int groupIndex): base(axis, element, groupIndex) {
    }
    #endregion

    #region Properties
    protected abstract TimeStep[] GetTimeSteps();
    #endregion

    #region Methods
    #region Protected Methods
    protected void ComputeTimeRange(ref double step, ref double minorStep, double maxStep, double minorDivisions) {
      if (step > maxStep) {
        // Example: a step of 2.5 spans with minorDivisions 2 becomes 3 spans, and the minor step
        // becomes 2 spans.
        double years = System.Math.Ceiling(step / 3.1536e+10);
        step = years * 3.1536e+10;
        minorStep = System.Math.Ceiling(years / minorDivisions) * 3.1536e+10;
        return;
      }
      TimeStep[] values = this.GetTimeSteps();
      int count = values.Length;
      int i;
      // The first entry whose Threshold is below the step wins, so table order decides the result;
      // if no entry matches, both steps stay unchanged.
      for (i = 0; i < count; i++) {
        TimeStep value = values[i];
        if (step > value.Threshold) {
          step = value.Minimum;
          if ((this.OwnerAxis.Style & AxisStyles.AutoMinorStep) != 0) {
            minorStep = value.Increment;
          } else {
            minorStep = 0d;
          }
          return;
        }
      }
    }
    #endregion
    #endregion

    #region Nested Types
    protected struct TimeStep {
      public double Threshold;
      public double Minimum;
      public double Increment;

      public TimeStep(double threshold, double minimum, double increment) {
        this.Threshold = threshold;
        this.Minimum = minimum;
        this.Increment = increment;
      }
    }
    #endregion
  }
}
