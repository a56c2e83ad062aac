/*
 * Plain mutable record for one file entry: path, name, hash text, plus main-module and compressed
 * flags.
 */
namespace OfficeToolPlus.Libraries.Server.Data
{
    public class UpdateFile
    {
        public string? FilePath { get; set; }

        public string? FileName { get; set; }

        public string? FileHash { get; set; }

        public bool IsMainModule { get; set; }

        public bool IsCompressed { get; set; }
    }
}
