/*
 * Gives a named parameter source that yields serializable DmReportParameter values.
 */
using System.Collections.Generic;
using Telerik.Reporting;

namespace Brabefen.DiagnosticManager.Reporting.Interfaces
{
    public interface IReportParameterRenderer
    {
        string Name { get; set; }
        IEnumerable<DmReportParameter> RenderSerializableParameters();
    }
}
