/*
 * Checks the three Office document converters and the size formatter. Each Convert test builds
 * source files in fresh temp folders, runs the Word, PowerPoint or Excel converter chosen by name,
 * and looks for a file at the source path with the new extension. The tests expect each output to
 * hold the source text, an existing output to be left alone, index -1 to throw for the Office
 * formats, and an already cancelled token to write nothing. The size test fixes the culture so
 * that the expected strings are exact.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using OfficeToolPlus.Modules.DocumentConverter.Conversion;
using OfficeToolPlus.Modules.Downloader.Functions;
using Xunit;

namespace OfficeToolPlus.Tests
{
    public class ConverterAndUnitConverterTests
    {
        /// <summary>
        /// Any app name other than Word or PowerPoint goes to the Excel converter, so both Excel
        /// cases run through the default branch.
        /// </summary>
        private static void Convert(string app, List<ConversionFile> list, CancellationToken token)
        {
            switch (app)
            {
                case "Word": Converter.ConvertWordDocument(list, token); break;
                case "PowerPoint": Converter.ConvertPowerPointDocument(list, token); break;
                default: Converter.ConvertExcelDocument(list, token); break;
            }
        }

        /// <summary>
        /// Each call makes its own temp subfolder, so two sources with the same file name, such as
        /// source.doc, never share a folder or an output path.
        /// </summary>
        private static ConversionFile Source(string extension, string newFormat, int index)
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var path = Path.Combine(dir, "source" + extension);
            File.WriteAllText(path, "content");
            return new ConversionFile { FileInfo = new FileInfo(path), NewFormat = newFormat, Index = index };
        }

        /// <summary>
        /// The output path is the source path with its extension swapped; for example,
        /// .../source.doc with .docx gives .../source.docx.
        /// </summary>
        private static string Output(ConversionFile f) => Path.ChangeExtension(f.FileInfo.FullName, f.NewFormat);

        [Theory]
        [InlineData("Word", ".doc", ".docx", 12)]
        [InlineData("PowerPoint", ".ppt", ".pptx", 24)]
        [InlineData("Excel", ".xls", ".xlsx", 51)]
        [InlineData("Excel", ".xlsx", ".pdf", -1)]
        public void Convert_WritesEachOutputBesideItsSource(string app, string extension, string newFormat, int index)
        {
            // Two files go in one list, so the test fails if the converter handles only the first
            // entry.
            var files = new List<ConversionFile> { Source(extension, newFormat, index), Source(extension, newFormat, index) };
            Convert(app, files, CancellationToken.None);
            Assert.All(files, f => Assert.Equal("content", File.ReadAllText(Output(f))));
        }

        [Theory]
        [InlineData("Word", ".doc", ".docx")]
        [InlineData("PowerPoint", ".ppt", ".pptx")]
        [InlineData("Excel", ".xls", ".xlsx")]
        public void Convert_SkipsFileWhoseOutputExists_AndThrowsOnIndexMinusOne(string app, string extension, string newFormat)
        {
            // Index -1 would throw, so the unchanged "earlier" text shows that the converter skips
            // a file whose output exists before it looks at the index.
            var existing = Source(extension, newFormat, -1);
            File.WriteAllText(Output(existing), "earlier");
            Convert(app, new List<ConversionFile> { existing }, CancellationToken.None);
            Assert.Equal("earlier", File.ReadAllText(Output(existing)));

            // With no existing output, index -1 is expected to throw and to leave no output
            // behind. The Excel .xlsx to .pdf case in the test above uses -1 without throwing.
            var noFormat = Source(extension, newFormat, -1);
            Assert.Throws<Exception>(() => Convert(app, new List<ConversionFile> { noFormat }, CancellationToken.None));
            Assert.False(File.Exists(Output(noFormat)));
        }

        [Fact]
        public void Convert_CancelledToken_StopsBeforeTheNextFile()
        {
            var file = Source(".doc", ".docx", 12);
            // The token is created already cancelled, so no file may be converted, not even the
            // first one.
            Converter.ConvertWordDocument(new List<ConversionFile> { file }, new CancellationToken(true));
            Assert.False(File.Exists(Output(file)));
        }

        /// <summary>
        /// 1024 bytes still shows as B, so the unit changes only above 1024. For example, 1536 /
        /// 1024 = 1.5 gives 1.50 KB.
        /// </summary>
        [Theory]
        [InlineData(1024d, "1024.00 B")]
        [InlineData(1536d, "1.50 KB")]
        [InlineData(1.5 * 1024 * 1024, "1.50 MB")]
        [InlineData(1.5 * 1024 * 1024 * 1024, "1.50 GB")]
        public void UnitConverter_SwitchesUnitAboveEach1024(double bytes, string expected)
        {
            // With the invariant culture the decimal separator is a dot; a culture that uses a
            // comma would give 1,50 and fail the expected strings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(expected, UnitConverter.ConvertSize(bytes));
        }
    }
}
