namespace SysaVo.WinForms.Data.Expressions
{
    internal class PresetVariableDateTime
    {
        public PresetVariableDateTimes Value { get; set; }

        public static implicit operator PresetVariableDateTime(PresetVariableDateTimes value)
        {
            return new PresetVariableDateTime { Value = value };
        }

        /// <summary>
        /// Returns localized text keyed by the enum member name. ResourceManager returns null when
        /// the resources lack that key.
        /// </summary>
        public override string ToString()
        {
            return Resources.ResourceManager.GetString(Value.ToString(), Resources.Culture);
        }
    }
}
