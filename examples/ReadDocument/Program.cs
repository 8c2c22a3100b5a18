/*
 * Loads the document named by the first argument with IndesignFileHandler, then prints what its
 * lists and file information hold, one line per font, swatch and link.
 */
using System;
using IndesignPreviewHandler;

namespace ReadDocument
{
    /// <summary>
    /// Example: loads the layout document named on the command line and prints what the reader found.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            IndesignFileHandler handler = new IndesignFileHandler();
            handler.LoadIndesignDocument(args[0]);

            // The page count is the number of previews that loading built.
            Console.WriteLine("Pages: " + handler.PreviewList.Count);
            foreach (IndesignFileFont font in handler.FontList)
            {
                Console.WriteLine("Font: " + font.fontName + " (" + font.fontFamily + ", " + font.fontType + ")");
            }
            foreach (IndesignFileColor color in handler.ColorList)
            {
                Console.WriteLine("Swatch: " + color.swatchName + " (" + color.mode + ")");
            }
            foreach (IndesignFileLinks link in handler.LinksList)
            {
                Console.WriteLine("Link: " + link.LocalPath);
            }
            IndesignFileInformation info = handler.IndesignFileInfo;
            // A value the reader didn't find, such as a missing modify date, prints as empty text,
            // since concatenating null gives an empty string.
            Console.WriteLine("Created: " + info.CreateDate + ", modified: " + info.ModifyDate + ", metadata: " + info.MetadataDate);
            Console.WriteLine("Creator tool: " + info.CreatorTool);
            Console.WriteLine("File: " + info.fileName + ", " + info.size);
        }
    }
}
