/*
 * Turns raw axis extents into rounded ranges, tick steps and minor steps for a stacked axis
 * layout. ComputeNiceRange, also reached through IScaleCalculator.NormalizeRange, snaps the
 * minimum and maximum to powers of ten. ExpandRange rounds a proposed step and picks a minor step,
 * both cut to the label's decimal places. ComputeTicks resolves BaseOffset through the scale, then
 * hands it to the stacked layout. ConvertValue and NormalizeValue then shift and round values by
 * that offset.
 */
using System;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms {
  internal sealed class AxisRangeCalculator: StackedAxisLayout, IScaleCalculator {
    #region Construction
    public AxisRangeCalculator(Axis axis, IDataElement element, int groupIndex): base(axis, element, groupIndex) {
    }
    #endregion

    #region IScaleCalculator Members
    /// <summary>
    /// Tries powers of ten from the range's own magnitude downward and stops at the first span
    /// within 110% of the range. Example: 3..87 gives range 84 and i = 1, so step 10 yields 0..90;
    /// 90 is not above 92.4, so the loop ends.
    /// </summary>
    public void ComputeNiceRange(ref double minValue, ref double maxValue) {
      int i;
      double mn;
      double mx;
      double step;
      // May widen the range to take in zero, so range is measured afterwards.
      bool forceZero = ApplyForceZero(ref minValue, ref maxValue);
      double range = maxValue - minValue;
      // An empty range would make Log10 undefined, so the values are left as they are.
      if (range == 0d) {
        return;
      }
      i = (int)GeometryHelper.FloorWithTolerance(System.Math.Log10(range));
      mn = minValue;
      mx = maxValue;
      do {
        step = System.Math.Pow(10d, (double)i);
        mx = GeometryHelper.CeilingWithTolerance(maxValue / step) * step;
        // With ForceZero and no negatives, the minimum is already 0 and keeps that value.
        if (!forceZero || minValue < 0d) {
          mn = GeometryHelper.FloorWithTolerance(minValue / step) * step;
        }
        i--;
      } while (mx - mn > 1.1 * range);
      maxValue = mx;
      minValue = mn;
    }

    void IScaleCalculator.NormalizeRange(ref double minValue, ref double maxValue) {
      this.ComputeNiceRange(ref minValue, ref maxValue);
    }

    private bool ApplyForceZero(ref double minValue, ref double maxValue) {
      bool forceZero = (this.OwnerAxis.Style & AxisStyles.ForceZero) != 0;
      if (forceZero) {
        if (minValue > 0d) {
          minValue = 0d;
        }
        if (maxValue < 0d) {
          maxValue = 0d;
        }
      }
      return forceZero;
    }

    /// <summary>
    /// Example: range 100 and step 13 give unit 10 and a rounded step of 20, which is 2 units, so
    /// the minor step is 10.
    /// </summary>
    public void ExpandRange(double range, ref double step, ref double minorStep) {
      AxisFormat format = this.OwnerAxis.LabelsFormat.Format;
      int decimals;
      // Only Y axes derive decimal places from the label format; other axes use zero.
      if (this.OwnerAxis.IsY) {
        decimals = this.GetDecimalPlaces(format, this.OwnerAxis.LabelsFormat.Decimals);
      } else {
        decimals = 0;
      }
      int exponent = (int)GeometryHelper.FloorWithTolerance(System.Math.Log10(range) - 0.5);
      double unit = System.Math.Pow(10d, (double)exponent);
      double precision = System.Math.Pow(10d, (double)decimals);
      double roundedStep = GeometryHelper.CeilingWithTolerance(step / unit) * unit;
      // Refines the unit while rounding overshoots by over 10% of range, but not below the
      // smallest displayable decimal.
      while (roundedStep - step > 0.1 * range) {
        unit /= 10d;
        if (!(unit > System.Math.Pow(10d, (double)(-decimals)))) {
          break;
        }
        roundedStep = GeometryHelper.CeilingWithTolerance(step / unit) * unit;
      }

      if ((this.OwnerAxis.Style & AxisStyles.AutoMinorStep) != 0) {
        // If rounding at least doubled the step, a tenth of it is the minor step.
        if (roundedStep >= 2d * step) {
          minorStep = roundedStep / 10d;
        } else {
          minorStep = roundedStep;
          int divisions = (int)GeometryHelper.FloorWithTolerance(roundedStep / unit);
          // A single unit is read as ten units of the next finer unit.
          if (divisions == 1) {
            divisions = 10;
            unit /= 10d;
          }
          if (divisions <= 5) {
            minorStep = 1d;
          } else if (divisions == 6 || divisions == 8 || divisions == 10) {
            minorStep = 2d;
          } else if (divisions == 7) {
            minorStep = 7d;
          } else if (divisions == 9) {
            minorStep = 3d;
          }
          minorStep = minorStep * unit;
        }
      } else {
        minorStep = 0d;
      }

      if ((this.OwnerAxis.Style & AxisStyles.AllowHalf) != 0 && roundedStep >= step * 2d && roundedStep / (double)this.OwnerAxis.ScaleUnit > 2d / precision) {
        roundedStep /= 2d;
      }

      // The step is rounded up to the label precision; if that passes the range, the unrounded
      // step is used and minorStep is left unrounded.
      step = GeometryHelper.CeilingWithTolerance(roundedStep * precision) / precision;
      if (step > range) {
        step = roundedStep;
        return;
      }
      minorStep = GeometryHelper.CeilingWithTolerance(minorStep * precision) / precision;
    }

    /// <summary>
    /// Values the scale moves to a different position map to 0; others round up to a multiple of
    /// BaseOffset.
    /// </summary>
    protected override double NormalizeValue(double value, AxisScale scale, ref bool gridVisible, ref double foundStep) {
      base.NormalizeValue(value, scale, ref gridVisible, ref foundStep);
      double pos = scale.GetPosition(value);
      if (value != pos) {
        return 0d;
      } else {
        return System.Math.Ceiling(pos / this.BaseOffset) * this.BaseOffset;
      }
    }

    public double ComputeTicks(double minValue, double maxValue, out bool visibleGrid, out bool explicitStep, ref double step) {
      explicitStep = true;
      visibleGrid = this.IsDataAvailable;
      double majorStep = -1d;
      // explicitStep is set to true first because the scale reads and may change it through ref.
      this.BaseOffset = this.Scale.ComputeStep(this.BaseOffset, this.ResolveOffset(minValue), ref explicitStep);
      return this.LayoutStackedValue(false, this.BaseOffset, ref step, ref majorStep);
    }

    protected override double ConvertValue(double value) {
      return value + this.BaseOffset;
    }

    public string FormatValue(double value, ValueFormat format) {
      return format.FormatNumber(value);
    }

    private int GetDecimalPlaces(AxisFormat axisFormat, int value) {
      switch (axisFormat) {
        case AxisFormat.Percentage: {
          value += 2;
          break;
        }
        case AxisFormat.Scientific: {
          // Example: a first scale spanning -250..900 gives exponent 2, so two fewer decimals are
          // shown.
          double max = Math.Max(Math.Abs(this.OwnerAxis.Scales[0].From), Math.Abs(this.OwnerAxis.Scales[0].To));
          int exp = (int)(Math.Ceiling(Math.Log10(max)) - 1);
          value -= exp;
          break;
        }
      }
      return value;
    }
    #endregion
  }
}
