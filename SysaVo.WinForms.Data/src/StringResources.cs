/*
 * Loads the StringTable resources for the current UI culture from this assembly the first time a
 * string is asked for, keeps them in a static field and looks strings up by key. GetString calls
 * LoadStringSet, which builds a ResourceManager for the namespace-qualified name and takes its
 * resource set; later calls reuse the cached set.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Globalization;
    using System.Resources;

    internal static class StringResources
    {
        #region Private Fields

        /// <summary>
        /// Null until the first GetString call; the culture current at that moment stays in use for
        /// the rest of the process, even if the UI culture changes.
        /// </summary>
        private static ResourceSet _stringSet = null;

        #endregion

        #region Private Methods

        private static string GetNamespace(string baseName)
        {
            string @namespace = typeof(StringResources).Namespace + "." + baseName;
            // Maps any DataProviders segment in the name to Data, so the name resolves to the
            // embedded resource under the Data namespace, for example
            // SysaVo.WinForms.Data.StringTable.
            return @namespace.Replace("DataProviders", "Data");
        }

        private static ResourceManager GetResourceManager(string baseName, Type resourceSource)
        {
            return new ResourceManager(GetNamespace(baseName), typeof(StringResources).Assembly, resourceSource);
        }

        private static ResourceSet GetResourceSet(string baseName, Type resourceSource)
        {
            ResourceManager manager = GetResourceManager(baseName, resourceSource);
            // The two true arguments let the manager load the set if it is not yet loaded and fall
            // back through parent cultures to the neutral resources.
            return manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
        }

        private static void LoadStringSet()
        {
            if (_stringSet == null)
            {
                _stringSet = GetResourceSet("StringTable", null);
            }
        }

        #endregion

        #region Internal Methods

        internal static string GetString(string key)
        {
            if (_stringSet == null)
            {
                LoadStringSet();
            }

            // ResourceSet.GetString returns null when the key is not in the set.
            return _stringSet.GetString(key);
        }

        #endregion
    }
}
