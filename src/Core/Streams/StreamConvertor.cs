using System.IO;


namespace Galsabex.Payments.Core.Streams
{
	/// <summary>
	/// Helper class for converting a framework stream to a StreamConvertor stream
	/// </summary>
	public class StreamConvertor : StreamConvertorBase
	{
        /// <summary>
        /// The framework stream reference
        /// </summary>
        /// <param name="stream"></param>
        public StreamConvertor(System.IO.Stream stream)
        {
            // The convertor takes ownership of the stream: disposing the convertor disposes it.
            this.stream_ = stream;
        }
    }
}
