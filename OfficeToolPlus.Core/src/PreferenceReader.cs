/*
 * Reads policy definitions from a JSON file with a top-level "policies" array into
 * PreferencePolicy objects. Load fills one static list that every caller shares, reading only the
 * summary fields of each policy. GetPolicies hands out that same list, and Clear empties it.
 * GetPolicyByName parses the file again and builds one full policy from the matching entry,
 * including its registry key, value type and input control data. Both parsers allow trailing
 * commas, and a required property that is absent throws from JsonElement.GetProperty.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using OfficeToolPlus.Core.Base;
using OfficeToolPlus.Core.Base.Preference;

namespace OfficeToolPlus.Core
{
    public class PreferenceReader
    {
        /// <summary>
        /// Shared by all callers of this class and emptied only by Clear.
        /// </summary>
        private static readonly List<PreferencePolicy> preferencePolicies = new List<PreferencePolicy>();

        /// <summary>
        /// Appends rather than replaces, so calling Load twice without Clear leaves each policy in
        /// the list twice. A missing file throws from File.ReadAllText.
        /// </summary>
        public static void Load(string filePath)
        {
            var options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true
            };
            var text = File.ReadAllText(filePath);
            using var document = JsonDocument.Parse(text, options);
            var root = document.RootElement;

            // A file with no "policies" property adds nothing and raises no error.
            if (root.TryGetProperty("policies", out var policies))
            {
                foreach (var item in policies.EnumerateArray())
                {
                    // Only summary fields are read here; Key, ValueName, ExplainText and the input
                    // data stay unset for listed policies.
                    var policy = GetPolicyBaseInfo(item);
                    preferencePolicies.Add(policy);
                }
            }
        }

        /// <summary>
        /// Re-reads and parses the file on every call instead of using the loaded list.
        /// </summary>
        public static PreferencePolicy? GetPolicyByName(string filePath, string name)
        {
            if (File.Exists(filePath))
            {
                var options = new JsonDocumentOptions
                {
                    AllowTrailingCommas = true
                };
                var text = File.ReadAllText(filePath);
                using var document = JsonDocument.Parse(text, options);
                var root = document.RootElement;
                // Unlike Load, a missing "policies" property throws here.
                var policies = root.GetProperty("policies");
                foreach (var item in policies.EnumerateArray())
                {
                    var jsonName = item.GetProperty("name");
                    // Names are compared ignoring case and the first match wins, e.g. "DisableX"
                    // matches an entry named "disablex".
                    if (jsonName.GetString().Equals(name, System.StringComparison.OrdinalIgnoreCase))
                        return GetPolicy(item);
                }
            }
            else
            {
                throw new FileNotFoundException("File not found!", filePath);
            }

            // Reached when no entry matches, so callers must handle null.
            return null;
        }

        public static void Clear() => preferencePolicies.Clear();

        /// <summary>
        /// Returns the live list, so any change a caller makes affects what every later caller
        /// sees.
        /// </summary>
        public static List<PreferencePolicy> GetPolicies() => preferencePolicies;

        /// <summary>
        /// Get basic infomation
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static PreferencePolicy GetPolicyBaseInfo(JsonElement element)
        {
            // Every property read here is required. An entry missing any of them throws and stops
            // Load, and the entries read before it stay in the list.
            var policy = new PreferencePolicy();
            var jsonValue = element.GetProperty("parentCategory");
            jsonValue = jsonValue.GetProperty("ref");
            policy.ParentCategory = jsonValue.GetString();
            jsonValue = element.GetProperty("supportedOn");
            jsonValue = jsonValue.GetProperty("ref");
            // A supportedOn ref containing "Windows7" in any case gives version 6.1; any other ref
            // gives 6.2.
            policy.MinOSVersion = jsonValue.GetString().Contains("Windows7", System.StringComparison.OrdinalIgnoreCase) ? new System.Version(6, 1) : new System.Version(6, 2);
            jsonValue = element.GetProperty("name");
            policy.Name = jsonValue.GetString();
            jsonValue = element.GetProperty("displayName");
            policy.DisplayName = jsonValue.GetString();
            jsonValue = element.GetProperty("application");
            policy.Application = jsonValue.GetString();

            // Each tag is appended to the list that PreferencePolicy's initializer creates.
            jsonValue = element.GetProperty("tags");
            foreach (var item in jsonValue.EnumerateArray())
            {
                policy.Tags.Add(item.GetString());
            }
            return policy;
        }
        
        /// <summary>
        /// Builds the full policy: the same base fields as GetPolicyBaseInfo plus explainText, then
        /// the optional key and valueName, then one input control chosen from the shape of the
        /// JSON.
        /// </summary>
        private static PreferencePolicy GetPolicy(JsonElement element)
        {
            var policy = new PreferencePolicy();
            var jsonValue = element.GetProperty("parentCategory");
            jsonValue = jsonValue.GetProperty("ref");
            policy.ParentCategory = jsonValue.GetString();
            jsonValue = element.GetProperty("supportedOn");
            jsonValue = jsonValue.GetProperty("ref");
            policy.MinOSVersion = jsonValue.GetString().Contains("Windows7", System.StringComparison.OrdinalIgnoreCase) ? new System.Version(6, 1) : new System.Version(6, 2);
            jsonValue = element.GetProperty("name");
            policy.Name = jsonValue.GetString();
            jsonValue = element.GetProperty("displayName");
            policy.DisplayName = jsonValue.GetString();
            jsonValue = element.GetProperty("explainText");
            policy.ExplainText = jsonValue.GetString();
            jsonValue = element.GetProperty("application");
            policy.Application = jsonValue.GetString();

            jsonValue = element.GetProperty("tags");
            foreach (var item in jsonValue.EnumerateArray())
            {
                policy.Tags.Add(item.GetString());
            }

            // key and valueName are optional; when absent they stay null.
            if (element.TryGetProperty("key", out var jsonKey))
            {
                policy.Key = jsonKey.GetString();
            }
            if (element.TryGetProperty("valueName", out var jsonValueName))
            {
                policy.ValueName = jsonValueName.GetString();
            }

            // A policy with both enabledValue and disabledValue is a checkbox, and its elements
            // are not read.
            if (element.TryGetProperty("enabledValue", out var enabledValue) && element.TryGetProperty("disabledValue", out var disabledValue))
            {
                policy.InputType = InputType.CheckBox;
                // Both values must hold "string" for REG_SZ. Otherwise both are read from
                // decimal.value, and a side that lacks it throws.
                if (enabledValue.TryGetProperty("string", out var _enableValue) && disabledValue.TryGetProperty("string", out var _disableValue))
                {
                    policy.RegType = RegType.String;
                    policy.InputData = new CheckBoxType
                    {
                        EnableValue = _enableValue.GetString(),
                        DisableValue = _disableValue.GetString()
                    };
                }
                else
                {
                    // InputData then holds boxed ints, e.g. 1 for enabled and 0 for disabled.
                    policy.RegType = RegType.DWord;
                    policy.InputData = new CheckBoxType
                    {
                        EnableValue = enabledValue.GetProperty("decimal").GetProperty("value").GetInt32(),
                        DisableValue = disabledValue.GetProperty("decimal").GetProperty("value").GetInt32()
                    };
                }
            }
            else
            {
                // A policy with neither checkbox values nor elements keeps InputType Undefined and
                // a null InputData.
                if (element.TryGetProperty("elements", out var elements))
                {
                    elements = elements.GetProperty("items");
                    // Each recognised item overwrites InputType, RegType and InputData, so when
                    // there are several items only the last recognised one is kept.
                    foreach (var item in elements.EnumerateArray())
                    {
                        jsonValue = item.GetProperty("inputType");
                        var inputType = jsonValue.GetString();
                        // Unknown input types fall through to default and change nothing.
                        switch (inputType)
                        {
                        // Dropdown list
                        case "dropdownList":
                            {
                                policy.InputType = InputType.DropdownList;
                                var inputData = new DropdownListType();
                                jsonValue = item.GetProperty("id");
                                inputData.ID = jsonValue.GetString();
                                jsonValue = item.GetProperty("valueName");
                                inputData.ValueName = jsonValue.GetString();
                                jsonValue = item.GetProperty("item");

                                foreach (var jsonItem in jsonValue.EnumerateArray())
                                {
                                    // An item without displayName gets an empty caption.
                                    var value = string.Empty;
                                    if (jsonItem.TryGetProperty("displayName", out var outDisplayName))
                                    {
                                        value = outDisplayName.GetString();
                                    }
                                    // The stored key is a string for REG_SZ or a uint for
                                    // REG_DWORD; a value in neither form is skipped.
                                    jsonValue = jsonItem.GetProperty("value");
                                    if (jsonValue.TryGetProperty("string", out var propValue))
                                    {
                                        // REG_SZ
                                        inputData.KeyValues.Add(propValue.GetString(), value);
                                        // RegType follows the last item read, so a list mixing
                                        // both forms ends with the type of its final entry.
                                        policy.RegType = RegType.String;
                                    }
                                    else
                                    {
                                        // REG_DWORD
                                        jsonValue = jsonItem.GetProperty("value");
                                        if (jsonValue.TryGetProperty("decimal", out propValue))
                                        {
                                            // Dictionary.Add throws on a repeated value in either
                                            // branch, which ends the whole read.
                                            inputData.KeyValues.Add(propValue.GetProperty("value").GetUInt32(), value);
                                            policy.RegType = RegType.DWord;
                                        }
                                    }
                                }
                                policy.InputData = inputData;
                            }
                            break;

                        // Textbox
                        case "textBox":
                            {
                                // Starts as REG_SZ and becomes ExpandString only when
                                // expandableSpecified and expandable are both true.
                                policy.RegType = RegType.String;
                                policy.InputType = InputType.TextBox;
                                var inputData = new TextBoxType();
                                jsonValue = item.GetProperty("id");
                                inputData.ID = jsonValue.GetString();
                                jsonValue = item.GetProperty("valueName");
                                inputData.ValueName = jsonValue.GetString();

                                // An item-level key is stored in the TextBoxType and does not
                                // replace policy.Key.
                                if (item.TryGetProperty("key", out var jsonItemKey))
                                {
                                    inputData.Key = jsonItemKey.GetString();
                                }

                                // An empty or absent caption leaves Caption null.
                                if (item.TryGetProperty("caption", out var jsonCaption) && !string.IsNullOrEmpty(jsonCaption.GetString()))
                                {
                                    inputData.Caption = jsonCaption.GetString();
                                }

                                // The *Specified flags are required properties, and each one
                                // guards reading the value it names.
                                jsonValue = item.GetProperty("expandableSpecified");
                                if (jsonValue.GetBoolean())
                                {
                                    jsonValue = item.GetProperty("expandable");
                                    if (jsonValue.GetBoolean())
                                    {
                                        policy.RegType = RegType.ExpandString;
                                    }
                                }
                                jsonValue = item.GetProperty("requiredSpecified");
                                if (jsonValue.GetBoolean())
                                {
                                    jsonValue = item.GetProperty("required");
                                    inputData.Required = jsonValue.GetBoolean();
                                }

                                // Without a specified maximum, MaxLength stays int.MaxValue, which
                                // ToString shows as undefined.
                                jsonValue = item.GetProperty("maxLengthSpecified");
                                if (jsonValue.GetBoolean())
                                {
                                    jsonValue = item.GetProperty("maxLength");
                                    inputData.MaxLength = jsonValue.GetInt32();
                                }
                                policy.InputData = inputData;
                            }
                            break;

                        // Decimal textbox
                        case "decimalTextBox":
                            {
                                // A decimal text box is modelled as a REG_DWORD slider.
                                policy.RegType = RegType.DWord;
                                policy.InputType = InputType.Slider;
                                var inputData = new SliderType();
                                jsonValue = item.GetProperty("id");
                                inputData.ID = jsonValue.GetString();
                                jsonValue = item.GetProperty("valueName");
                                inputData.ValueName = jsonValue.GetString();

                                if (item.TryGetProperty("caption", out jsonValue) && !string.IsNullOrEmpty(jsonValue.GetString()))
                                {
                                    inputData.Caption = jsonValue.GetString();
                                }

                                // Unspecified bounds keep the SliderType defaults of 0 and 999;
                                // e.g. minValueSpecified false with maxValueSpecified true and
                                // maxValue 100 gives a range of 0 to 100.
                                jsonValue = item.GetProperty("minValueSpecified");
                                if (jsonValue.GetBoolean())
                                {
                                    jsonValue = item.GetProperty("minValue");
                                    inputData.MinValue = jsonValue.GetInt32();
                                }
                                jsonValue = item.GetProperty("maxValueSpecified");
                                if (jsonValue.GetBoolean())
                                {
                                    jsonValue = item.GetProperty("maxValue");
                                    // Read as a 64-bit value to match the long type of
                                    // SliderType.MaxValue.
                                    inputData.MaxValue = jsonValue.GetInt64();
                                }
                                policy.InputData = inputData;
                            }
                            break;

                        default:
                            break;
                        }                        
                    }
                }
            }

            // Fields that no branch matched keep their defaults.
            return policy;
        }
    }
}
