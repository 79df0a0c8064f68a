/*
 * Declares a disposable byte stream with reads and writes bounded by a timeout, asynchronous reads
 * that return an operation object, and access to a framework Stream; a modifier is itself such a
 * stream, layered over another one attached to it.
 */
using System;
using System.IO;

namespace Galsabex.Payments.Core.Streams
{
    public interface IStream : IDisposable
    {
        IStreamReadOperation BeginRead(int minBytes, int maxBytes, EventHandler readCompleteHandler);

        IStreamReadOperation BeginRead(int bytes, EventHandler readCompleteHandler);

        ByteArray Read(int count, TimeSpan timeout);

        int Read(ByteArray buffer, int index, int count, TimeSpan timeout);

        int Read(ByteArray buffer, int index, int minCount, int maxCount, TimeSpan timeout);

        int Write(ByteArray buffer, TimeSpan timeout);

        int Write(ByteArray buffer, int index, int count, TimeSpan timeout);

        Stream GetFrameworkStream();
    }

    public interface IStreamModifier : IStream, IDisposable
    {
        void AttachModifiedStream(IStream stream);
    }
}
