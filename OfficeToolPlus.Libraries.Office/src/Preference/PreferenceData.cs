using OfficeToolPlus.Core.Base;

namespace OfficeToolPlus.Libraries.Office.Preference
{
    /// <summary>
    /// One policy value chosen in the preference editor; a null Value removes the policy.
    /// </summary>
    public class PreferenceData
    {
        public string ID { get; set; }

        public string App { get; set; }

        public RegType RegistryType { get; set; }

        public string Key { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
