/*
 * Converts batches of Word or PowerPoint files to another format by driving the Office
 * applications through COM interop. Each method starts one application instance with alerts off
 * and walks the list in order. For each file it opens the source, saves a copy beside it with the
 * new extension and the format number taken from ConversionFile.Index, and closes it. Files whose
 * target already exists are skipped, so an interrupted batch can be rerun. The application is quit
 * in finally, even when a file fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using OfficeToolPlus.Core.Base;
using Excel = Microsoft.Office.Interop.Excel;
using MSExcel = Microsoft.Office.Interop.Excel.XlFileFormat;
using MSOffice = Microsoft.Office.Core;
using MSWord = Microsoft.Office.Interop.Word;
using MSPowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeToolPlus.Core
{
    public class DocumentConverter
    {
        /// <summary>
        /// Converts each PowerPoint file in the list; Index must be a PpSaveAsFileType value.
        /// </summary>
        public static void ConvertPowerPointDocument(List<ConversionFile> list, CancellationToken cancellationToken)
        {
            var app = new MSPowerPoint.Application()
            {
                DisplayAlerts = MSPowerPoint.PpAlertLevel.ppAlertsNone,
            };
            try
            {
                foreach (var item in list)
                {
                    // Cancellation is checked only between files, so a file already being
                    // converted finishes first.
                    if (cancellationToken.IsCancellationRequested) break;

                    // Check whether the file has been converted
                    if (File.Exists(Path.ChangeExtension(item.FileInfo.FullName, item.NewFormat) ?? "")) continue;

                    // An Index of -1 aborts the whole batch; the exception leaves the loop and
                    // later files are not converted.
                    if (item.Index == -1)
                        throw new Exception("Index cannot be less than zero.");

                    // Convert
                    var presentation = app.Presentations.Open(item.FileInfo.FullName, MSOffice.MsoTriState.msoTrue, MSOffice.MsoTriState.msoFalse, MSOffice.MsoTriState.msoFalse);
                    // The source was opened read-only and without a window. The copy takes the
                    // source path with NewFormat as its extension, e.g. C:\docs\a.pptx with "pdf"
                    // becomes C:\docs\a.pdf.
                    presentation.SaveAs(Path.ChangeExtension(item.FileInfo.FullName, item.NewFormat) ?? "", (MSPowerPoint.PpSaveAsFileType)item.Index, MSOffice.MsoTriState.msoTriStateMixed);
                    // Closing each presentation keeps only one open at a time in the shared
                    // application.
                    presentation.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Kill the process
                app.Quit();
            }
        }

        /// <summary>
        /// Same flow as the PowerPoint method, but Index is read as a WdSaveFormat value.
        /// </summary>
        public static void ConvertWordDocument(List<ConversionFile> list, CancellationToken cancellationToken)
        {
            var app = new MSWord.Application()
            {
                DisplayAlerts = MSWord.WdAlertLevel.wdAlertsNone,
            };
            try
            {
                foreach (var item in list)
                {
                    if (cancellationToken.IsCancellationRequested) break;

                    // Check whether the file has been converted
                    if (File.Exists(Path.ChangeExtension(item.FileInfo.FullName, item.NewFormat) ?? "")) continue;

                    if (item.Index == -1)
                        throw new Exception("Index cannot be less than zero.");

                    // Convert
                    Object fileName = item.FileInfo.FullName;
                    // Missing.Value marks an optional COM argument as omitted, so Word uses its
                    // defaults for everything except the file name.
                    Object readOnly = Missing.Value;
                    Object isVisible = Missing.Value;
                    Object revert = Missing.Value;
                    Object passwordDocument = Missing.Value;
                    Object passwordTemplate = Missing.Value;
                    Object writePasswordDocument = Missing.Value;
                    Object writePasswordTemplate = Missing.Value;
                    Object format = Missing.Value;
                    Object encoding = Missing.Value;
                    Object xmlTransform = Missing.Value;
                    Object openConfirmation = Missing.Value;
                    Object injectTag = Missing.Value;
                    Object encryptOoXml = Missing.Value;
                    Object readBidi = Missing.Value;
                    Object detectEncodingFromByteOrderMarks = Missing.Value;

                    // Word's interop takes these arguments by reference, so each one must be a
                    // variable.
                    var document = app.Documents.Open(ref fileName, ref readOnly, ref isVisible, ref revert, ref passwordDocument, ref passwordTemplate, ref writePasswordDocument,
                        ref writePasswordTemplate, ref format, ref encoding, ref xmlTransform, ref openConfirmation, ref injectTag, ref encryptOoXml, ref readBidi,
                        ref detectEncodingFromByteOrderMarks);

                    object opIsVisible = Missing.Value;
                    // Same target path as the existence check above, so a finished file is found
                    // and skipped on a rerun.
                    object opFileName = Path.ChangeExtension(item.FileInfo.FullName, item.NewFormat) ?? "";
                    object opFileFormat = (MSWord.WdSaveFormat)item.Index;
                    object opLockComments = Missing.Value;
                    object opPassword = Missing.Value;
                    object opWritePassword = Missing.Value;
                    object opReadOnlyRecommended = Missing.Value;
                    object opEmbedTrueTypeFonts = Missing.Value;
                    object opSaveNativePictureFormat = Missing.Value;
                    object opSaveFormsData = Missing.Value;
                    object opSaveAsAOCELetter = Missing.Value;
                    object opEncoding = Missing.Value;
                    object opInsertLineBreaks = Missing.Value;
                    object opAllowSubstitutions = Missing.Value;
                    object opLineEnding = Missing.Value;
                    object opAddBidiMarks = Missing.Value;
                    object opCompatibilityMode = Missing.Value;

                    // Only the target name and the format are given; every other argument stays
                    // omitted.
                    document.SaveAs2(ref opFileName, ref opFileFormat,
                        ref opLockComments, ref opPassword,
                        ref opWritePassword, ref opReadOnlyRecommended,
                        ref opEmbedTrueTypeFonts, ref opSaveNativePictureFormat,
                        ref opSaveFormsData, ref opSaveAsAOCELetter,
                        ref opEncoding, ref opInsertLineBreaks,
                        ref opAllowSubstitutions, ref opLineEnding,
                        ref opAddBidiMarks, ref opIsVisible, ref opCompatibilityMode);

                    // Don't save changes
                    object SaveChanges = false;
                    object originalFormat = Missing.Value;
                    object routeDocument = Missing.Value;
                    // SaveChanges false closes the source unchanged, since SaveAs2 has already
                    // written the converted copy.
                    document.Close(ref SaveChanges, ref originalFormat, ref routeDocument);

                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Quit
                object SaveChanges = false;
                // Quitting without saving means open documents raise no prompt and the Word
                // process can exit.
                object originalFormat = Missing.Value;
                object routeDocument = Missing.Value;
                // Kill the process
                app.Quit(ref SaveChanges, ref originalFormat, ref routeDocument);
            }
        }
    }
}
