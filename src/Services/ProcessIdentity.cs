using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Services;

/// <summary>
/// Each running instance listens on a named pipe of its own, named after the program and its
/// process id; the other instances are the processes of the same name.
/// </summary>
public class ProcessIdentity : IProcessIdentity
{
    private static readonly Process Self = Process.GetCurrentProcess();
    private readonly ILogger logger;

    public ProcessIdentity(IApplication app)
    {
        this.logger = app.GetLogger<ProcessIdentity>();
    }

    private static Process[] Others => Process.GetProcessesByName(Self.ProcessName).Where(p => p.Id != Self.Id).ToArray();

    public bool IsOtherInstanceRunning => Others.Any();

    /// <summary>
    /// Skips an instance that does not answer within a second.
    /// </summary>
    public void BroadcastMessage(string[] args)
    {
        foreach (var process in Others)
        {
            try
            {
                using var pipe = new NamedPipeClientStream(".", PipeName(process.Id), PipeDirection.Out);
                pipe.Connect(1000);
                using var writer = new StreamWriter(pipe);
                writer.Write(string.Join('\0', args));
                logger.For().Info("Sent the command line to instance {Id}.", process.Id);
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                logger.For().Warn("Instance {Id} did not answer: {Message}", process.Id, e.Message);
            }
        }
    }

    /// <summary>
    /// Hands each command line that another instance sends to received, on a background thread.
    /// </summary>
    public void Listen(Action<string[]> received)
    {
        Task.Run(() =>
        {
            while (true)
            {
                using var pipe = new NamedPipeServerStream(PipeName(Self.Id), PipeDirection.In);
                pipe.WaitForConnection();
                received(new StreamReader(pipe).ReadToEnd().Split('\0'));
            }
        });
    }

    private static string PipeName(int processId) => $"{Self.ProcessName}.{processId}";
}
