/*
 * Converts a POS text alignment to the top-row WinForms ContentAlignment used for prompt labels.
 */
using System.Drawing;

using POSTypes = Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms
{
   internal abstract class FormUtilities
   {
      public static ContentAlignment ConvertAlignment ( POSTypes.TextAlignment alignment )
      {
         ContentAlignment lTextAlignment;

         // Matches on the enum member's name rather than its value, so any other or renamed member
         // falls back to TopCenter.
         switch ( alignment.ToString () )
         {
            case "AlignLeft":
               lTextAlignment = ContentAlignment.TopLeft;
               break;

            case "AlignCenter":
               lTextAlignment = ContentAlignment.TopCenter;
               break;

            case "AlignRight":
               lTextAlignment = ContentAlignment.TopRight;
               break;

            default:
               lTextAlignment = ContentAlignment.TopCenter;
               break;
         }

			return lTextAlignment;
		}
   }
}
