namespace OfficeToolPlus.Core
{
    /// <summary>
    /// Paths relative to the working directory; a changed working directory breaks every tool
    /// lookup.
    /// </summary>
    public static class ComponentsPath
    {
        /// <summary>
        /// Bare file name with no folder, unlike the other entries.
        /// </summary>
        public const string ConfigForISO = "ConfigForISO.xml";
        public const string OfficeDeploymentTool = @"files\setup.exe";
        public const string PreferencesPath = @"files\preferences";
        public const string OSPPPath = @"files\activate\ospp.vbs";
        public const string VLMCSPath = @"files\activate\vlmcs.exe";
    }
}
