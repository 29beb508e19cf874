using System;
using System.Collections.Generic;
using Core.Net;

namespace XPackage
{
    public delegate void ReceiveCallbackDelegate(Package p);

    public abstract class SampleHandler
    {
        public abstract bool ProcessEvent(Client c, Event.Type type, int error);

        public abstract void Process(Package p);
    }

    /// <summary>
    /// A client's socket thread queues its events and packages here; Process() hands them, in
    /// order, to handler on the thread that calls it (the main thread, each frame).
    /// </summary>
    public class NIprocess
    {
        public SampleHandler handler;

        private readonly Queue<Action> pending = new Queue<Action>();

        public void PushEvent(Client c, Event.Type type, int error)
        {
            lock (pending)
                pending.Enqueue(() => handler.ProcessEvent(c, type, error));
        }

        public void PushPackage(Package p)
        {
            lock (pending)
                pending.Enqueue(() => handler.Process(p));
        }

        public void Process()
        {
            while (true)
            {
                Action next;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return;
                    next = pending.Dequeue();
                }
                next();
            }
        }
    }
}
