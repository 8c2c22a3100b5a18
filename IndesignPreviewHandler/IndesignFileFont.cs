/*
 * Holds the descriptive fields of one font listed in a document's metadata, each kept as the raw
 * text value.
 */
namespace IndesignPreviewHandler
{
    public class IndesignFileFont
    {
        public string fontName { get; set; }
        public string fontFamily { get; set; }
        public string fontFace { get; set; }
        public string fontType { get; set; }
        public string versionString { get; set; }
        public string composite { get; set; }
        public string fontFileName { get; set; }
    }
}
