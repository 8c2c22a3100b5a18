/*
 * Holds one page preview read from a document's XMP metadata: its page number, image format, pixel
 * size and the decoded bitmap.
 */
using System.Windows.Media.Imaging;

namespace IndesignPreviewHandler
{
    public class FullView
    {
        public int PageNumber { get; set; }
        public string Format { get; set; }
        public int Height { get; set; }
        public BitmapImage ImageBuffer { get; set; }
        public static string Namespace { get; set; }
        public int Width { get; set; }
        public string Path { get; set; }
    }
}
