// Plain stand-in for Excel's interop types (Microsoft.Office.Interop.Excel), written from this project's callers:
// opening remembers the source file, SaveAs2 and ExportAsFixedFormat2 write a copy of it to the target path, Close
// and Quit release it.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    // Callers cast the page's save-format numbers to it; the copy ignores the format.
    public enum XlFileFormat
    {
    }

    public enum XlFixedFormatType
    {
        xlTypePDF = 0,
        xlTypeXPS = 1
    }

    public enum XlFixedFormatQuality
    {
        xlQualityStandard = 0
    }

    public class Application
    {
        public bool DisplayAlerts { get; set; }

        public bool CSVDisplayNumberConversionWarning { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public object ActiveSheet => Workbooks.Opened.Count == 0 ? null : Workbooks.Opened[^1].ActiveSheet;

        public void Quit()
        {
            foreach (var workbook in Workbooks.Opened.ToArray())
                workbook.Close(false);
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> Opened = new List<Workbook>();

        public Workbook Open(string Filename)
        {
            var workbook = new Workbook(this, Filename);
            Opened.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        internal string Source;

        internal Workbook(Workbooks owner, string source)
        {
            this.owner = owner;
            Source = source;
            ActiveSheet = new Worksheet(this);
        }

        public Worksheet ActiveSheet { get; }

        public void SaveAs2(string Filename, XlFileFormat FileFormat) => File.Copy(Source, Filename, true);

        public void Close(bool SaveChanges)
        {
            Source = null;
            owner.Opened.Remove(this);
        }
    }

    public class Worksheet
    {
        private readonly Workbook workbook;

        internal Worksheet(Workbook workbook) => this.workbook = workbook;

        public void ExportAsFixedFormat2(XlFixedFormatType Type, string Filename, XlFixedFormatQuality Quality, bool OpenAfterPublish) =>
            File.Copy(workbook.Source, Filename, true);
    }
}
