// Plain stand-in for PowerPoint's interop types (Microsoft.Office.Interop.PowerPoint), written from this project's
// callers: opening remembers the source file, SaveAs writes a copy of it to the target path, Close and Quit release it.
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpAlertLevel
    {
        ppAlertsNone = 1
    }

    // Callers cast the page's save-format numbers to it; the copy ignores the format.
    public enum PpSaveAsFileType
    {
    }

    public class Application
    {
        public PpAlertLevel DisplayAlerts { get; set; }

        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
            foreach (var presentation in Presentations.Opened.ToArray())
                presentation.Close();
        }
    }

    public class Presentations
    {
        internal readonly List<Presentation> Opened = new List<Presentation>();

        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            var presentation = new Presentation(this, FileName);
            Opened.Add(presentation);
            return presentation;
        }
    }

    public class Presentation
    {
        private readonly Presentations owner;
        private string source;

        internal Presentation(Presentations owner, string source)
        {
            this.owner = owner;
            this.source = source;
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts) => File.Copy(source, FileName, true);

        public void Close()
        {
            source = null;
            owner.Opened.Remove(this);
        }
    }
}
