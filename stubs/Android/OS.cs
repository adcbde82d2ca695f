// Stand-in for Android.OS: the main thread's queue (Looper).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public static class Looper
    {
        static Thread mainThread;
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static void PrepareMainLooper() { mainThread = Thread.CurrentThread; }

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        public static void Post(Action action) { queue.Add(action); }

        // Runs queued work on the main thread until the condition holds or the time is up.
        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                var left = timeout - clock.Elapsed;
                if (left <= TimeSpan.Zero) return false;
                if (queue.TryTake(out var action, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20))) action();
            }
            return true;
        }

        // Runs what is queued now, and what that queues, until the queue stays empty for a moment.
        public static void RunPending(int quietMilliseconds = 0)
        {
            while (queue.TryTake(out var action, quietMilliseconds)) action();
        }
    }
}
