/*
 * Turns chart label macros, bound data fields and resource keys into display text.
 * ExpandLabelMacro accepts each macro in a short or long form and reads the matching series or
 * point value from the chart data, then formats it with the effective format of the series' X or Y
 * axis. ResolveDataFieldValue reads a named field from the bound row for a point. The resource
 * helpers read strings for the current UI culture, and GetLocalizedString checks StringTable
 * before falling back to stringResources, which it loads on first use.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	public partial class Chart
	{
		#region Private methods.
		internal string ExpandLabelMacro(int seriesIndex, int pointIndex, string name, int offsetWithinSeries, int offsetByPoint)
		{
			// Offsets are added before any lookup, so with seriesIndex 1 and offsetWithinSeries 2
			// every read below uses series 3.
			int originalSeriesIndex = seriesIndex + offsetWithinSeries;
			int originalPointIndex = pointIndex + offsetByPoint;

			IData data = chartData;
			SeriesAttributes seriesAttr = GetSeries(originalSeriesIndex);
			AxisX axisX = seriesAttr.AxisX;
			AxisY axisY = seriesAttr.AxisY;
			CultureInfo culture = Culture;
			ValueFormat axisXfmt = axisX.GetEffectiveFormat();
			ValueFormat axisYfmt = axisY.GetEffectiveFormat();
			// Builds a standard numeric format from the Y axis decimals, for example Decimals 2
			// gives "N2"; only the percentage macros use it.
			string number = "N" + axisYfmt.Decimals.ToString(CultureInfo.InvariantCulture);
			ValueFormat formatNumber = axisYfmt;
			GalleryProp type = seriesAttr.TypeProp;
			// The "i" macro yields a value only when YFrom holds data and the gallery type carries
			// the UseIniValues flag.
			bool useHiddenInterp_X = data.YFrom.HasData && !((type & GalleryProp.UseIniValues) == 0);
			bool useHiddenInterp_Y = data.X.HasData;
			// These start as NaN, so a macro that leaves pointValue unset ends as an empty string
			// at the hidden-value check below.
			double seriesTotal = Double.NaN;
			double seriesTotalAbs = Double.NaN;
			double seriesTotalSigned = Double.NaN;
			double seriesMaxVal = Double.NaN;
			double seriesMinVal = Double.NaN;
			double pointTotal = Double.NaN;
			int points = data.Points;
			double pointValue = Double.NaN;
			ILabelCollection legends;
			switch (name)
			{
				case "s":
				case "SeriesText":
					legends = data.GetSeriesLegend();
					if (legends == null || legends.Count <= 0)
					{
						return null;
					}
					return legends[originalSeriesIndex];
				case "l":
				case "Label":
					legends = data.GetValuesLegend(false);
					if (legends == null || legends.Count <= 0)
					{
						return null;
					}
					// The modulo wraps the point index into one series' range, for example points
					// 10 and index 23 read label 3.
					return legends[originalPointIndex % points];
				case "k":
				case "KeyLabel":
					legends = data.GetValuesLegend(true);
					if (legends == null || legends.Count <= 0)
					{
						return null;
					}
					return legends[originalPointIndex % points];
				case "x":
				case "X":
					if (useHiddenInterp_Y)
					{
						// X values are divided by the X axis scale unit, and the X axis format
						// replaces the Y format for the final text.
						pointValue = data.X[originalSeriesIndex, originalPointIndex % points] / axisX.Scale.ScaleUnit;
						formatNumber = axisXfmt;
					}
					break;
				case "i":
				case "YFrom":
					if (useHiddenInterp_X)
					{
						pointValue = data.YFrom[originalSeriesIndex, originalPointIndex % points];
						pointValue /= axisY.FindScaleByValue(pointValue).ScaleUnit;
					}
					break;
				case "v":
				case "Y":
					// Unlike X, YFrom and the labels, Y reads the point index without wrapping it.
					pointValue = data.Y[originalSeriesIndex, originalPointIndex];
					pointValue /= axisY.FindScaleByValue(pointValue).ScaleUnit;
					break;
				case "t":
				case "SeriesTotal":
				case "p":
				case "SeriesPercentage":
					{
						if (DataUnit.IsValueHidden(seriesTotal))
						{
							seriesTotal = data.GetSeriesTotal(originalSeriesIndex, out seriesMaxVal, out seriesMinVal);
						}
						if (name == "t" || name == "SeriesTotal")
						{
							pointValue = seriesTotal;
							break;
						}
						double seriesPercentage;
						// A zero total reports 0 percent rather than dividing by zero.
						if (seriesTotal == 0)
						{
							seriesPercentage = 0;
						}
						else
						{
							// For example Y 25 over a series total of 200 gives 12.5, which "N2"
							// renders as 12.50 in the chart culture.
							seriesPercentage = data.Y[originalSeriesIndex, originalPointIndex] / seriesTotal * 100;
						}
						// Percentages are returned here with the "N" format and never reach the
						// axis FormatNumber call.
						return seriesPercentage.ToString(number, culture);
					}
				case "T":
				case "PointTotal":
				case "P":
				case "PointPercentage":
					{
						if (DataUnit.IsValueHidden(pointTotal))
						{
							// Only the returned total is used; the two out values are not read
							// afterwards.
							pointTotal = data.GetPointTotal(originalPointIndex, out seriesTotalAbs, out seriesTotalSigned);
						}
						if (name == "T" || name == "PointTotal")
						{
							pointValue = pointTotal;
							break;
						}
						double pointPercentage;
						if (pointTotal == 0)
						{
							pointPercentage = 0;
						}
						else
						{
							pointPercentage = data.Y[originalSeriesIndex, originalPointIndex] / pointTotal * 100;
						}
						return pointPercentage.ToString(number, culture);
					}
				case "S":
				case "SeriesIndex":
					// Indices use the invariant culture, whatever Culture is set on the chart.
					return originalSeriesIndex.ToString(CultureInfo.InvariantCulture);
				case "N":
				case "PointIndex":
					return originalPointIndex.ToString(CultureInfo.InvariantCulture);
				case "L":
				case "PointText":
					{
						if (PointAttributes == null)
						{
							// With no PointAttributes the result is an empty string, while
							// attributes without text give null.
							return string.Empty;
						}
						PointAttributes pointAttr = PointAttributes.GetAttributes(originalSeriesIndex, originalPointIndex);
						string text = null;
						if (pointAttr != null)
						{
							text = pointAttr.Text;
						}
						if (text == null)
						{
							// Falls back to the attributes stored under series index -1 for the
							// same point.
							pointAttr = PointAttributes.GetAttributes(-1, originalPointIndex);
							if (pointAttr != null)
							{
								text = pointAttr.Text;
							}
						}
						return text;
					}
				default:
					// Unrecognised names produce this literal text instead of throwing.
					return "<unknown macro>";
			}
			if (DataUnit.IsValueHidden(pointValue))
			{
				return string.Empty;
			}
			// Totals and axis values reach here; "x" uses the X axis format, and every other macro
			// that gets this far uses the Y axis format.
			return formatNumber.FormatNumber(pointValue);
		}

		internal string ResolveDataFieldValue(string macro, int pointIndex)
		{
			// A missing row, an unknown field name and a null field value all give an empty
			// string.
			object row = GetDataValue(pointIndex);
			if (row == null)
			{
				return string.Empty;
			}
			DataField field = DataSourceSettings.DataFields.Find(macro);
			if (field == null)
			{
				return string.Empty;
			}
			object value = field.GetValue(row);
			if (value != null)
			{
				return value.ToString();
			}
			else
			{
				return string.Empty;
			}
		}

		internal static string GetResourceString(string key)
		{
			ResourceManager resourceManager = CreateResourceManager("CfxStrings", null);
			// With tryParents true, a key missing for a specific culture is looked up in the
			// parent cultures; the set is closed once the string is read.
			ResourceSet resourceSet = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			string value = resourceSet.GetString(key);
			resourceSet.Close();
			return value;
		}

		internal static string GetVectorTemplate(string key)
		{
			ResourceManager resourceManager = CreateResourceManager("CfxVectorTemplates", null);
			ResourceSet resourceSet = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			string value = resourceSet.GetString(key);
			resourceSet.Close();
			return value;
		}

		internal static string FormatResourceString(string key, params object[] args)
		{
			string format = GetResourceString(key);
			// Arguments are formatted with CurrentCulture, while the pattern itself comes from the
			// CurrentUICulture resources.
			return string.Format(Thread.CurrentThread.CurrentCulture, format, args);
		}

		private string GetLocalizedString(string key)
		{
			if (StringTable != null)
			{
				string value;
				// A key mapped to null in StringTable counts as missing and falls through to the
				// resources.
				if (StringTable.TryGetValue(key, out value) && value != null)
				{
					return value;
				}
			}
			if (stringResources == null)
			{
				LoadResources();
			}
			return stringResources.GetString(key);
		}

		internal string GetRenderingError(out string detail)
		{
			detail = null;
			// Returns only a key of the form RenderingErrorCode.<status code>; detail is always
			// null.
			return string.Format("RenderingErrorCode.{0}", layoutEngine.GetStatusCode());
		}
		#endregion
	}
}
