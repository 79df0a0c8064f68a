/*
 * Shared ExceptionSimulator instances for the two accept calls, idle until enabled and preloaded
 * with socket errors; the private constructor leaves only the static fields in use.
 */
using Galsabex.Payments.Core.Testing;

using System.Net.Sockets;


namespace Galsabex.Payments.Core.Testing
{
   public sealed class Exceptions
   {
      private Exceptions ()
      {
      }

      public static ExceptionSimulator BeginAccept = new ExceptionSimulator ( new SocketException ( (int)SocketError.NoBufferSpaceAvailable ) );
      public static ExceptionSimulator EndAccept = new ExceptionSimulator ( new SocketException ( (int)SocketError.Shutdown ) );

   }
}
