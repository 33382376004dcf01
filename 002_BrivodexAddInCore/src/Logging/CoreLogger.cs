/*
 * Shared static logger for this assembly. Its default is a Log built with null settings, which
 * uses the default folder and Trace level. The setter can replace it.
 */
namespace Brivodex.AddIn.Core.Logging
{
    internal static class CoreLogger
    {
        public static ILog Log { get; set; } = new Log(typeof(Core), null);
    }
}
