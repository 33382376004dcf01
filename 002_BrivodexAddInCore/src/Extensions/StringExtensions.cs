/*
 * Appends a "Stack Trace:" header and the current call stack to a message for diagnostics.
 */
using System;

namespace Brivodex.AddIn.Core.Extensions
{
    public static class StringExtensions
    {
        public static string WithStackTrace(this string message)
        {
            return message + "\nStack Trace:\n" + Environment.StackTrace;
        }
    }
}
