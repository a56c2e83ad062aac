/*
 * Holds one policy read from the JSON policy file: its registry location, value type, editing
 * control, category, names and tags.
 */
using System;
using System.Collections.Generic;

namespace OfficeToolPlus.Core.Base
{
    public class PreferencePolicy
    {
        public string ParentCategory { get; set; }

        public Version MinOSVersion { get; set; }

        public InputType InputType { get; set; }

        public RegType RegType { get; set; }

        public List<string> Tags { get; set; } = new List<string>();

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string ExplainText { get; set; }

        public string Application { get; set; }

        public string Key { get; set; }

        public string ValueName { get; set; }

        /// <summary>
        /// One of CheckBoxType, DropdownListType, TextBoxType or SliderType, matching InputType, or
        /// null when the policy defines no input.
        /// </summary>
        public object InputData { get; set; }

        public override string ToString()
        {
            return $"Min OS version: {MinOSVersion}\n" +
                $"Key: {Key}\n" +
                $"Reg type: {RegType}\n" +
                $"Value name: {ValueName ?? "undefined"}\n" +
                $"\nData:" +
                $"\n{InputData}";
        }
    }
}
