/*
 * Holds a console attachment for the object's lifetime: the constructor calls AttachConsole, and
 * Dispose detaches. Detaching happens only when IsAttached is true; it calls Win32 FreeConsole and
 * then clears both flags.
 */
using System;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Infra;
using Windows.Win32;

namespace EvteTo.Horizon.Client.Parametric;

public partial class ConsoleHelper : IDisposable
{
    private readonly ILogger logger;
    private bool attached;
    private bool redirected;

    public ConsoleHelper(ILogger logger)
    {
        this.logger = logger;
        AttachConsole();
    }

    private void DetachConsole()
    {
        if (IsAttached)
        {
            logger.For().Info("Detached from parent console.");
            PInvoke.FreeConsole();

            redirected = false;
            attached = false;
        }
    }

    public void Dispose()
    {
        DetachConsole();
    }
}
