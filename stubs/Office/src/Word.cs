// Plain stand-in for Word's interop types (Microsoft.Office.Interop.Word), written from this project's callers:
// opening remembers the source file, SaveAs2 writes a copy of it to the target path, Close and Quit release it.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel
    {
        wdAlertsNone = 0
    }

    // Callers cast the page's save-format numbers to it; the copy ignores the format.
    public enum WdSaveFormat
    {
    }

    public interface _Application
    {
        void Quit(object SaveChanges);
    }

    public interface _Document
    {
        void SaveAs2(object FileName, object FileFormat);

        void Close(object SaveChanges);
    }

    public class Application : _Application
    {
        /// <summary>
        /// Only stored here; in Word, wdAlertsNone suppresses its prompts and alerts.
        /// </summary>
        public WdAlertLevel DisplayAlerts { get; set; }

        public Documents Documents { get; } = new Documents();

        public void Quit(object SaveChanges)
        {
            foreach (var document in Documents.Opened.ToArray())
                document.Close(SaveChanges);
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => Quit(SaveChanges);
    }

    public class Documents
    {
        internal readonly List<Document> Opened = new List<Document>();

        public Document Open(string FileName)
        {
            var document = new Document(this, FileName);
            Opened.Add(document);
            return document;
        }

        /// <summary>
        /// Only FileName is used here; ReadOnly, the passwords and the other options, which Word
        /// applies, are ignored.
        /// </summary>
        public Document Open(ref object FileName, ref object ReadOnly, ref object IsVisible, ref object Revert,
            ref object PasswordDocument, ref object PasswordTemplate, ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object XmlTransform, ref object OpenConfirmation, ref object InjectTag,
            ref object EncryptOoXml, ref object ReadBidi, ref object DetectEncodingFromByteOrderMarks) => Open((string)FileName);
    }

    public class Document : _Document
    {
        private readonly Documents owner;
        private string source;

        internal Document(Documents owner, string source)
        {
            this.owner = owner;
            this.source = source;
        }

        public void SaveAs2(object FileName, object FileFormat) => File.Copy(source, (string)FileName, true);

        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBidiMarks, ref object IsVisible,
            ref object CompatibilityMode) => SaveAs2(FileName, FileFormat);

        /// <summary>
        /// SaveChanges is ignored and nothing is written, whereas Word saves pending changes when
        /// asked to.
        /// </summary>
        public void Close(object SaveChanges)
        {
            source = null;
            owner.Opened.Remove(this);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => Close(SaveChanges);
    }
}
