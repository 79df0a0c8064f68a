/*
 * Adapts the shared terminal session base to this client, passing the endpoint and task pool
 * through unchanged.
 */
using System.Net;

using Galsabex.Payments.Core;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
	internal class TerminalSession : Galsabex.Payments.VTS.R100.Client.POSLibCommon.Internal.TerminalSessionBase
	{
		public TerminalSession(IPEndPoint endPoint, TaskPoolCE taskPool)
			: base(endPoint, taskPool)
		{
		}
	}
}
