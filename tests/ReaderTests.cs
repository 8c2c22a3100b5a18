/*
 * Writes one document with known XMP in two forms, a zip package with a META-INF/metadata.xml
 * entry and a binary file with the packet between stray bytes, then checks what
 * IndesignFileHandler's private reading steps take from it. The XMP is parsed once with XmpFiles
 * and the same XmpCore is passed to the font, colour, link and file-information steps, each
 * invoked through Step.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using IndesignPreviewHandler;
using SE.Halligang.CsXmpToolkit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The reader's page previews are WPF images, which can't load here, so its other steps are
    /// called by name, in the order in which LoadIndesignDocument takes them.
    /// </summary>
    public class ReaderTests
    {
        /// <summary>
        /// Two fonts, the second with only a name; one CMYK swatch; one link given as a file URL; a
        /// create date and creator tool but no modify date.
        /// </summary>
        private const string Xmp = @"<?xpacket begin="""" id=""W5M0MpCehiHzreSzNTczkc9d""?>
<x:xmpmeta xmlns:x=""adobe:ns:meta/""><rdf:RDF xmlns:rdf=""http://www.w3.org/1999/02/22-rdf-syntax-ns#"">
<rdf:Description rdf:about="""" xmlns:xmp=""http://ns.adobe.com/xap/1.0/"" xmlns:xmpTPg=""http://ns.adobe.com/xap/1.0/t/pg/""
 xmlns:stFnt=""http://ns.adobe.com/xap/1.0/sType/Font#"" xmlns:xmpG=""http://ns.adobe.com/xap/1.0/g/""
 xmlns:xmpMM=""http://ns.adobe.com/xap/1.0/mm/"" xmlns:stMfs=""http://ns.adobe.com/xap/1.0/sType/ManifestItem#""
 xmlns:stRef=""http://ns.adobe.com/xap/1.0/sType/ResourceRef#"">
<xmp:CreateDate>2026-12-01T10:00:00Z</xmp:CreateDate><xmp:CreatorTool>Layout 1.0</xmp:CreatorTool>
<xmpTPg:Fonts><rdf:Bag>
 <rdf:li rdf:parseType=""Resource""><stFnt:fontName>MinionPro-Regular</stFnt:fontName><stFnt:fontType>Open Type</stFnt:fontType><stFnt:fontFileName>MinionPro-Regular.otf</stFnt:fontFileName></rdf:li>
 <rdf:li rdf:parseType=""Resource""><stFnt:fontName>Arial</stFnt:fontName></rdf:li>
</rdf:Bag></xmpTPg:Fonts>
<xmpTPg:Colorants><rdf:Seq><rdf:li rdf:parseType=""Resource""><xmpG:swatchName>Cyan</xmpG:swatchName><xmpG:mode>CMYK</xmpG:mode><xmpG:cyan>100.0</xmpG:cyan></rdf:li></rdf:Seq></xmpTPg:Colorants>
<xmpMM:Manifest><rdf:Seq><rdf:li rdf:parseType=""Resource""><stMfs:linkForm>ReferenceStream</stMfs:linkForm>
 <stMfs:reference rdf:parseType=""Resource""><stRef:lastURL>file:///C:/images/photo.jpg</stRef:lastURL></stMfs:reference></rdf:li></rdf:Seq></xmpMM:Manifest>
</rdf:Description></rdf:RDF></x:xmpmeta>
<?xpacket end=""r""?>";

        private static T Step<T>(string name, params object[] args)
        {
            // Each call builds a new handler, so every step must work from its arguments alone.
            return (T)typeof(IndesignFileHandler).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new IndesignFileHandler(), args);
        }

        private static string Document(bool idml)
        {
            // Fixed names in the temp folder; each run overwrites the file of its form.
            string path = Path.Combine(Path.GetTempPath(), idml ? "reader-test.idml" : "reader-test.indd");
            using (FileStream file = File.Create(path))
            {
                byte[] xmp = Encoding.UTF8.GetBytes(Xmp);
                if (idml)
                {
                    // Disposing the zip stream finishes the archive before the file closes.
                    using (ZipOutputStream zip = new ZipOutputStream(file))
                    {
                        zip.PutNextEntry(new ZipEntry("META-INF/metadata.xml"));
                        zip.Write(xmp, 0, xmp.Length);
                    }
                }
                else
                {
                    // Non-text bytes before and after the packet, so the reader has to find the
                    // packet inside the file.
                    file.Write(new byte[] { 0, 1, 2, 255 }, 0, 4);
                    file.Write(xmp, 0, xmp.Length);
                    file.Write(new byte[] { 0, 7 }, 0, 2);
                }
            }
            return path;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadsFontsSwatchesLinksAndDates(bool idml)
        {
            // An object array, as Invoke takes its arguments.
            object[] path = { Document(idml) };
            // Only the zip form counts as compressed.
            Assert.Equal(idml, Step<bool>("CheckforIndesignCompressedFile", path));

            using (XmpFiles xmpFiles = new XmpFiles((string)path[0], FileFormat.Unknown, OpenFlags.OpenOnlyXmp | OpenFlags.OpenUseSmartHandler | OpenFlags.OpenUsePacketScanning))
            using (XmpCore xmpCore = new XmpCore())
            {
                Assert.True(xmpFiles.GetXmp(xmpCore));

                List<IndesignFileFont> fonts = Step<List<IndesignFileFont>>("GetAllFont", xmpCore);
                // Fonts come back in document order.
                Assert.Equal(new[] { "MinionPro-Regular", "Arial" }, fonts.ConvertAll(f => f.fontName));
                // Only the first font carries a type and file name.
                Assert.Equal("Open Type", fonts[0].fontType);
                Assert.Equal("MinionPro-Regular.otf", fonts[0].fontFileName);

                IndesignFileColor swatch = Assert.Single(Step<List<IndesignFileColor>>("GetAllColor", xmpCore));
                Assert.Equal("Cyan", swatch.swatchName);
                // The mode text becomes a ColorMode value and the cyan text 100.0 the float 100.
                Assert.Equal(ColorMode.CMYK, swatch.mode);
                Assert.Equal(100f, swatch.cyan);

                IndesignFileLinks link = Assert.Single(Step<List<IndesignFileLinks>>("GetAllLinks", xmpCore));
                // The file URL from lastURL becomes a Windows path with backslashes.
                Assert.Equal(@"C:\images\photo.jpg", link.LocalPath);
                Assert.Equal("ReferenceStream", link.linkForm);

                IndesignFileInformation info = Step<IndesignFileInformation>("GetFileInfo", xmpCore);
                Assert.Equal("2026-12-01T10:00:00Z", info.CreateDate);
                Assert.Equal("Layout 1.0", info.CreatorTool);
                // A property absent from the XMP leaves its field null rather than empty.
                Assert.Null(info.ModifyDate);
            }
        }
    }
}
