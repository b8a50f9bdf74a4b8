/*
 * Holds the support text file path that the -supportText option sets.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Services;

public class SupportInformation : ISupportInformation
{
    public string SupportTextFile { get; set; }
}
