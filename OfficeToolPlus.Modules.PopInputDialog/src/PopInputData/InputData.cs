/*
 * Carries the prompt message and the callback that receives the entered text.
 */
using System;

namespace OfficeToolPlus.Modules.PopInputDialog.PopInputData
{
    public class InputData
    {
        public string Message { get; set; }
        public Action<string> Action { get; set; }
    }
}
