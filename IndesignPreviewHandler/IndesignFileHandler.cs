/*
 * Reads XMP metadata from an InDesign document, or from the metadata XML unzipped out of an .idml
 * package, and exposes page previews, fonts, swatches, linked files and basic document facts.
 * LoadIndesignDocument is the entry point: under a process-wide lock it calls
 * ReadIndesignFileSettings, which initialises the XMP toolkit and opens the file. It then fills
 * each list with its own walker and records the document's name and size. Each walker iterates one
 * XMP array and builds one object per item by substring-matching the child property names. Errors
 * are swallowed, so a failed load leaves the lists as they were, which for a new handler means
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Zip;
using SE.Halligang.CsXmpToolkit;

namespace IndesignPreviewHandler
{
    public class IndesignFileHandler
    {
        /// <summary>
        /// Namespace URIs from the XMP specification: the basic schema (dates, creator tool), the
        /// paged-text schema (fonts and colorants) and the media-management schema (the manifest of
        /// placed files).
        /// </summary>
        private const string xapNS = "http://ns.adobe.com/xap/1.0/";
        private const string xmpTPg = "http://ns.adobe.com/xap/1.0/t/pg/";
        private const string xmpMM = "http://ns.adobe.com/xap/1.0/mm/";

        /// <summary>
        /// These hold the results of the last successful load, and ReadIndesignFileSettings
        /// replaces each one wholesale. Until then they stay null, and the properties below hand
        /// out empty instances.
        /// </summary>
        private List<FullView> previewList;
        private List<IndesignFileFont> fontList;
        private List<IndesignFileColor> colorList;
        private List<IndesignFileLinks> linksList;
        private IndesignFileInformation indesignFileInfo;

        /// <summary>
        /// Lazily creates an empty list, so callers never get null, even when no document was
        /// loaded or the load failed.
        /// </summary>
        public List<FullView> PreviewList
        {
            get
            {
                if (previewList == null)
                {
                    previewList = new List<FullView>();
                }
                return previewList;
            }
        }
        public List<IndesignFileFont> FontList
        {
            get
            {
                if (fontList == null)
                {
                    fontList = new List<IndesignFileFont>();
                }
                return fontList;
            }
        }
        public List<IndesignFileColor> ColorList
        {
            get
            {
                if (colorList == null)
                {
                    colorList = new List<IndesignFileColor>();
                }
                return colorList;
            }
        }
        public List<IndesignFileLinks> LinksList
        {
            get
            {
                if (linksList == null)
                {
                    linksList = new List<IndesignFileLinks>();
                }
                return linksList;
            }
        }
        /// <summary>
        /// Uses the same lazy pattern; a fresh IndesignFileInformation has every field null.
        /// </summary>
        public IndesignFileInformation IndesignFileInfo
        {
            get
            {
                if (indesignFileInfo == null)
                {
                    indesignFileInfo = new IndesignFileInformation();
                }
                return indesignFileInfo;
            }
        }

        [DllImport("gdi32")]
        static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// Static, so every handler instance in the process shares it. Loads therefore run one at a
        /// time, which keeps the toolkit's Initialize/Terminate pairs from overlapping and keeps
        /// two loads from writing the single temporary XML path at once.
        /// </summary>
        static object xmpDllLock = new object();
        
        /// <summary>
        /// Exceptions are swallowed here, so a bad or unreadable file gives no error. Callers
        /// should inspect the lists rather than expect an exception.
        /// </summary>
        public void LoadIndesignDocument(string filePath)
        {
            try
            {
                lock (xmpDllLock)
                {
                    ReadIndesignFileSettings(filePath);
                }
            }
            catch (Exception)
            {
            }
        }

        private ImageFormat GetImageFormat(string format)
        {
            if (format.Equals("JPEG", StringComparison.OrdinalIgnoreCase))
            {
                return ImageFormat.Jpeg;
            }
            return ImageFormat.Jpeg;
        }
       
        /// <summary>
        /// For an .idml package the path is swapped for the extracted metadata XML before the
        /// toolkit opens it; the name and size reported later are still those of the document.
        /// </summary>
        private void ReadIndesignFileSettings(string filePath)
        {
            // Saved because the next call may overwrite filePath through its ref parameter.
            string documentPath = filePath;
            // For anything other than a readable .idml with a metadata entry, the path is left as
            // given and the toolkit opens the original file.
            CheckforIndesignCompressedFile(ref filePath);

            // Both toolkit halves must initialise; if either reports failure, nothing is read and
            // the lists keep their previous contents.
            if (XmpCore.Initialize() && XmpFiles.Initialize())
            {
                // Only the XMP packet is opened. The smart handler is used for formats the toolkit
                // knows, and packet scanning lets it search the raw bytes otherwise, so an
                // unrecognised format can still yield XMP.
                using (XmpFiles xmpFiles = new XmpFiles(filePath, FileFormat.Unknown, OpenFlags.OpenOnlyXmp | OpenFlags.OpenUseSmartHandler | OpenFlags.OpenUsePacketScanning))
                {
                    using (XmpCore xmpCore = new XmpCore())
                    {
                        try
                        {

                            // GetXmp returns false when no XMP packet is found; then nothing is
                            // assigned and the lists keep their previous values.
                            if (xmpFiles.GetXmp(xmpCore))
                            {
                                // Each walker catches its own errors and returns an empty list, so
                                // one malformed section does not stop the others. GetFileInfo must
                                // come before SetFileNameAndSize, which writes into the
                                // indesignFileInfo object assigned here.
                                previewList = GetAllPreviews(xmpCore);
                                fontList = GetAllFont(xmpCore);
                                colorList = GetAllColor(xmpCore);
                                linksList = GetAllLinks(xmpCore);
                                indesignFileInfo = GetFileInfo(xmpCore);
                                SetFileNameAndSize(documentPath);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // The file is closed before the toolkit is shut down below.
                    xmpFiles.CloseFile(CloseFlags.Nothing);
                    xmpFiles.Dispose();
                }
                // Shutdown runs in reverse order of initialisation, after the using blocks have
                // released this load's XmpFiles and XmpCore objects; the next load initialises
                // again.
                XmpFiles.Terminate();
                XmpCore.Terminate();
            }
        }

        /// <summary>
        /// Returns true and points filePath at the extracted XML only when the extension is .idml
        /// (case-insensitive) and UnzipXMPDATA succeeds. Otherwise filePath is unchanged and false
        /// is returned, including when any IO step throws.
        /// </summary>
        private bool CheckforIndesignCompressedFile(ref string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            try
            {
                if (fileInfo.Extension.Equals(".idml", StringComparison.OrdinalIgnoreCase))
                {
                    // The extracted XML goes to one fixed file in an ADOVIEW folder under the
                    // user's Internet cache folder, so every load reuses the same path.
                    string pathToInternetCache = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    string pathforCustomGeneratedXML = System.IO.Path.Combine(pathToInternetCache, "ADOVIEW");
                    if (!Directory.Exists("ADOVIEW"))
                    {
                        Directory.CreateDirectory(pathforCustomGeneratedXML);
                    }
                    string outputFileName = System.IO.Path.Combine(pathforCustomGeneratedXML, "idmlXMPTemp.xml");
                    // Removed first because UnzipXMPDATA judges success by whether this file
                    // exists. A leftover copy from an earlier document would otherwise count as
                    // success even when this package has no metadata entry.
                    if (File.Exists(outputFileName))
                    {
                        File.Delete(outputFileName);
                    }
                    if (UnzipXMPDATA(filePath, outputFileName))
                    {
                        // From here on the toolkit reads the extracted XML instead of the zip
                        // package.
                        filePath = outputFileName;
                        return true;
                    }
                }
            }catch{
            }
            return false;
        }

        /// <summary>
        /// Copies META-INF/metadata.xml out of the zip into XMPfile. Returns true only when that
        /// entry was found and written.
        /// </summary>
        private bool UnzipXMPDATA(string filePath, string XMPfile)
        {
            bool flag = false;
            try
            {
                // Entries are read one after another in archive order, without loading the whole
                // package.
                using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(filePath)))
                {

                    ZipEntry entry;
                    while ((entry = zipInputStream.GetNextEntry()) != null)
                    {
                        // Entry names are compared case-insensitively against the fixed path of
                        // the package's metadata file; every other entry is skipped.
                        if (entry.Name.Equals("META-INF/metadata.xml", StringComparison.OrdinalIgnoreCase))
                        {
                            using (FileStream fs = File.Create(XMPfile))
                            {
                                bool Flags = true;
                                // Read on the zip stream returns only the current entry's
                                // decompressed bytes, and 0 at its end, so this loop copies
                                // exactly that entry. With an 8-byte buffer a 20-byte entry can
                                // take reads of 8, 8, 4 and then 0.
                                int size = 8;
                                byte[] data = new byte[8];
                                while (Flags == true)
                                {
                                    size = zipInputStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        fs.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        Flags = false;
                                    }
                                }
                                // Stops after the first matching entry, so a later entry with the
                                // same name is ignored.
                                break;
                            }
                        }
                    }                   
                }
                // If File.Create or a read throws, the catch below reports false, even when a
                // partial file was created.
                flag = File.Exists(XMPfile);
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Builds one FullView per child of the PageInfo array, or of Thumbnails when PageInfo has
        /// no children, and returns an empty list when neither does. Any exception, such as a
        /// non-numeric width, empties the whole list rather than keeping the pages read so far.
        /// </summary>
        private List<FullView> GetAllPreviews(XmpCore xmpCore)
        {
            List<FullView> previews = new List<FullView>();
            try
            {
                string SchemaNS, PropName, PropValue;
                PropertyFlags PropOptions;

                XmpIterator ThumbImage = new XmpIterator(xmpCore, xapNS, "PageInfo", IteratorMode.IterateChildren);
                // This Next already consumes the first child. That is why the loop below is
                // do-while: it handles the fetched PropName before asking for the next child.
                if (!ThumbImage.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                {
                    ThumbImage = new XmpIterator(xmpCore, xapNS, "Thumbnails", IteratorMode.IterateChildren);
                    if (!ThumbImage.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                        return previews;
                }

                do
                {
                    FullView thumb = null;
                    // Options 0 walks the whole subtree under this child, so each nested field
                    // arrives as its own PropName/PropValue pair.
                    XmpIterator xmpIterator = new XmpIterator(xmpCore, xapNS, PropName, 0);
                    while (xmpIterator.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                    {
                        // Created only once the child yields at least one property, so an empty
                        // child adds nothing. PageNumber defaults to 1 when the subtree has no
                        // PageNumber field.
                        if (thumb == null)
                        {
                            thumb = new FullView();
                            thumb.PageNumber = 1;
                        }
                        // Fields are matched by substring of the reported name, so a key only has
                        // to appear somewhere in it, and a name containing several keys sets each
                        // of them. The image value is passed through the shared image helper to
                        // get bytes and then a BitmapImage.
                        if (PropName.Contains("image"))
                        {
                            byte[] binaryBuffer = Common.ImageHelper.GetBitmapImageSource(PropValue);
                            thumb.ImageBuffer = Common.ImageHelper.GetBitmapImage(binaryBuffer);
                        }
                        if (PropName.Contains("PageNumber"))
                        {
                            // Convert.ToInt32 throws on text that is not an integer, which reaches
                            // the catch and empties the list; a null value gives 0.
                            thumb.PageNumber = Convert.ToInt32(PropValue);
                        }
                        if (PropName.Contains("format"))
                        {
                            thumb.Format = PropValue;
                        }
                        if (PropName.Contains("width"))
                        {
                            thumb.Width = Convert.ToInt32(PropValue);
                        }
                        if (PropName.Contains("height"))
                        {
                            thumb.Height = Convert.ToInt32(PropValue);
                        }

                    }
                    if (thumb != null)
                    {
                        previews.Add(thumb);
                    }
                }
                while (ThumbImage.Next(out SchemaNS, out PropName, out PropValue, out PropOptions));

            }
            catch (Exception)
            {
                previews.Clear();
            }

            return previews;
        }

        /// <summary>
        /// Uses the same two-level walk as the previews, over the paged-text Fonts array. It makes
        /// one IndesignFileFont per array item and returns an empty list for a null core or on any
        /// exception.
        /// </summary>
        private List<IndesignFileFont> GetAllFont(XmpCore xmpCore)
        {
            List<IndesignFileFont> fonts = new List<IndesignFileFont>();
            try
            {
                if (xmpCore != null)
                {
                    string SchemaNS, PropName, PropValue;
                    PropertyFlags PropOptions;

                    XmpIterator xmpIterator_font = new XmpIterator(xmpCore, xmpTPg, "Fonts", IteratorMode.IterateChildren);
                    while (xmpIterator_font.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                    {
                        IndesignFileFont font=null;
                        // The outer iterator supplies only each item's name; this inner iterator
                        // over that name yields the item's fields.
                        XmpIterator xmpFontIterator_fill = new XmpIterator(xmpCore, xmpTPg, PropName, 0);
                        while (xmpFontIterator_fill.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                        {
                            if (font == null)
                            {
                                font = new IndesignFileFont();
                            }

                            // Only the first fontName match is kept, and later names containing
                            // fontName do not overwrite it. Every other field takes the last
                            // matching value.
                            if (PropName.Contains("fontName") && font.fontName == null)
                            {
                                font.fontName = PropValue;
                            }
                            if (PropName.Contains("fontFamily"))
                            {
                                font.fontFamily = PropValue;
                            }
                            if (PropName.Contains("fontFace"))
                            {
                                font.fontFace = PropValue;
                            }
                            if (PropName.Contains("fontType"))
                            {
                                font.fontType = PropValue;
                            }
                            if (PropName.Contains("versionString"))
                            {
                                font.versionString = PropValue;
                            }
                            if (PropName.Contains("composite"))
                            {
                                font.composite = PropValue;
                            }
                            if (PropName.Contains("fontFileName"))
                            {
                                font.fontFileName = PropValue;
                            }
                        }
                        // An item whose subtree had no properties leaves font null and is skipped.
                        if (font != null)
                        {
                            fonts.Add(font);
                        }
                    }
                }
            }
            catch (Exception)
            {
                fonts.Clear();
            }
            return fonts;
        }

        /// <summary>
        /// Walks the paged-text Colorants array the same way, producing one IndesignFileColor per
        /// swatch, or an empty list on any exception.
        /// </summary>
        private List<IndesignFileColor> GetAllColor(XmpCore xmpCore)
        {
            List<IndesignFileColor> colors = new List<IndesignFileColor>();
            try
            {
                if (xmpCore != null)
                {
                    string SchemaNS, PropName, PropValue;
                    PropertyFlags PropOptions;

                    XmpIterator xmpIterator_color = new XmpIterator(xmpCore, xmpTPg, "Colorants", IteratorMode.IterateChildren);
                    while (xmpIterator_color.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                    {
                        IndesignFileColor color = null;
                        XmpIterator xmpColorIterator_fill = new XmpIterator(xmpCore, xmpTPg, PropName, 0);
                        while (xmpColorIterator_fill.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                        {
                            if (color == null) { color = new IndesignFileColor(); }
                            if (PropName.Contains("swatchName"))
                            {
                                color.swatchName = PropValue;
                            }
                            // Any mode text other than RGB or CMYK (case-insensitive) maps to
                            // OTHER. A swatch with no mode field keeps the enum default, RGB.
                            if (PropName.Contains("mode"))
                            {
                                if (PropValue.Equals("RGB", StringComparison.OrdinalIgnoreCase))
                                {
                                    color.mode = ColorMode.RGB;
                                }
                                else if (PropValue.Equals("CMYK", StringComparison.OrdinalIgnoreCase))
                                {
                                    color.mode = ColorMode.CMYK;
                                }
                                else
                                {
                                    color.mode = ColorMode.OTHER;
                                }
                            }
                            if (PropName.Contains("type"))
                            {
                                color.type = PropValue;
                            }
                            // Reset to 0 for each property, and float.TryParse leaves 0 on
                            // failure, so an unparsable component is stored as 0 instead of
                            // throwing. For example, "abc" for cyan stores 0. Parsing follows the
                            // current culture's number format.
                            float colorValue = 0;
                            if (PropName.Contains("cyan"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.cyan = colorValue;
                            }
                            if (PropName.Contains("magenta"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.magenta = colorValue;
                            }
                            if (PropName.Contains("yellow"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.yellow = colorValue;
                            }
                            if (PropName.Contains("black"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.black = colorValue;
                            }
                            if (PropName.Contains("red"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.red = colorValue;
                            }
                            if (PropName.Contains("green"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.green = colorValue;
                            }
                            if (PropName.Contains("blue"))
                            {
                                float.TryParse(PropValue, out colorValue);
                                color.blue = colorValue;
                            }
                        }
                        if (color != null)
                        {
                            colors.Add(color);
                        }
                    }
                }
            }
            catch (Exception)
            {
                colors.Clear();
            }
            return colors;
        }

        /// <summary>
        /// Fills the create, creator-tool, metadata and modify values from the basic XMP schema;
        /// fields not found stay null. Unlike the list walkers, an exception keeps whatever was
        /// filled so far.
        /// </summary>
        private IndesignFileInformation GetFileInfo(XmpCore xmpCore)
        {
            IndesignFileInformation fileInformation = new IndesignFileInformation();
            try
            {
                if (xmpCore != null)
                {
                    string SchemaNS, PropName, PropValue;
                    PropertyFlags PropOptions;

                    string[] names = { "CreateDate", "CreatorTool", "MetadataDate", "ModifyDate" };
                    foreach (var nameValue in names)
                    {
                        // One iterator is used per name, and found properties are routed by
                        // substring. None of the four keys contains another, so each matched name
                        // fills exactly one field.
                        XmpIterator xmpDocIterator = new XmpIterator(xmpCore, xapNS, nameValue, IteratorMode.IterateSchema);
                        while (xmpDocIterator.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                        {
                            if (fileInformation == null)
                            {
                                fileInformation = new IndesignFileInformation();
                            }

                            if (PropName.Contains("CreateDate"))
                            {
                                fileInformation.CreateDate = PropValue;
                            }
                            if (PropName.Contains("CreatorTool"))
                            {
                                fileInformation.CreatorTool = PropValue;
                            }
                            if (PropName.Contains("MetadataDate"))
                            {
                                fileInformation.MetadataDate = PropValue;
                            }
                            if (PropName.Contains("ModifyDate"))
                            {
                                fileInformation.ModifyDate = PropValue;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return fileInformation;
        }

        /// <summary>
        /// Walks the media-management Manifest array, one IndesignFileLinks per placed-file entry,
        /// with the same empty-list-on-error rule as the other walkers.
        /// </summary>
        private List<IndesignFileLinks> GetAllLinks(XmpCore xmpCore)
        {
            List<IndesignFileLinks> indesignfilelinks = new List<IndesignFileLinks>();
            try
            {
                if (xmpCore != null)
                {
                    string SchemaNS, PropName, PropValue;
                    PropertyFlags PropOptions;
                    XmpIterator xmpIterator_alllinks = new XmpIterator(xmpCore, xmpMM, "Manifest", IteratorMode.IterateChildren);
                    while (xmpIterator_alllinks.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                    {
                        IndesignFileLinks link = null;
                        XmpIterator xmpIterator_full = new XmpIterator(xmpCore, xmpMM, PropName, 0);
                        while (xmpIterator_full.Next(out SchemaNS, out PropName, out PropValue, out PropOptions))
                        {
                            if (link == null) { link = new IndesignFileLinks(); }
                            if (PropName.Contains("lastURL"))
                            {
                                // A relative or malformed lastURL leaves this link's LocalPath unset.
                                Uri localUri;
                                if (Uri.TryCreate(PropValue, UriKind.Absolute, out localUri))
                                {
                                    link.LocalPath = localUri.LocalPath;
                                }
                            }
                            if (PropName.Contains("instanceID"))
                            {
                                link.instanceID = PropValue;
                            }
                            if (PropName.Contains("linkForm"))
                            {
                                link.linkForm = PropValue;
                            }
                            if (PropName.Contains("documentID"))
                            {
                                link.documentID = PropValue;
                            }
                            if (PropName.Contains("placedResolutionUnit"))
                            {
                                link.placedResolutionUnit = PropValue;
                            }
                            // Resolutions and their unit are stored as the raw text, with no
                            // number parsing.
                            if (PropName.Contains("placedXResolution"))
                            {
                                link.placedXResolution = PropValue;
                            }
                            if (PropName.Contains("placedYResolution"))
                            {
                                link.placedYResolution = PropValue;
                            }
                        }
                        if (link != null)
                        {
                            indesignfilelinks.Add(link);
                        }
                    }
                }
            }
            catch (Exception)
            {
                indesignfilelinks.Clear();
            }
            return indesignfilelinks;
        }

        /// <summary>
        /// Writes straight into the indesignFileInfo field, so it must run after that field is
        /// assigned, as ReadIndesignFileSettings does. An empty file leaves both name and size
        /// unset, and a missing file makes Length throw, which the caller's catch absorbs.
        /// </summary>
        public void SetFileNameAndSize(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Length > 0)
            {
                // Divides by 1048576 (2^20), so 5242880 bytes gives "5 MB" and 1572864 bytes gives
                // "1.5 MB". Other lengths show the float's default ToString digits.
                float sizeinMb = fileInfo.Length / 1048576.0f;
                indesignFileInfo.size = sizeinMb.ToString() + " MB";
                indesignFileInfo.fileName = fileInfo.Name;
            }
        }

    }
}
