/*
 * Contract for reshaping the field set and the items, returning a range of transformed items, and
 * raising DataChanged with list-changed arguments.
 */
namespace SysaVo.WinForms.Data
{
    using System.Collections;
    using System.ComponentModel;

    public interface IDataTransformer
    {
        void TransformDataFields (DataFieldCollection dataFields, IEnumerable items);

        IEnumerable TransformItems (DataFieldCollection dataFields, IEnumerable items);

        IEnumerable TransformItemRange (int startIndex, int count, IEnumerable items, bool returnLeaves);

        event ListChangedEventHandler DataChanged;
    }
}
