/*
 * Declares a marker attribute for classes, structs and interfaces that holds four settings.
 * Because of Conditional("NEVER"), the compiler keeps uses of it in metadata only when a NEVER
 * symbol is defined. Its settings are read and written through get and set methods, so attribute
 * syntax cannot assign them, and an applied instance carries only the constructor defaults.
 */
using System;
using System.Diagnostics;

namespace SysaVo.WinForms.Internal
{
    [Conditional("NEVER"), AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    internal sealed class FeatureFlagsAttribute : Attribute
    {
        #region Atributos privados
        private bool enabled;
        private bool strict;
        private bool cached;
        private string label;
        #endregion

        #region Constructores
        /// <summary>
        /// Enabled and strict start as true, while cached stays false and label stays null.
        /// </summary>
        public FeatureFlagsAttribute()
        {
            this.SetEnabled(true);
            this.SetStrict(true);
        }
        #endregion

        #region Métodos
        public bool GetEnabled()
        {
            return this.enabled;
        }
        public void SetEnabled(bool value)
        {
            this.enabled = value;
        }
        public bool GetStrict()
        {
            return this.strict;
        }
        public void SetStrict(bool value)
        {
            this.strict = value;
        }
        public bool GetCached()
        {
            return this.cached;
        }
        public void SetCached(bool value)
        {
            this.cached = value;
        }
        public string GetLabel()
        {
            return this.label;
        }
        public void SetLabel(string value)
        {
            this.label = value;
        }
        #endregion
    }
}
