// Stand-in for Android.OS: the main thread's queue (Looper) and its synchronization context, the
// bundle, parcels and the build version.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public static class Looper
    {
        static Thread mainThread;
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        // The calling thread becomes the main thread; awaits on it come back to it, as on Android.
        public static void PrepareMainLooper()
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
        }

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

        // Runs what is queued, and what that queues, until the queue stays empty for the given time
        // (or, when it never does, until the longest time given).
        public static void RunPending(int quietMilliseconds = 0, int longestMilliseconds = int.MaxValue)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < longestMilliseconds && queue.TryTake(out var action, quietMilliseconds)) action();
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Looper.Post(() => d(state)); }
        }
    }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public enum BuildVersionCodes { O = 26 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public enum ParcelableWriteFlags { None = 0 }

    public interface IParcelable
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    public class Parcel : Java.Lang.Object
    {
        readonly Queue<int> ints = new Queue<int>();
        public void WriteInt(int value) { ints.Enqueue(value); }
        public int ReadInt() { return ints.Dequeue(); }
    }

    // Values kept as they are: fragment arguments stay in the app's one process.
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutInt(string key, int value) { values[key] = value; }
        public int GetInt(string key) { return GetInt(key, 0); }
        public int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var value) ? (int)value : defaultValue; }
        public void PutBoolean(string key, bool value) { values[key] = value; }
        public bool GetBoolean(string key) { return values.TryGetValue(key, out var value) && (bool)value; }
        public void PutStringArrayList(string key, IList<string> value) { values[key] = new List<string>(value); }
        public IList<string> GetStringArrayList(string key) { return values.TryGetValue(key, out var value) ? (IList<string>)value : null; }
        public void PutParcelableArrayList(string key, IList<IParcelable> value) { values[key] = new List<IParcelable>(value); }
        public IList<IParcelable> GetParcelableArrayList(string key) { return values.TryGetValue(key, out var value) ? (IList<IParcelable>)value : null; }
    }
}
