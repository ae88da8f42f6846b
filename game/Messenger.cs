/*
 * Keeps one static map from event name to a single combined delegate. AddListener chains handlers
 * with Delegate.Combine, RemoveListener takes one back out, and Broadcast invokes the chain.
 * Broadcast casts to the exact Action type, so a chain of another argument type is skipped
 * silently. Adding a handler of a different type to an existing name makes Delegate.Combine throw.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named events with no or one argument; each name carries one argument type. A broadcast that no
/// listener waits for does nothing.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// Static and shared by every caller; entries leave only through RemoveListener.
    /// </summary>
    private static Dictionary<string, Delegate> events = new Dictionary<string, Delegate>();

    public static void AddListener(string eventName, Action handler)
    {
        Add(eventName, handler);
    }

    public static void AddListener<T>(string eventName, Action<T> handler)
    {
        Add(eventName, handler);
    }

    public static void RemoveListener(string eventName, Action handler)
    {
        Remove(eventName, handler);
    }

    public static void RemoveListener<T>(string eventName, Action<T> handler)
    {
        Remove(eventName, handler);
    }

    public static void Broadcast(string eventName)
    {
        Delegate d;
        if (events.TryGetValue(eventName, out d))
        {
            // The cast is null when the name's chain takes an argument, so nothing runs.
            Action callback = d as Action;
            if (callback != null)
            {
                callback();
            }
        }
    }

    public static void Broadcast<T>(string eventName, T arg)
    {
        Delegate d;
        if (events.TryGetValue(eventName, out d))
        {
            Action<T> callback = d as Action<T>;
            if (callback != null)
            {
                callback(arg);
            }
        }
    }

    private static void Add(string eventName, Delegate handler)
    {
        Delegate d;
        // For a new name d stays null, and Combine(null, handler) returns the handler alone.
        events.TryGetValue(eventName, out d);
        events[eventName] = Delegate.Combine(d, handler);
    }

    private static void Remove(string eventName, Delegate handler)
    {
        Delegate d;
        if (events.TryGetValue(eventName, out d))
        {
            // Removes the last occurrence of the handler; a handler that was never added leaves
            // the chain unchanged.
            d = Delegate.Remove(d, handler);
            // The name is dropped with its last listener.
            if (d == null)
            {
                events.Remove(eventName);
            }
            else
            {
                events[eventName] = d;
            }
        }
    }
}
