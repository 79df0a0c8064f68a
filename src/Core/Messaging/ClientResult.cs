/*
 * Immutable pairing of a ClientResultType outcome with an optional response ByteArray, both fixed
 * by the constructor.
 */
using System;

namespace Galsabex.Payments.Core.Messaging
{
   public class ClientResult
   {
      public ClientResult ( ClientResultType result, ByteArray response )
      {
         this.result_ = result;
         this.response_ = response;
      }

      public ClientResultType Result
      {
         get { return result_; }
      }

      public ByteArray Response
      {
         get { return response_; }
      }

      public override string ToString ()
      {
         // A null response prints as "--" instead of a byte count; a 12-byte response ends in ",
         // 12b>".
         return String.Format ( "ClientResult<{0}, {1}b>", result_, response_ == null ? "--" : response_.Count.ToString () ); 
      }

      private ClientResultType result_ = ClientResultType.NoConnection;
      private ByteArray response_ = null;
   }
}
