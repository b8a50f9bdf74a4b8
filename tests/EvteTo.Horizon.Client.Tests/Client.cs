using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Xunit;
using EvteTo.Horizon.Client.Parametric;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvteTo.Horizon.Client.Tests;

/// <summary>
/// One start of the client as Program wires it, in a folder of its own for the user's files, with
/// what it printed and logged.
/// </summary>
public sealed class Client : IDisposable
{
    public const string Entitlements = "Win11 Desktop;Calculator";
    public readonly string Home = Directory.CreateTempSubdirectory("evteto-").FullName;
    public readonly List<string> Log = new();
    internal readonly Program Program;
    private readonly StringWriter output = new();
    private readonly List<Process> spawned = new();

    /// <param name="policies">The group policy file's JSON, or null for none.</param>
    public Client(string policies = null, string preferences = null)
    {
        Environment.SetEnvironmentVariable("EVTETO_HORIZON_ENTITLEMENTS", Entitlements);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
        Environment.SetEnvironmentVariable("EVTETO_HORIZON_POLICIES", policies == null ? null : Write("policies.json", policies));
        if (preferences != null)
        {
            Directory.CreateDirectory(Path.Combine(Home, "EvteTo", "Horizon Client"));
            Write("EvteTo/Horizon Client/preferences.json", preferences);
        }

        Program = new Program();
        Program.App.LoggerFactory.AddProvider(new LogCapture(Log));
    }

    public string Output => output.ToString();

    public string Shortcuts => Path.Combine(Home, "applications");

    public string Write(string name, string content)
    {
        var path = Path.Combine(Home, name);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// Resolves the arguments as the start does.
    /// </summary>
    internal ParametricPreference Start(params string[] args) => Capture(() => Program.Start(args));

    /// <summary>
    /// Runs the call with stdout and stderr caught in Output.
    /// </summary>
    public T Capture<T>(Func<T> call)
    {
        var (stdout, stderr) = (Console.Out, Console.Error);
        Console.SetOut(output);
        Console.SetError(output);
        try
        {
            return call();
        }
        finally
        {
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }
    }

    public bool Logged(string text) => Log.Exists(line => line.Contains(text));

    /// <summary>
    /// Starts the built program as its own process, with this client's environment; Dispose ends
    /// it if it still runs.
    /// </summary>
    public Process Spawn(params string[] args)
    {
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "EvteTo.Horizon.Client"), args)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        var process = Process.Start(start);
        process.BeginErrorReadLine();
        spawned.Add(process);
        return process;
    }

    public static async Task ReadUntil(Process process, string text)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        string line;
        while ((line = await process.StandardOutput.ReadLineAsync(timeout.Token)) != null && !line.Contains(text))
        {
        }

        Assert.NotNull(line);
    }

    public static async Task<int> Exit(Process process)
    {
        await process.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(10));
        return process.ExitCode;
    }

    public void Dispose()
    {
        Program.Dispose();
        spawned.FindAll(p => !p.HasExited).ForEach(p => p.Kill());
        Directory.Delete(Home, true);
    }
}

/// <summary>
/// Keeps each message logged as "Level: text".
/// </summary>
internal sealed class LogCapture : ILoggerProvider, ILogger
{
    private readonly List<string> log;

    public LogCapture(List<string> log) => this.log = log;

    public ILogger CreateLogger(string categoryName) => this;

    public IDisposable BeginScope<TState>(TState state) => null;

    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        lock (log)
        {
            log.Add($"{logLevel}: {formatter(state, exception)}");
        }
    }

    public void Dispose()
    {
    }
}
