/*
 * Describes one file by its name, path, size, content type and inline content.
 */
namespace Torlaro.Pdf.Contracts
{
    public class FileInfo
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public long Size { get; set; }
        public string ContentType { get; set; }
        public string Content { get; set; }
    }
}
