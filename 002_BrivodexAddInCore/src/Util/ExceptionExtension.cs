/*
 * Joins an exception's message with those of its inner-exception chain. An outer A with inner B
 * gives A, a line break, then InnerException: B.
 */
using System;

namespace Brivodex.AddIn.Core.Util
{
    public static class ExceptionExtension
    {
        public static string GetAllExceptionMessages(this Exception e, string messages = "")
        {
            if (e == null)
                return string.Empty;

            if (messages == "")
                messages = e.Message;

            if (e.InnerException != null)
                messages += "\r\nInnerException: " + e.InnerException.GetAllExceptionMessages();

            return messages;
        }
    }
}
