// Stand-in of Silverlight for Windows Phone's System.Windows.Threading: the one UI thread's dispatcher,
// whose queue the phone (Device) runs, its DispatcherTimer, and the SynchronizationContext that brings
// WebClient's completed events back onto it and counts the downloads outstanding.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public static readonly Dispatcher Main = new Dispatcher();

        readonly Queue<Action> queue = new Queue<Action>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal readonly Stopwatch Clock = Stopwatch.StartNew();
        internal int Outstanding;

        /// <summary>
        /// Returns nothing here, unlike Silverlight, whose BeginInvoke gives back a
        /// DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (queue) queue.Enqueue(a);
            signal.Set();
        }

        /// <summary>Runs one queued action or one due timer tick; false where there was none.</summary>
        internal bool RunOne()
        {
            foreach (DispatcherTimer timer in Timers.ToArray())
                if (timer.Due <= Clock.Elapsed)
                {
                    timer.Due = Clock.Elapsed + timer.Interval;
                    global::Phone.Device.Guard(timer.RaiseTick);
                    return true;
                }
            Action next = null;
            lock (queue) if (queue.Count > 0) next = queue.Dequeue();
            if (next == null) return false;
            global::Phone.Device.Guard(next);
            return true;
        }

        internal void WaitForWork(TimeSpan timeout)
        {
            signal.WaitOne(timeout);
        }

        internal void Install()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
        }
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }

        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void OperationStarted() { Interlocked.Increment(ref dispatcher.Outstanding); }
        public override void OperationCompleted() { Interlocked.Decrement(ref dispatcher.Outstanding); }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        internal TimeSpan Due;

        public void Start()
        {
            Due = Dispatcher.Main.Clock.Elapsed + Interval;
            if (!Dispatcher.Main.Timers.Contains(this)) Dispatcher.Main.Timers.Add(this);
        }

        public void Stop() { Dispatcher.Main.Timers.Remove(this); }

        internal void RaiseTick()
        {
            if (Tick != null) Tick(this, EventArgs.Empty);
        }
    }
}
