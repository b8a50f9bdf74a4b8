/*
 * Shortens logging calls: logger.For() wraps the logger in a LogWriter, whose methods pass a
 * message template and its arguments to the matching ILogger call.
 */
using System;
using Microsoft.Extensions.Logging;

namespace EvteTo.Horizon.Client.Infra;

public static class LoggerExtensions
{
    public static LogWriter For(this ILogger logger) => new LogWriter(logger);
}

/// <summary>
/// Writes message templates through the logger at the level each method names.
/// </summary>
public readonly struct LogWriter
{
    private readonly ILogger logger;

    public LogWriter(ILogger logger) => this.logger = logger;

    public void Debug(string template, params object[] args) => logger.LogDebug(template, args);

    public void Info(string template, params object[] args) => logger.LogInformation(template, args);

    public void Warn(string template, params object[] args) => logger.LogWarning(template, args);

    public void Error(string template, params object[] args) => logger.LogError(template, args);

    /// <summary>
    /// Logs at Error level with the exception attached, so its details go out with the message.
    /// </summary>
    public void Exception(Exception exception, string template, params object[] args) => logger.LogError(exception, template, args);
}
