/*
 * Appends path segments to a UriBuilder in place and returns the same builder for chaining.
 * Exactly one slash is placed between segments, whatever slashes or question marks sit at their
 * ends.
 */
using System;

namespace Brivodex.AddIn.Core.Framework.Extensions
{
    public static class TcUriBuilderExtension
    {
        public static UriBuilder AddPathSegment(this UriBuilder uri, string value)
        {
            var trim = new[] { '/', '?' };

            // Trailing slashes and '?' are removed from the existing path even when the segment is
            // blank, so a blank segment still turns "/a/" into "/a".
            var trimmedPath = uri.Path.TrimEnd(trim);
            uri.Path = trimmedPath;
            
            if (string.IsNullOrWhiteSpace(value))
                return uri;

            // Trims both ends of the segment, so "/api/" plus "/v3/" becomes "/api/v3". Inner
            // slashes are kept, so "a/b" adds two levels.
            value = value.Trim(trim);
            uri.Path = trimmedPath + "/" + value;
            return uri;
        }

        public static UriBuilder AddPathSegment(this UriBuilder uri, params string[] values)
        {
            foreach (string? value in values)
                AddPathSegment(uri, value);
            return uri;
        }
    }
}
