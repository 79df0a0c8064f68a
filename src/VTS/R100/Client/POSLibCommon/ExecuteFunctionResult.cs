using System.Collections.Specialized;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
	/// <summary>
	/// This class is used to return data from the Library.  In nearly all cases, the only member
	/// that is used is the RequestResult member.  The only exception is with the Suspend and Resume
	/// system messages.
	/// </summary>
	public class ExecuteFunctionResult
	{
		public int MessageHandle = -1;
		/// <summary>
		/// Starts as GeneralFailure, so a result returned without being filled in reports failure.
		/// </summary>
		public RequestResult RequestResult = Galsabex.Payments.VTS.R100.Client.POSLibCommon.RequestResult.GeneralFailure;
		public NameValueCollection ReturnValues = null;
	}
}
