namespace OfficeToolPlus.Core.Base
{
    /// <summary>
    /// Order gives the stored numbers: Undefined 0 through Slider 4.
    /// </summary>
    public enum InputType
    {
        Undefined,
        /// <summary>
        /// Checkbox
        /// REG_SZ, REG_DWORD
        /// One value and another value
        /// </summary>
        CheckBox,

        /// <summary>
        /// Text box
        /// REG_SZ, REG_EXPAND_SZ
        /// key + value name
        /// </summary>
        TextBox,

        /// <summary>
        /// Dropdown list
        /// REG_SZ, REG_DWORD
        /// key + value name
        /// </summary>
        DropdownList,

        /// <summary>
        /// Slider
        /// REG_DWORD
        /// key + value name
        /// </summary>
        Slider
    }

    /// <summary>
    /// DWord is 4 to match the Win32 REG_DWORD value; String and ExpandString take 1 and 2,
    /// matching REG_SZ and REG_EXPAND_SZ.
    /// </summary>
    public enum RegType
    {
        Undefined,

        /// <summary>
        /// Values are unexpandable text strings. 
        /// If you want to use an environment variable in a path,
        /// use REG_EXPAND_SZ instead.
        /// </summary>
        String,

        /// <summary>
        /// Values are expandable strings containing
        /// unexpanded references to environment variables
        /// </summary>
        ExpandString,

        /// <summary>
        /// Values are represented as 32-bit numerical values.
        /// </summary>
        DWord = 4
    }

    public enum TargetApp
    {
        Unknown = 0,
        Word,
        PowerPoint,
        Excel
    }
}
