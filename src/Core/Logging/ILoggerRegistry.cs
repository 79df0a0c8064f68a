namespace Galsabex.Payments.Core.Logging
{
    /// <summary>
    /// Registry of server socket loggers.
    /// </summary>
    internal interface ILoggerRegistry
    {
        /// <summary>
        /// Registers a logger with the registry; Remove is the matching call.
        /// </summary>
        void Add(ServerSocketLogger logger);

        void Remove(ServerSocketLogger logger);
    }
}
