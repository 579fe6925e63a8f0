/*
 * A data provider that can also apply a collection of field mappings.
 */
using SysaVo.WinForms.Data.Internal;

namespace ChartFX.WinForms {
	internal interface IDataFieldMapper : IDataProvider {
		void ApplyFieldMappings(ChartFX.WinForms.Internal.DataFieldMappingCollection mappings);
	}
}
