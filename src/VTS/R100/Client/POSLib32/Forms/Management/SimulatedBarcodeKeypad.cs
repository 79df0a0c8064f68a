using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
}
