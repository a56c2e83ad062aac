/*
 * Holds the enabled and disabled registry data of a checkbox policy, either as strings or as
 * integers.
 */
namespace OfficeToolPlus.Core.Base.Preference
{
    public class CheckBoxType
    {
        public object EnableValue { get; set; }

        public object DisableValue { get; set; }

        public override string ToString()
        {
            return $"Enable value: {EnableValue}" + $"\nDisable value: {DisableValue}";
        }
    }
}
