using Prism.Events;

namespace EvteTo.Horizon.Client.Events;

/// <summary>
/// Ends the running client.
/// </summary>
public class ShutdownEvent : PubSubEvent
{
}
