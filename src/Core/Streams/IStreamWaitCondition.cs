using System;

namespace Galsabex.Payments.Core.Streams
{
    /// <summary>
    /// Minimum byte counts for IStream.BeginRead.
    /// </summary>
    public sealed class IStreamWaitCondition
    {
        /// <summary>
        /// Complete as soon as some data has arrived, as System.IO.Stream.Read does.
        /// </summary>
        public const int WaitForSize = 1;

        private IStreamWaitCondition()
        {
        }
    }
}
