/*
 * Keeps a per-type tally of live instances and makes disposal run once. The constructor adds one
 * to a shared table keyed by runtime type. Dispose, under the instance lock, marks the object,
 * runs the derived OnDispose, counts any exception it throws, then subtracts one. Constructors
 * that throw call HandleConstructorException to undo their count.
 */
using System;
using System.Collections.Generic;
using Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core
{
    /// <summary>
    /// Provides IDisposable base implementation and common counting/logging utilities.
    /// </summary>
    /// <remarks>
    /// Virtual OnDispose() method is called if Dispose() has not been previousl called.
    /// </remarks>
    public abstract class DisposableObject : IDisposable
    {
        /// <summary>
        /// Keyed by runtime type, so each concrete subclass has its own entry, added at 0 on first
        /// use.
        /// </summary>
        public DisposableObject()
        {
            lock (counts_)
            {
                Type type = this.GetType();

                if (!counts_.ContainsKey(type))
                    counts_.Add(type, 0);

                counts_[type]++;
            }
        }

        public void Dispose()
        {
            lock (lockObject_)
            {
                Type type = this.GetType();

                if (!disposed_)
                {
                    // Set before OnDispose so that an OnDispose which throws still leaves the
                    // object disposed and is not run again.
                    disposed_ = true;

                    try
                    {
                        OnDispose();
                    }
                    catch
                    {
                        // The exception is swallowed, and the count below is still decremented.
                        System.Threading.Interlocked.Increment(ref failedDisposeCount_);
                    }

                    lock (counts_)
                    {
                        // If ResetCounts cleared the table while this object lived, the entry is
                        // recreated at 0 and goes to -1.
                        if (!counts_.ContainsKey(type))
                            counts_.Add(type, 0);

                        counts_[type]--;
                    }
                }
                else
                {
                    logger_.LogDebug("Attempt to dispose object more than once. Class='{0}'", type.Name);
                }
            }
        }

        public bool Disposed
        {
            get 
            { 
                lock (lockObject_)
                {
                    return disposed_;
                }
            }
        }

        public static void ResetCounts()
        {
            lock (counts_)
            {
                failedDisposeCount_ = 0;
                counts_.Clear();
            }
        }

        public static int ActiveCount
        {
            get
            {
                // Sums all entries, e.g. 3 live of one type and 2 of another gives 5.
                int activeCount = 0;

                lock (counts_)
                {
                    foreach (Type key in counts_.Keys)
                        activeCount += (int)counts_[key];
                }

                return activeCount;
            }
        }

        public static int FailedDisposeCount
        {
            get
            {
                return failedDisposeCount_;
            }
        }

        public static void WriteCounts(System.IO.TextWriter writer)
        {
            lock(counts_)
            {
                foreach (Type key in counts_.Keys)
                {
                    // Entries stay after falling to 0, so such types still print, e.g. "ACTIVE: 0
                    // x Ns.Type".
                    writer.WriteLine("ACTIVE: {0} x {1}", counts_[key], key.FullName);
                }
            }
        }

        protected abstract void OnDispose();

        protected void ThrowOnDisposed()
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().Name);
        }

        /// <summary>
        /// The base constructor already counted this object, which will never be disposed, so one
        /// is taken off.
        /// </summary>
        protected void HandleConstructorException()
        {
            lock (counts_)
            {
                Type type = this.GetType();

                if (!counts_.ContainsKey(type))
                    counts_.Add(type, 0);

                counts_[type]--;
            }
        }

        protected object lockObject_ = new object();

        private static Dictionary<Type,long> counts_ = new Dictionary<Type, long>();
        private static int failedDisposeCount_ = 0;
        private static SimpleLogger logger_ = new SimpleLogger("DisposableObject");
        private bool disposed_ = false;
    }
}
