/*
 * Flattens an exception chain into one string by following InnerException recursively, starting
 * each deeper level on a new CRLF line prefixed with "InnerException: ".
 */
using System;

namespace Brivodex.AddIn.Core.Framework.Util
{
    public static class ExceptionExtension
    {
        public static string GetAllExceptionMessages(this Exception e, string messages = "")
        {
            if (e == null)
            {
                return string.Empty;
            }
            // A non-empty messages argument replaces e.Message at the top level instead of being
            // prepended to it.
            if (messages == "")
            {
                messages = e.Message;
            }
            if (e.InnerException != null)
            {
                // For outer "A" wrapping "B" wrapping "C", the result is A, then "InnerException:
                // B", then "InnerException: C", each on its own line.
                messages += "\r\nInnerException: " + GetAllExceptionMessages(e.InnerException);
            }

            return messages;
        }
    }
}
