/*
 * When ListMonitors is set, prints each monitor's one-based number and bounds to the console and
 * returns SUCCESS; otherwise it returns null.
 */
using System;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class ListMonitorsHandler : ParametricHandler<ParametricPreference>
    {
        private IMonitorService monitorService;

        public ListMonitorsHandler(IMonitorService monitorService)
        {
            this.monitorService = monitorService;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.ListMonitors != true)
            {
                return null;
            }

            foreach (var i in monitorService.AllMonitors)
            {
                // The index is shown plus one, so the monitor at index 0 prints as 1, followed by
                // its left, top, right and bottom edges.
                Console.WriteLine($"{i.Index + 1}: "
                    + $"({i.Bounds.Left}, {i.Bounds.Top}, {i.Bounds.Right}, {i.Bounds.Bottom})");
            }

            return ExitCode.SUCCESS;
        }
    }
}
