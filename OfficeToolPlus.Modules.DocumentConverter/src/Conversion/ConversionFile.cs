/*
 * Describes one file queued for conversion, with its target application, output extension, source
 * file and output index, ordered by full path.
 */
using System;
using System.IO;
using OfficeApp = OfficeToolPlus.Core.Base.TargetApp;

namespace OfficeToolPlus.Modules.DocumentConverter.Conversion;

public class ConversionFile : IComparable
{
    public OfficeApp OfficeApp { get; set; }

    public string NewFormat { get; set; }

    public FileInfo FileInfo { get; set; }

    public int Index { get; set; }

    public int CompareTo(object obj)
    {
        ConversionFile conversionFile = obj as ConversionFile;
        return FileInfo.FullName.CompareTo(conversionFile.FileInfo.FullName);
    }
}
