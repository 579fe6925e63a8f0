using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;

namespace ChartFX.WinForms.Internal.UI
{
   /// <summary>
   /// Defines <c>DataAnalysisLoadViewsContainer</c> container for <c>DataAnalysisLoadViewForm</c> in form of drop down menu.
   /// </summary>
   internal sealed class DataAnalysisLoadViewsContainer : MenuContainer<DataAnalysisLoadViewForm>
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="DataAnalysisLoadViewsContainer"/> class.
      /// </summary>
      public DataAnalysisLoadViewsContainer()
      {
      }



   }
}
