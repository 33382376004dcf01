/*
 * Pairs a local file path with its position in the source list.
 */
using System;

namespace SolidWorksAddIn.Controller
{
    internal class IndexedFilePath
    {
        public string Path { get; set; }
        public int Index { get; set; }
    }
}
