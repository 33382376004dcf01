/*
 * Resolves paths against the executing assembly's directory: a relative path is joined to it and
 * normalized, while an absolute path is returned normalized as given.
 */
using System.IO;
using System.Reflection;

namespace Brivodex.AddIn.Core.Framework.IO
{
    public static class PathUtils
    {
        public static string GetExecutingAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
        }

        public static string ResolveForExecutingAssembly(string path)
        {
            return Path.GetFullPath(Path.Combine(GetExecutingAssemblyPath(), path));
        }
    }
}
