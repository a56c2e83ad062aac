/*
 * Describes a numeric policy element and its allowed range; ToString prints the value name and
 * both bounds.
 */
namespace OfficeToolPlus.Core.Base.Preference
{
    public class SliderType
    {
        public string ID { get; set; }

        public string ValueName { get; set; }

        public string Caption { get; set; }

        public int MinValue { get; set; }

        /// <summary>
        /// Stays 999 when the policy gives no maximum.
        /// </summary>
        public long MaxValue { get; set; } = 999;

        public override string ToString()
        {
            return $"Value name: {ValueName ?? "undefined"}" +
                $"\nMin value: {MinValue}" +
                $"\nMax value: {MaxValue}";
        }
    }
}
