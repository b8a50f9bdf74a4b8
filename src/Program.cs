/*
 * Builds the client's services by hand and resolves the start arguments. An exit code ends the
 * process at once. Without one, this process stays up as the client, takes command lines from
 * other instances through a background listener, and works through posted actions until
 * ShutdownEvent.
 */
using System;
using System.Resources;
using Microsoft.Extensions.Localization;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Parametric;
using EvteTo.Horizon.Client.Services;

namespace EvteTo.Horizon.Client;

/// <summary>
/// Wires the client and resolves its start arguments; without an exit code from the pipeline the
/// client runs until ShutdownEvent.
/// </summary>
public class Program : IDisposable
{
    internal readonly Application App = new();
    internal readonly EventAggregator EventAggregator = new();
    internal readonly SupportInformation SupportInformation = new();
    internal readonly ServerService ServerService;
    internal readonly ProcessIdentity ProcessIdentity;
    internal readonly CommandLineParametricPipeline Pipeline;
    internal readonly CommandLineResolver Resolver;

    public Program()
    {
        ServerService = new ServerService(App, EventAggregator);
        ProcessIdentity = new ProcessIdentity(App);
        var localizer = new ResourceManagerStringLocalizer(
            new ResourceManager("EvteTo.Horizon.Client.Resources.Strings", typeof(Program).Assembly),
            typeof(Program).Assembly, "EvteTo.Horizon.Client.Resources.Strings", new ResourceNamesCache(), App.GetLogger<ResourceManagerStringLocalizer>());
        var clientService = new ClientService();
        var monitorService = new MonitorService();
        Pipeline = new CommandLineParametricPipeline(App, EventAggregator, clientService, ServerService, monitorService, ProcessIdentity, localizer, SupportInformation);
        Resolver = new CommandLineResolver(App, EventAggregator, clientService, ServerService, monitorService, ProcessIdentity, localizer, SupportInformation, Pipeline);
        // Publishing ShutdownEvent posts App.Quit, which ends App.Run once the actions posted
        // before it have run.
        EventAggregator.GetEvent<ShutdownEvent>().Subscribe(App.Quit);
    }

    /// <summary>
    /// Resolves the start arguments and writes the resulting error, if any, to stderr.
    /// </summary>
    internal ParametricPreference Start(string[] args)
    {
        var result = new ParametricPreference { IsStartup = true, StartArgs = args };
        Resolver.Resolve(args, result);
        if (result.Error != null)
        {
            Console.Error.WriteLine(result.Error);
        }

        return result;
    }

    public static int Main(string[] args)
    {
        using var program = new Program();
        // An exit code means the run is already over, for example SUCCESS after UseExistingHandler
        // handed the arguments to a running instance.
        if (program.Start(args).ExitCode is ExitCode exitCode)
        {
            return (int)exitCode;
        }

        // Listening starts only once this instance stays up; received lines are posted to the UI
        // thread without waiting, so the pipe loop moves on to the next connection at once.
        program.ProcessIdentity.Listen(received => program.App.RunOnUIThread(
            () => program.Resolver.Resolve(received, new ParametricPreference { StartArgs = received }), false));
        program.App.Run();
        // Reached only after ShutdownEvent ends App.Run, so a normal shutdown exits with 0.
        return (int)ExitCode.SUCCESS;
    }

    public void Dispose() => App.Dispose();
}
