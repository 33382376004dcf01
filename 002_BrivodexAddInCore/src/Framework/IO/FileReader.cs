/*
 * Forwards file opening and text reading directly to System.IO.File.
 */
using System.IO;

namespace Brivodex.AddIn.Core.Framework.IO
{
    public class FileReader : IFileReader
    {
        public FileStream OpenRead(string path) => File.OpenRead(path);

        public string ReadAllText(string path) => File.ReadAllText(path);
    }
}
