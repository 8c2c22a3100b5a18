/*
 * Holds a document's creation, modification and metadata dates and creator tool as raw text, plus
 * its file name and size.
 */
namespace IndesignPreviewHandler
{
    public class IndesignFileInformation
    {
        public string CreateDate { get; set; }
        public string MetadataDate { get; set; }
        public string ModifyDate { get; set; }
        public string CreatorTool { get; set; }
        public string fileName { get; set; }
        public string size { get; set; }
    }
}
