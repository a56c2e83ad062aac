/*
 * Describes a text policy element: its registry value name, whether input is required, and its
 * length limit.
 */
using System;

namespace OfficeToolPlus.Core.Base.Preference
{
    public class TextBoxType
    {
        public int MaxLength { get; set; } = int.MaxValue;

        public string ID { get; set; }

        public string ValueName { get; set; }

        public string Caption { get; set; }

        public string Key { get; set; }

        public bool Required { get; set; }

        public override string ToString()
        {
            // int.MaxValue means no limit and prints as "undefined"; the cast to object lets both
            // branches share one type.
            return $"Value name: {ValueName ?? "undefined"}" + $"\nRequired: {Required}" + $"\nMax length: {(MaxLength == Int32.MaxValue ? "undefined" : (object)MaxLength)}";
        }
    }
}
