using System;
using System.Diagnostics.CodeAnalysis;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal {

    [CLSCompliant(false)]
    public static class ProductInfoExternal {

        /// <summary>
        /// Returns the product info object used for licensation
        /// </summary>
        public static IProductInfo GetProductInfo() {
            // Returns the shared ProductInfo instance from Singleton, so every caller gets the
            // same object.
            return Singleton<ProductInfo>.Instance;
        }
    }
}
