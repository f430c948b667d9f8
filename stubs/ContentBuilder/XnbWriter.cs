// Replacement for the XNA/MonoGame content pipeline's .xnb writer: writes the compiled-content
// container that MonoGame's ContentManager reads (header, type readers, shared resources).
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes one .xnb file. Objects are written as a 7-bit type reader index (1-based, 0 for
    /// null) followed by the reader's data; shared resources follow the primary object.
    /// </summary>
    public class XnbWriter : BinaryWriter
    {
        #region Fields

        readonly List<string> readers = new List<string>();
        readonly List<int> readerVersions = new List<int>();
        readonly List<Action<XnbWriter>> sharedResources = new List<Action<XnbWriter>>();
        readonly List<object> sharedKeys = new List<object>();

        #endregion

        #region Initialization

        public XnbWriter() : base(new MemoryStream())
        {
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes an object: its type reader index, then the body.
        /// </summary>
        public void WriteObject(string readerName, Action<XnbWriter> body)
        {
            Write7BitEncodedInt(ReaderIndex(readerName, 0) + 1);
            body(this);
        }

        /// <summary>
        /// Lists a reader in the file's reader table without writing an object: the element
        /// readers that a ListReader looks up when it starts (e.g. RectangleReader for a List of Rectangle).
        /// </summary>
        public void AddReader(string readerName)
        {
            ReaderIndex(readerName, 0);
        }

        /// <summary>
        /// Writes a null object (reader index 0).
        /// </summary>
        public void WriteNull()
        {
            Write7BitEncodedInt(0);
        }

        /// <summary>
        /// Writes a reference to a shared resource. The same key written twice refers to one
        /// resource; body writes it (with WriteObject) at the end of the file.
        /// </summary>
        public void WriteSharedResource(object key, Action<XnbWriter> body)
        {
            int index = sharedKeys.IndexOf(key);
            if (index < 0)
            {
                sharedKeys.Add(key);
                sharedResources.Add(body);
                index = sharedKeys.Count - 1;
            }
            Write7BitEncodedInt(index + 1);
        }

        /// <summary>
        /// Writes an external reference: the asset name relative to this file's folder, or "" for none.
        /// </summary>
        public void WriteExternalReference(string assetName)
        {
            Write(assetName ?? "");
        }

        /// <summary>
        /// Writes a Matrix as 16 floats, M11 first, row by row.
        /// </summary>
        public void WriteMatrix(float[] m)
        {
            foreach (float f in m)
            {
                Write(f);
            }
        }

        int ReaderIndex(string name, int version)
        {
            int index = readers.IndexOf(name);
            if (index < 0)
            {
                readers.Add(name);
                readerVersions.Add(version);
                index = readers.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// Writes the whole file: header, readers, shared resource count, the primary object
        /// (written by primary through WriteObject) and then every shared resource.
        /// </summary>
        public static void Save(string path, Action<XnbWriter> primary)
        {
            byte[] content;
            XnbWriter body = new XnbWriter();
            primary(body);
            // Shared resources may add further shared resources while they are written.
            for (int i = 0; i < body.sharedResources.Count; i++)
            {
                body.sharedResources[i](body);
            }
            body.Flush();
            content = ((MemoryStream)body.BaseStream).ToArray();

            XnbWriter head = new XnbWriter();
            head.Write7BitEncodedInt(body.readers.Count);
            for (int i = 0; i < body.readers.Count; i++)
            {
                head.Write(body.readers[i]);
                head.Write(body.readerVersions[i]);
            }
            head.Write7BitEncodedInt(body.sharedResources.Count);
            head.Flush();
            byte[] readerTable = ((MemoryStream)head.BaseStream).ToArray();

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                file.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
                file.Write(10 + readerTable.Length + content.Length);
                file.Write(readerTable);
                file.Write(content);
            }
        }

        #endregion
    }
}
