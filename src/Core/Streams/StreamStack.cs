/*
 * Layers stream modifiers over one base stream and sends every read and write to the top layer.
 * PushModifier attaches a modifier to the current top and then makes it the top, so each layer
 * wraps the one pushed before it. Disposing the stack disposes every layer it holds.
 */
using System;
using System.Collections.Generic;

namespace Galsabex.Payments.Core.Streams
{
    public class StreamStack : StreamBase
    {
        public StreamStack(IStream initialStream)
        {
            topStream_ = initialStream;
            streams_.Add(topStream_);
        }

        public StreamStack(System.IO.Stream initialStream)
        {
            try
            {
                topStream_ = new StreamConvertor(initialStream);
                streams_.Add(topStream_);
            }
            catch
            {
                // The base constructor already counted this object; since it will never be
                // disposed, the count is undone before rethrowing.
                HandleConstructorException();
                throw;
            }
        }

        public override IStreamReadOperation BeginRead(int minBytes, int maxBytes, EventHandler readCompleteHandler)
        {
            lock (lockObject_)
            {
                ThrowOnDisposed();

                return topStream_.BeginRead(minBytes, maxBytes, readCompleteHandler);
            }
        }

        public override int Read(ByteArray buffer, int index, int minCount, int maxCount, TimeSpan timeout)
        {
            ThrowOnDisposed();

            return topStream_.Read(buffer, index, minCount, maxCount, timeout);
        }

        public override int Write(ByteArray buffer, int index, int count, TimeSpan timeout)
        {
            ThrowOnDisposed();

            return topStream_.Write(buffer, index, count, timeout);
        }

        public void PushModifier(IStreamModifier modifier)
        {
            ThrowOnDisposed();

            lock (lockObject_)
            {
                // Attached before it becomes the top, so the new top already wraps the old one.
                modifier.AttachModifiedStream(topStream_);
                streams_.Add(modifier);
                topStream_ = modifier;
            }
        }

        protected override void OnDispose()
        {
            topStream_ = null;

            // Disposes in push order, base stream first; a layer that throws is logged and the
            // rest are still disposed.
            foreach (IStream stream in streams_)
            {
                try
                {
                    stream.Dispose();
                }
                catch (Exception e)
                {
                    log_.LogDebug("Failed to dispose of stream - {0}", e.Message);
                }
            }

            streams_.Clear();
        }

        private List<IStream> streams_ = new List<IStream>();
        private IStream topStream_ = null;
        private Galsabex.Payments.Core.Logging.Logger log_ = new Galsabex.Payments.Core.Logging.Logger();
    }
}
