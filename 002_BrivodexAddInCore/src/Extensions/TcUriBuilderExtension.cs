/*
 * Extends UriBuilder with path appending. Trailing slashes and question marks are stripped from
 * the current path, the new segment is trimmed of the same characters at both ends, and a single
 * slash joins the two. The params overload does this for each value in order, mutating and
 * returning the same builder.
 */
using System;

namespace Brivodex.AddIn.Core.Extensions
{
    public static class TcUriBuilderExtension
    {
        public static UriBuilder AddPathSegment(this UriBuilder uri, string value)
        {
            var chars = new char[] { '/', '?' };
            string newPath = uri.Path.TrimEnd(chars);
            uri.Path = newPath;
            // Blank segments are skipped, but the path has already been trimmed, so "/v1/" still
            // becomes "/v1". With value "/items/", the result is "/v1/items".
            if (string.IsNullOrWhiteSpace(value))
            {
                return uri;
            }
            value = value.Trim(chars);
            uri.Path = newPath + "/" + value;
            return uri;
        }

        public static UriBuilder AddPathSegment(this UriBuilder uri, params string[] values)
        {
            foreach (string pathPart in values)
            {
                uri.AddPathSegment(pathPart);
            }
            return uri;
        }
    }
}
