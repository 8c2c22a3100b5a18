// Stand-in for SE.Halligang.CsXmpToolkit, a wrapper over a native Windows XMP library that no
// registry serves. It keeps the members that IndesignPreviewHandler calls and does their work
// through the NuGet package XmpCore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using XmpCoreLib = XmpCore;

namespace SE.Halligang.CsXmpToolkit
{
    public enum FileFormat { Unknown }

    [Flags]
    public enum OpenFlags { OpenOnlyXmp = 1, OpenUseSmartHandler = 2, OpenUsePacketScanning = 4 }

    public enum CloseFlags { Nothing }

    /// <summary>0 (no flag) walks a node and every node below it.</summary>
    public enum IteratorMode { IterateChildren = 1, IterateSchema = 2 }

    public enum PropertyFlags { }

    /// <summary>Holds the parsed metadata.</summary>
    public class XmpCore : IDisposable
    {
        internal XmpCoreLib.IXmpMeta Meta { get; set; }

        public static bool Initialize() { return true; }

        public static void Terminate() { }

        public void Dispose() { Meta = null; }
    }

    public class XmpFiles : IDisposable
    {
        private string filePath;
        private OpenFlags openFlags;

        public XmpFiles(string filePath, FileFormat format, OpenFlags openFlags)
        {
            this.filePath = filePath;
            this.openFlags = openFlags;
        }

        public static bool Initialize() { return true; }

        public static void Terminate() { }

        /// <summary>
        /// Parses the file's XMP into xmpCore: with packet scanning the xpacket found in the file,
        /// else (or when there is none) the whole file. False when no XMP can be read.
        /// </summary>
        public bool GetXmp(XmpCore xmpCore)
        {
            byte[] data = File.ReadAllBytes(filePath);
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(data);
            int start = (openFlags & OpenFlags.OpenUsePacketScanning) != 0 ? text.IndexOf("<?xpacket begin", StringComparison.Ordinal) : -1;
            int end = start < 0 ? -1 : text.IndexOf("<?xpacket end", start, StringComparison.Ordinal);
            end = end < 0 ? -1 : text.IndexOf("?>", end, StringComparison.Ordinal);
            try
            {
                xmpCore.Meta = end < 0 ? XmpCoreLib.XmpMetaFactory.ParseFromBuffer(data)
                    : XmpCoreLib.XmpMetaFactory.ParseFromBuffer(data, start, end + 2 - start);
                return true;
            }
            catch (XmpCoreLib.XmpException)
            {
                return false;
            }
        }

        public void CloseFile(CloseFlags closeFlags) { }

        public void Dispose() { }
    }

    /// <summary>
    /// Walks the properties below a path: its direct children with IterateChildren, else the
    /// node itself and every node below it. Each step gives a node's full path and value.
    /// </summary>
    public class XmpIterator
    {
        private IEnumerator<XmpCoreLib.IXmpPropertyInfo> nodes;

        public XmpIterator(XmpCore xmpCore, string schemaNS, string propName, IteratorMode mode)
        {
            string path = propName.Contains(":") ? propName : XmpCoreLib.XmpMetaFactory.SchemaRegistry.GetNamespacePrefix(schemaNS) + propName;
            List<XmpCoreLib.IXmpPropertyInfo> found = new List<XmpCoreLib.IXmpPropertyInfo>();
            foreach (XmpCoreLib.IXmpPropertyInfo node in xmpCore.Meta.Properties)
            {
                if (node.Path == null || !node.Path.StartsWith(path, StringComparison.Ordinal))
                {
                    continue;
                }
                string below = node.Path.Substring(path.Length);
                bool child = below.Length > 0 && below.IndexOfAny(new[] { '/', '[' }, 1) < 0 && (below[0] == '/' || below[0] == '[');
                bool self = below.Length == 0 || below[0] == '/' || below[0] == '[';
                if ((mode & IteratorMode.IterateChildren) != 0 ? child : self)
                {
                    found.Add(node);
                }
            }
            nodes = found.GetEnumerator();
        }

        public bool Next(out string schemaNS, out string propPath, out string propValue, out PropertyFlags options)
        {
            bool more = nodes.MoveNext();
            schemaNS = more ? nodes.Current.Namespace : null;
            propPath = more ? nodes.Current.Path : null;
            propValue = more ? nodes.Current.Value : null;
            options = 0;
            return more;
        }
    }
}
