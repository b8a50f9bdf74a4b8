// Stand-in for the Prism.Events library, which is not served here: only the members this client
// calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Prism.Events;

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : new();
}

/// <summary>
/// Hands out one instance per event type.
/// </summary>
public class EventAggregator : IEventAggregator
{
    private readonly ConcurrentDictionary<Type, object> events = new();

    public TEventType GetEvent<TEventType>() where TEventType : new() =>
        (TEventType)events.GetOrAdd(typeof(TEventType), _ => new TEventType());
}

public class PubSubEvent
{
    private readonly List<Action> subscribers = new();

    public void Subscribe(Action action)
    {
        lock (subscribers)
        {
            subscribers.Add(action);
        }
    }

    /// <summary>
    /// Calls every subscriber in the order they subscribed.
    /// </summary>
    public void Publish()
    {
        Action[] current;
        lock (subscribers)
        {
            current = subscribers.ToArray();
        }

        foreach (var action in current)
        {
            action();
        }
    }
}
