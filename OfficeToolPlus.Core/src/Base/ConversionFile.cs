using System.IO;

namespace OfficeToolPlus.Core.Base
{
    /// <summary>
    /// A model class for conversion files.
    /// </summary>
    public class ConversionFile
    {
        /// <summary>
        /// Target app of this document.
        /// Word or PowerPoint
        /// </summary>
        public TargetApp TargetApp { get; set; }

        /// <summary>
        /// Saved as this format. 
        /// </summary>
        public string NewFormat { get; set; }

        /// <summary>
        /// FileInfo
        /// </summary>
        public FileInfo FileInfo { get; set; }

        /// <summary>
        /// Index of conversion format,
        /// such as: 
        /// From PowerPoint Enumerations PpSaveAsFileType
        /// [PpSaveAsFileType.ppSaveAsFlatXML]
        /// or From Word Enumerations WdSaveFormat
        /// [WdSaveFormat.wdFormatTextLineBreaks]
        /// </summary>
        public int Index { get; set; }
    }
}
