/*
 * Returns an upper-case machine name: the CLIENTNAME environment variable when it is set and is
 * not CONSOLE in any case, otherwise the DNS host name, otherwise Environment.MachineName.
 */
using System;

namespace Galsabex.Payments.VTS.R100.Common.Config
{
	public abstract class ConfigUtils
	{
		public static string MachineName
		{
			get
			{
				return GetMachineName();
			}
		}
		public static string GetMachineName()
		{
			string machineName = null;
			string envVarMachineName = null;
			
			// Check the environment variable 'CLIENTNAME' first.
			try
			{
				// A failure while reading the variable is treated as if the variable were unset.
				envVarMachineName = System.Environment.GetEnvironmentVariable("CLIENTNAME");
			}
			catch
			{
			}
			if (envVarMachineName == null ||  envVarMachineName.ToUpper() == "CONSOLE".ToUpper() )
			{
				machineName = GetSimpleMachineName();
			}
			else
			{
				machineName = envVarMachineName.ToUpper();
			}
			return machineName;
		}

        private static string GetSimpleMachineName()
        {
			string machineName = null;
			try
			{
				// Dns.GetHostName() could throw an exception.
				machineName = System.Net.Dns.GetHostName();
			}
			catch
			{
				// Fallback used when the DNS host name lookup throws.
				machineName = System.Environment.MachineName;
			}
			// Name is always upper case.
			if (machineName != null)
			{
				machineName = machineName.ToUpper();
			}
			
			return machineName;
		}
	}
}
