/*
 * Holds the three beep settings of a POS dialog as plain properties, with no checks on the values
 * set.
 */
using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// How a POS dialog beeps: NumBeeps beeps, BeepInterval apart, after InitialWait.
	/// </summary>
	public class BeepInfo
	{
		/// <summary>
		/// A 2-second wait with three beeps a second apart gives [Wait='00:00:02', Count='3',
		/// Interval='00:00:01'].
		/// </summary>
		public override string ToString()
		{
			return string.Format("[Wait='{0}', Count='{1}', Interval='{2}']", initialWait_, numBeeps_, beepInterval_);
		}

		public TimeSpan InitialWait
		{
			get { return initialWait_; }
			set { initialWait_=value; }
		}

		public int NumBeeps
		{
			get { return numBeeps_; }
			set { numBeeps_=value; }
		}

		public TimeSpan BeepInterval
		{
			get { return beepInterval_; }
			set { beepInterval_=value; }
		}

		/// <summary>
		/// All three start at zero, so a new BeepInfo describes no beeps.
		/// </summary>
		private TimeSpan initialWait_=TimeSpan.Zero;
		private int numBeeps_=0;
		private TimeSpan beepInterval_=TimeSpan.Zero;
	}
}
