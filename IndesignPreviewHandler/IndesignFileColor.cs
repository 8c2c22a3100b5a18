/*
 * Describes one colour swatch from the document metadata: its name, colour mode and type, plus
 * CMYK and RGB components, of which only those present in the metadata are set.
 */
namespace IndesignPreviewHandler
{
    public enum ColorMode
    {
        RGB = 0,
        CMYK = 1,
        OTHER = 2
    }

    public class IndesignFileColor
    {
        public string swatchName { get; set; }
        public ColorMode mode { get; set; }
        public string type { get; set; }
        public float cyan { get; set; }
        public float magenta { get; set; }
        public float yellow { get; set; }
        public float black { get; set; }
        public float red { get; set; }
        public float green { get; set; }
        public float blue { get; set; }
    }
}
