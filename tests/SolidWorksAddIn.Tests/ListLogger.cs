using Microsoft.Extensions.Logging;

namespace SolidWorksAddIn.Tests;

/// <summary>
/// Keeps what is logged, for the tests that check a log message.
/// </summary>
internal class ListLogger : ILogger
{
    public List<(LogLevel Level, string Message)> Entries { get; } = new();

    public IDisposable BeginScope<TState>(TState state) => null!;

    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
        Entries.Add((logLevel, formatter(state, exception)));
}
