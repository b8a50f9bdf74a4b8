using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Services;

/// <summary>
/// The running client: the thread that creates it is its UI thread, which works through what is
/// posted to it until Quit.
/// </summary>
public class Application : IApplication, IDisposable
{
    private readonly Thread uiThread = Thread.CurrentThread;
    private readonly BlockingCollection<Action> posted = new();
    private bool running = true;

    public IGroupPolicies Policies { get; } = GroupPolicies.Load();
    public IPreference Preference { get; } = Services.Preference.Load();

    /// <summary>
    /// Writes one line a message to stderr, from Debug up.
    /// </summary>
    public ILoggerFactory LoggerFactory { get; } = Microsoft.Extensions.Logging.LoggerFactory.Create(builder => builder
        .SetMinimumLevel(LogLevel.Debug)
        .AddSimpleConsole(o => o.SingleLine = true)
        .AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace));

    public ILogger GetLogger<T>() => LoggerFactory.CreateLogger<T>();

    /// <summary>
    /// Runs the action at once on the UI thread; from another thread it is posted, and waited for
    /// when asked.
    /// </summary>
    public void RunOnUIThread(Action action, bool wait)
    {
        if (Thread.CurrentThread == uiThread)
        {
            action();
            return;
        }

        var done = new ManualResetEventSlim();
        posted.Add(() =>
        {
            action();
            done.Set();
        });
        if (wait)
        {
            done.Wait();
        }
    }

    /// <summary>
    /// Works through the posted actions until Quit.
    /// </summary>
    public void Run()
    {
        while (running)
        {
            posted.Take()();
        }
    }

    public void Quit() => posted.Add(() => running = false);

    public void Dispose() => LoggerFactory.Dispose();
}
