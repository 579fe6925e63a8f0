/*
 * Bundle of state for building labels: a StringBuilder, a format string, a label collection with
 * its count, and a label size. Copies of this struct share the builder and collection but not the
 * count or size.
 */
using System;
using System.Text;

using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Legacy")]
    public struct PercLabelInfo
    {
        public StringBuilder m_sb;
        public String m_sFormat;
        public ILabelCollection m_pLabel;
        public int m_nLabelCount;
        public System.Drawing.Size m_szSizeLabel;
    }
}
