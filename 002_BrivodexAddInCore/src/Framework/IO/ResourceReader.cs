/*
 * Reads files embedded as manifest resources in the assembly that contains this class, not in the
 * caller's assembly. Text resources come back as a string and bitmap resources as raw bytes.
 * Either method throws FileNotFoundException carrying the resource name when nothing matches.
 */
using System;
using System.IO;
using System.Reflection;

namespace Brivodex.AddIn.Core.Framework.IO
{
    public class ResourceReader
    {
        internal static string ReadFromTextRessource(string resourcePath)
        {
            // StreamReader decodes as UTF-8 unless a byte order mark at the start names another
            // encoding.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath))
            using (var reader = new StreamReader(stream ?? throw new FileNotFoundException(resourcePath)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Returns the resource bytes as stored; turning them into an image is left to the caller.
        /// </summary>
        public static byte[] ReadFromBitmapResource(string resourcePath)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath))
            {
                if (stream == null)
                    throw new FileNotFoundException(resourcePath);

                // Buffer to read from the stream
                var buffer = new Byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }
    }
}
