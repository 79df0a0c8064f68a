/*
 * Holds the VMP message format codes as unsigned constants grouped by message family. Within each
 * family the Unspecified code ends in three zero hex digits, and the versioned codes share its
 * leading digits.
 */
using System;

namespace Galsabex.Payments.Core.Messaging.VMP
{
	/// <summary>
	/// Summary description for VMPFormat.
	/// </summary>
	public abstract class VMPFormat
	{
		/// <summary>
		/// The constructor is protected and the class is abstract, so the type is never
		/// instantiated and is used only for its constants.
		/// </summary>
		protected VMPFormat()
		{
		}

        /// <summary>
        /// A generated capture message.
        /// </summary>
        public const uint CAPv1 = 0x510000;
		
		public const uint TXPlus_Unspecified = 0x800000;
		public const uint TXPlus_v344        = 0x800344;

		public const uint ETSL_Unspecified   = 0x900000;
		public const uint ETSL_v505          = 0x900505;
		public const uint ETSL_v510          = 0x900510;
		public const uint ETSL_v520          = 0x900520;
        public const uint ETSL_v600          = 0x900600;
		
		public const uint Westpac_Unspecified = 0xA00000;
        /// <summary>
        /// Any reference to this code raises an obsolete warning that points to Westpac_v160d.
        /// </summary>
        [System.Obsolete("Use Westpac_v160d instead!")]
        public const uint Westpac_v140        = 0xA00140;
		public const uint Westpac_v160d       = 0xA0160D;


        public const uint ANZ_Unspecified = 0xB00000;
        public const uint ANZ_v450 = 0xB00450;

        public const uint StGeorge_Unspecified = 0xC00000;
        public const uint StGeorge_v112 = 0xC00112;
	}
}
