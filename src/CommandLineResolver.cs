/*
 * Parses the client's command line into Options and hands the result to the parametric pipeline,
 * recording the exit code on the preference. Resolve sets the source type and, at startup, holds a
 * ConsoleHelper for the duration. ResolveInternal parses with a cached builder and calls Handle,
 * which either parses again with the arguments read from a -file option or runs the pipeline.
 * Parse errors, and runs in which the handler never fires, also set the exit code.
 */
using System;
using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Infra;
using Windows.Win32;

namespace EvteTo.Horizon.Client.Parametric;

internal class CommandLineResolver : IParametricResolver
{
    private readonly IApplication app;
    private readonly IEventAggregator eventAggregator;
    private readonly IClientService clientService;
    private readonly IServerService serverService;
    private readonly IMonitorService monitorService;
    private readonly IProcessIdentity processIdentity;
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private readonly ISupportInformation supportInformation;
    private readonly IStringLocalizer localizer;
    private readonly ILogger logger;
    private readonly IParametricPipeline parametricPipeline;
    /// <summary>
    /// The builder is built on first use and then reused. ResolveInternal replaces its command
    /// handler before every parse, so a nested parse uses the nested handler.
    /// </summary>
    private CommandLineBuilder builder;

    public CommandLineResolver(IApplication app,
        IEventAggregator eventAggregator,
        IClientService clientService,
        IServerService serverService,
        IMonitorService monitorService,
        IProcessIdentity processIdentity,
        IStringLocalizer localizer,
        ISupportInformation supportInformation,
        IParametricPipeline parametricPipeline)
    {
        this.app = app;
        this.groupPolicies = app.Policies;
        this.preference = app.Preference;
        this.logger = app.GetLogger<CommandLineResolver>();
        this.eventAggregator = eventAggregator;
        this.clientService = clientService;
        this.serverService = serverService;
        this.monitorService = monitorService;
        this.processIdentity = processIdentity;
        this.localizer = localizer;
        this.supportInformation = supportInformation;
        this.parametricPipeline = parametricPipeline;
    }

    private CommandLineBuilder CreateBuilder<T>(string description = null)
    {
        // Response files are disabled, so the parser does not expand @ arguments. Extra arguments
        // come only through the -file option.
        var builder = new CommandLineBuilder(new Command(Process.GetCurrentProcess()?.ProcessName, description))
                        .ParseResponseFileAs(ResponseFileHandling.Disabled)
                        .UseDefaults();

        bool credOption = groupPolicies.AllowCmdLineCredentials == false;
        foreach (var p in typeof(T).GetProperties())
        {
            var attribute = p.GetCustomAttribute<CliOptionAttribute>();
            if (attribute != null)
            {
                // When command-line credentials are not allowed, credential options can still be
                // parsed but are hidden from help. Handle then clears their values.
                if (credOption && attribute.IsCredential)
                {
                    attribute.IsHidden = true;
                }

                builder.Command.Add(attribute.GetOption(p.PropertyType));
            }
        }

        return builder;
    }

    public void Resolve(string[] args, ParametricPreference result)
    {
        // A using on null is allowed and disposes nothing, so the console helper exists only for a
        // startup run. It is released once parsing and handling end.
        using (result.IsStartup ? new ConsoleHelper(logger) : null)
        {
            result.ParametricType = ParametricType.Command_Line;
            this.ResolveInternal(args, result, (IConsole console, Options options) =>
            {
                Handle(console, options, result, false);
            });
        }
    }

    private void Handle(IConsole console, Options options, ParametricPreference result, bool nested)
    {
        // An exit code that is already set, for example by an earlier pass, ends handling here.
        if (result.ExitCode != null)
        {
            return;
        }

        {
            // The nested flag keeps the second pass out of this branch, so a -file option in the
            // combined arguments is not read again. For -file a.txt, where a.txt holds -userName
            // bob, the second pass parses -userName bob followed by StartArgs.
            if (!nested && !string.IsNullOrWhiteSpace(options.File))
            {
                var secondArgs = ParseArgsFromFile(options.File);
                logger.For().Debug("Read additional {count} command line parameters from {file}", secondArgs?.Count(), options.File);
                if (secondArgs?.Any() == true)
                {
                    ResolveInternal(secondArgs.Concat(result.StartArgs).ToArray(), result, (IConsole c, Options o) => Handle(c, o, result, true));
                }
                else
                {
                    // A missing, blank or unreadable file yields null or no arguments, and the run
                    // ends as Prohibited.
                    result.ExitCode = ExitCode.Prohibited;
                }
            }
            else
            {
                options.PrintOptions(logger, ParametricType.Command_Line);

                // The values are dropped after they are logged and before SetOptions copies them,
                // so the preference and the pipeline receive null under this policy.
                if (groupPolicies.AllowCmdLineCredentials == false)
                {
                    options.Password = null;
                    options.SmartCardPIN = null;
                }

                result.SetOptions(options, logger);
                result.ExitCode = parametricPipeline.Invoke(result);
            }
        }
    }

    private void ResolveInternal(string[] args, ParametricPreference result, Action<IConsole, Options> handler)
    {
        if (builder == null)
        {
            builder = CreateBuilder<Options>("EvteTo Horizon Client");
        }

        // This is set only when the library invokes the handler. Help output and parse-error
        // reporting return without calling it.
        bool handled = false;
        builder.Command.Handler = CommandHandler.Create((IConsole console, Options options) =>
        {
            handled = true;
            handler(console, options);
        });

        var cli = builder.Build();
        var parseResult = cli.Parse(args);
        if (parseResult?.Errors.Count > 0)
        {
            // Parse errors mark the run as Prohibited, but invocation below still runs. The
            // default middleware reports the errors there without calling the handler.
            result.ExitCode = ExitCode.Prohibited;
            parseResult.Errors.Select(e => e.Message).ToList().ForEach(msg =>
            {
                logger.For().Error("Option parsing failed: {ErrorMsg}", msg);
            });
        }

        parseResult.InvokeAsync().Wait();

        if (!handled)
        {
            // With no handler call and no earlier exit code, as after printing help, the run ends
            // as Success.
            if (result.ExitCode is null)
            {
                logger.For().Info("The client will exit as no further action can be performed.");
                result.ExitCode = ExitCode.Success;
            }
        }
    }

    private unsafe string[] ParseArgsFromFile(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return null;
        }

        IntPtr ptr = default;
        try
        {
            // Line breaks become spaces, so a file with one option per line splits like a single
            // command line.
            var content = File.ReadAllText(fileName).Replace("\r\n", " ");
            content = content.Replace("\n", " ");
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }

            // The Win32 CommandLineToArgvW call splits the text using Windows quoting rules. It
            // returns an array of string pointers that the finally block frees with LocalFree.
            ptr = (IntPtr)PInvoke.CommandLineToArgv(content, out int numArgs);
            content = null;
            if (numArgs > 0)
            {
                var result = new string[numArgs];
                for (int i = 0; i < numArgs; ++i)
                {
                    // Entry i lies at offset i times the pointer size, so entries are 8 bytes
                    // apart in a 64-bit process. Each entry points to a UTF-16 string.
                    var p = Marshal.ReadIntPtr(ptr, i * IntPtr.Size);
                    result[i] = Marshal.PtrToStringUni(p);
                }

                return result;
            }
        }
        catch (Exception ex)
        {
            // A read or split failure is logged and falls through to return null.
            logger.For().Exception(ex, "Failed to parse file command:");
        }
        finally
        {
            PInvoke.LocalFree((Windows.Win32.Foundation.HLOCAL)ptr);
        }

        return null;
    }
}
