/*
 * Describes one file placed in the document: its local path, placed resolution and unit,
 * identifiers and link form, all kept as text.
 */
namespace IndesignPreviewHandler
{
    public class IndesignFileLinks
    {
        public string LocalPath { get; set; }
        public string placedXResolution { get; set; }
        public string placedYResolution { get; set; }
        public string placedResolutionUnit { get; set; }
        public string instanceID { get; set; }
        public string documentID { get; set; }
        public string linkForm { get; set; }
    }
}
