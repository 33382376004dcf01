/*
 * Declares file reads, either as an open FileStream or as all text.
 */
using System.IO;

namespace Brivodex.AddIn.Core.Framework.IO
{
    public interface IFileReader
    {
        FileStream OpenRead(string path);
        string ReadAllText(string path);
    }
}
