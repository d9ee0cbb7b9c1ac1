/*
 * Routes named events to delegates stored in one static table, keyed by name. Objects register
 * through a Listener, which records every name and handler pair so that RemoveAllListener can
 * unregister them together. Broadcast casts each stored delegate to the Action shape that matches
 * its arguments and calls only those that fit. A broadcast with no registered handlers does
 * nothing.
 */
using System;
using System.Collections.Generic;

// 消息分发: 按名字广播给所有监听者; 没有监听者的广播什么也不做
public static class Messenger
{
    /// <summary>
    /// An event's list is dropped once its last handler is removed, so Handlers finds no entry for
    /// it.
    /// </summary>
    private static Dictionary<string, List<Delegate>> eventTable = new Dictionary<string, List<Delegate>>();

    private static void Add(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (!eventTable.TryGetValue(eventType, out list))
        {
            list = new List<Delegate>();
            eventTable[eventType] = list;
        }
        list.Add(handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (eventTable.TryGetValue(eventType, out list))
        {
            list.Remove(handler);
            if (list.Count == 0)
                eventTable.Remove(eventType);
        }
    }

    /// <summary>
    /// Returns a copy, so handlers added or removed during a broadcast do not affect the broadcast
    /// in progress.
    /// </summary>
    private static Delegate[] Handlers(string eventType)
    {
        List<Delegate> list;
        if (!eventTable.TryGetValue(eventType, out list))
            return new Delegate[0];
        return list.ToArray();
    }

    public static void Broadcast(string eventType)
    {
        foreach (Delegate d in Handlers(eventType))
        {
            // A handler registered under the same name with a different signature fails the cast
            // and is skipped.
            Action a = d as Action;
            if (a != null) a();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        foreach (Delegate d in Handlers(eventType))
        {
            Action<T> a = d as Action<T>;
            if (a != null) a(arg1);
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        foreach (Delegate d in Handlers(eventType))
        {
            Action<T, U> a = d as Action<T, U>;
            if (a != null) a(arg1, arg2);
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        foreach (Delegate d in Handlers(eventType))
        {
            Action<T, U, V> a = d as Action<T, U, V>;
            if (a != null) a(arg1, arg2, arg3);
        }
    }

    // 每个对象持有一个监听者, 销毁时 RemoveAllListener
    public class Listener
    {
        private List<KeyValuePair<string, Delegate>> handlers = new List<KeyValuePair<string, Delegate>>();

        /// <summary>
        /// The pair is recorded so RemoveAllListener can undo exactly these registrations.
        /// </summary>
        private void Add(string eventType, Delegate handler)
        {
            handlers.Add(new KeyValuePair<string, Delegate>(eventType, handler));
            Messenger.Add(eventType, handler);
        }

        public void AddListener(string eventType, Action handler) { Add(eventType, handler); }
        public void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
        public void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
        public void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) { Add(eventType, handler); }

        public void RemoveAllListener()
        {
            foreach (KeyValuePair<string, Delegate> kv in handlers)
                Messenger.Remove(kv.Key, kv.Value);
            handlers.Clear();
        }
    }
}
