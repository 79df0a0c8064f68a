/*
 * Declares asynchronous reads in a begin/end pattern: Begin starts the read with a completion
 * callback, WaitForCompletion blocks up to a timeout and reports success as a bool, and End
 * returns the data as a ByteArray.
 */
using System;

namespace Galsabex.Payments.Core
{
    public interface IAsyncOperation
    {
        bool WaitForCompletion(TimeSpan timeout);
    }

    public interface IStreamReadOperation : IAsyncOperation
    {
        /// <summary>
        /// A stream read is bounded by both a minimum and a maximum byte count, while a message
        /// read takes only a maximum.
        /// </summary>
        void Begin(int minBytes, int maxBytes, EventHandler completionHandler);

        ByteArray End();
    }

    public interface IMessageReadOperation : IAsyncOperation
    {
        void Begin(int maxBytes, EventHandler completionHandler);

        ByteArray End();
    }

    /// <summary>
    /// A unit of work to be processed.
    /// </summary>
    public delegate void TaskProcessor();
}
