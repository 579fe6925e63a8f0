// Stand-in for Microsoft.Reporting.WinForms (the WinForms ReportViewer, not served here): only the
// report parameter the reports build for their RDL layouts, a name with its values.
using System.Collections.Specialized;

namespace Microsoft.Reporting.WinForms
{
    public sealed class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new StringCollection { value };
        }

        public string Name { get; set; }
        public StringCollection Values { get; private set; }
    }
}
