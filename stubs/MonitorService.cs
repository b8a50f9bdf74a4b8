// Stand-in for the monitors of this machine, which is a device: the rectangles come from the
// environment variable EVTETO_HORIZON_MONITORS, "left,top,right,bottom" separated by ';'; unset,
// there is one 1920x1080 monitor at 0,0.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Services;

public class MonitorService : IMonitorService
{
    public IEnumerable<MonitorInfo> AllMonitors =>
        (Environment.GetEnvironmentVariable("EVTETO_HORIZON_MONITORS") ?? "0,0,1920,1080")
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(m => m.Split(',').Select(int.Parse).ToArray())
            .Select((r, i) => new MonitorInfo(i, Rectangle.FromLTRB(r[0], r[1], r[2], r[3])));
}
