/*
 * Converts Office files to other formats by driving Excel, PowerPoint or Word through COM interop,
 * one method per application. Each method starts one hidden application instance with alerts off,
 * converts the listed files in order, and quits that instance in a finally block, even when a
 * conversion throws. Each output goes next to its source under the same name with the new
 * extension, and a file is skipped when that output already exists. Cancellation is checked only
 * between files. A file whose Index is -1 throws, which stops the rest of the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Office.Core;
using MSExcel = Microsoft.Office.Interop.Excel;
using MSPowerPoint = Microsoft.Office.Interop.PowerPoint;
using MSWord = Microsoft.Office.Interop.Word;

namespace OfficeToolPlus.Modules.DocumentConverter.Conversion;

public class Converter
{
    /// <summary>
    /// Index is cast to XlFileFormat for SaveAs2, so it must hold a valid value of that enum
    /// whenever the target is neither PDF nor XPS.
    /// </summary>
    public static void ConvertExcelDocument(List<ConversionFile> list, CancellationToken cancellationToken)
    {
        var excel = new MSExcel.Application
        {
            DisplayAlerts = false,
            CSVDisplayNumberConversionWarning = false
        };

        try
        {
            foreach (var f in list)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // ChangeExtension keeps the folder and base name, so C:\a\book.xlsx with NewFormat
                // ".csv" targets C:\a\book.csv, and an existing book.csv is left untouched.
                if (!File.Exists(Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat)))
                {
                    MSExcel.Workbook workbook = excel.Workbooks.Open(f.FileInfo.FullName);

                    // PDF and XPS export only the active sheet, not the whole workbook, and they
                    // ignore Index.
                    if (f.NewFormat.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        ((MSExcel.Worksheet)excel.ActiveSheet).ExportAsFixedFormat2(MSExcel.XlFixedFormatType.xlTypePDF, Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat), MSExcel.XlFixedFormatQuality.xlQualityStandard, OpenAfterPublish: false);
                    }
                    else if (f.NewFormat.Equals(".xps", StringComparison.OrdinalIgnoreCase))
                    {
                        ((MSExcel.Worksheet)excel.ActiveSheet).ExportAsFixedFormat2(MSExcel.XlFixedFormatType.xlTypeXPS, Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat), MSExcel.XlFixedFormatQuality.xlQualityStandard, OpenAfterPublish: false);
                    }
                    else
                    {
                        // This check runs after the workbook is opened, unlike in the other two
                        // methods.
                        if (f.Index == -1)
                            throw new Exception("Index cannot be less than zero.");

                        workbook.SaveAs2(Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat), (MSExcel.XlFileFormat)f.Index);
                    }

                    // Passing false closes without saving, so the source workbook is never
                    // changed.
                    workbook.Close(false);
                }
            }
        }
        catch (Exception)
        {
            // Rethrowing keeps the original stack trace, and the finally block still quits Excel.
            throw;
        }
        finally
        {
            excel.Quit();
        }
    }

    public static void ConvertPowerPointDocument(List<ConversionFile> list, CancellationToken cancellationToken)
    {
        var powerPoint = new MSPowerPoint.Application
        {
            DisplayAlerts = MSPowerPoint.PpAlertLevel.ppAlertsNone
        };

        try
        {
            foreach (var f in list)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                if (!File.Exists(Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat)))
                {
                    if (f.Index == -1)
                        throw new Exception("Index cannot be less than zero.");

                    // The arguments open the file read-only, as a titled file, with no visible
                    // window.
                    MSPowerPoint.Presentation presentation = powerPoint.Presentations.Open(f.FileInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);

                    // Index is cast to PpSaveAsFileType and picks the output format.
                    presentation.SaveAs(Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat), (MSPowerPoint.PpSaveAsFileType)f.Index, MsoTriState.msoTriStateMixed);

                    presentation.Close();
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            powerPoint.Quit();
        }
    }

    /// <summary>
    /// The format comes from Index cast to WdSaveFormat, and Quit(false) exits without saving any
    /// documents still open.
    /// </summary>
    public static void ConvertWordDocument(List<ConversionFile> list, CancellationToken cancellationToken)
    {
        var word = new MSWord.Application
        {
            DisplayAlerts = MSWord.WdAlertLevel.wdAlertsNone
        };

        try
        {
            foreach (var f in list)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                if (!File.Exists(Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat)))
                {
                    if (f.Index == -1)
                        throw new Exception("Index cannot be less than zero.");

                    MSWord._Document document = word.Documents.Open(f.FileInfo.FullName);

                    document.SaveAs2(Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat), (MSWord.WdSaveFormat)f.Index);
                    // Closing with false discards changes, so the source document stays as it was.
                    document.Close(false);
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            ((MSWord._Application)word).Quit(false);
        }
    }
}
