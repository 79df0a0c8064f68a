using System.Collections.Specialized;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon.Internal
{
    /// <summary>
    /// Processes an incoming dialog request.
    /// </summary>
    internal delegate void DialogProcessDelegate(object request);

    /// <summary>
    /// A function executed internally by the library.
    /// </summary>
    internal delegate ExecuteFunctionResult InternalFunctionDelegate(NameValueCollection args);
}
