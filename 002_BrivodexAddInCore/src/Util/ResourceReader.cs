/*
 * Reads resources embedded in this assembly, either as text or as raw bytes. A resource name that
 * is not found throws FileNotFoundException carrying that name.
 */
using System.IO;
using System.Reflection;

namespace Brivodex.AddIn.Core.Util
{
    public class ResourceReader
    {
        /// <summary>
        /// The StreamReader detects the encoding from a byte-order mark and otherwise assumes
        /// UTF-8.
        /// </summary>
        internal static string ReadFromTextRessource(string resourcePath)
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath);
            using var reader = new StreamReader(stream ?? throw new FileNotFoundException(resourcePath));
        
            return reader.ReadToEnd();
        }

        public static byte[] ReadFromBitmapResource(string resourcePath)
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath);
            
            if (stream == null)
            {
                throw new FileNotFoundException(resourcePath);
            }
            
            var byteArray = new byte[stream.Length];
            stream.Read(byteArray, 0, byteArray.Length);

            return byteArray;
        }
    }
}
