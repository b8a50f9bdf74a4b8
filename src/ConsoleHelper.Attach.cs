using System;
using System.IO;
using EvteTo.Horizon.Client.Infra;
using Windows.Win32;

namespace EvteTo.Horizon.Client.Parametric;

public partial class ConsoleHelper
{
    public bool IsAttached => attached;

    private void AttachConsole()
    {
        if (!PInvoke.AttachConsole(PInvoke.ATTACH_PARENT_PROCESS))
        {
            logger.For().Debug("No parent console to attach to.");
            return;
        }

        attached = true;
        // Console output written so far went nowhere, so it is pointed at the attached console.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        redirected = true;
        logger.For().Info("Attached to parent console.");
    }
}
