/*
 * Describes a dropdown-list policy element: its registry value name and the choices it offers,
 * which ToString prints one "value: caption" line each.
 */
using System.Collections.Generic;
using System.Text;

namespace OfficeToolPlus.Core.Base.Preference
{
    public class DropdownListType
    {
        public string ID { get; set; }

        public string ValueName { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// Maps each stored registry value, a string or an unsigned integer, to its caption; keys
        /// must be unique.
        /// </summary>
        public Dictionary<object, string> KeyValues = new Dictionary<object, string>();

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append($"Value name: {ValueName ?? "undefined"}" + "\nList:\n");
            foreach (var item in KeyValues)
            {
                sb.Append($"{item.Key}: {item.Value}\n");
            }
            return sb.ToString();
        }
    }
}
