using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text;
using System.IO;

namespace Galsabex.Payments.Core.DeviceIndependent
{
	/// <summary>
	/// Utility class that has an assortment of useful functions
	/// </summary>
	public class WindowsOSTools
	{
		/// <summary>
		/// Will show a window that are hidden or minimized
		/// </summary>
		private enum ShowWindow : int
		{
			/// <summary>
			/// SW_RESTORE value as used by ShowWindowAsync.
			/// </summary>
			SW_RESTORE = 9
		}

		/// <summary>
		/// DLL Import for ShowWindowAsync api call
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="swCommand"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		private static extern int ShowWindowAsync(IntPtr hWnd, ShowWindow swCommand);

		/// <summary>
		/// DLL Import for IsIconic api call
		/// </summary>
		/// <param name="hWnd"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);

		/// <summary>
		/// DLL Import for SetForegroundWindow api call
		/// </summary>
		/// <param name="hWnd"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// DLL Import for GetDiskFreeSpaceEx  api call
		/// </summary>
		/// <param name="directoryName"></param>
		/// <param name="freeBytesAvailable"></param>
		/// <param name="totalNumberOfBytes"></param>
		/// <param name="totalNumberOfFreeBytes"></param>
		/// <returns></returns>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool GetDiskFreeSpaceEx(String directoryName, 
																									out UInt64 freeBytesAvailable, 
																									out UInt64 totalNumberOfBytes,
																									out UInt64 totalNumberOfFreeBytes);

		#region Public Static Methods

		/// <summary>
		/// Verifies if for example a local MS Access database is started via a network URI e.g. 
		/// \\my_pc\my_folder\my_database
		/// </summary>
		/// <returns></returns>
		public static bool IsStartedFromNetworkLocation()
		{
			bool notSupported = false;
			try
			{
				// If this call throws, the method reports a network start; no other check is made.
				AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
			}				
			catch
			{
				//This is raised if invoked from a UNC share
				notSupported = true;
			}

			return notSupported;
		}

		/// <summary>
		/// Gets if the current credentials has a specific role
		/// </summary>
		/// <param name="role"></param>
		/// <returns></returns>
		public static bool IsInRole(WindowsBuiltInRole role)
		{
			bool permission;
			try
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				if (identity != null)
				{
					WindowsPrincipal principal = new WindowsPrincipal(identity);
					// Any failure, including having no identity, counts as not in the role.
					permission = principal.IsInRole(role);				
				}
				else
				{
					permission = false;
				}

			}
			catch
			{
				permission = false;
			}
			return permission;
		}


		/// <summary>
		/// Activates, restores the window of a external process so that it is visible.  Also brings it to the front
		/// </summary>
		/// <param name="hWnd"></param>
		/// <returns></returns>
		public static bool ActivateAndRestoreWindow(IntPtr hWnd)
		{
			if (WindowsOSTools.IsIconic(hWnd))
			{
				// The window is restored only when minimised, then brought to the front in every
				// case.
				WindowsOSTools.ShowWindowAsync(hWnd, ShowWindow.SW_RESTORE);
			}

			return WindowsOSTools.SetForegroundWindow(hWnd);
		}

		/// <summary>
		/// Gets the disk free space upto UInt64 bits
		/// </summary>
		/// <param name="directoryName"></param>
		/// <param name="freeBytesAvailable"></param>
		/// <param name="totalNumberOfBytes"></param>
		/// <param name="totalNumberOfFreeBytes"></param>
		/// <returns></returns>
		public static bool GetDiskFreeSpaceDetails(string directoryName, 
																							 out UInt64 freeBytesAvailable, 
																							 out UInt64 totalNumberOfBytes,
																							 out UInt64 totalNumberOfFreeBytes)
		{
			// Returns false on failure; the Win32 error is kept because SetLastError is set.
			return GetDiskFreeSpaceEx(directoryName, 
				                        out freeBytesAvailable, 
		                                    out totalNumberOfBytes, 
		                                    out totalNumberOfFreeBytes);
		}

		/// <summary>
		/// Check if the OS is supported and return the OSVersion
		/// </summary>
		/// <param name="osVersion"></param>
		/// <returns>true if supported</returns>
		public static bool IsSupportedOS(out string osVersion)
		{
			bool supportedOS = false;

			OperatingSystem os = System.Environment.OSVersion;

			osVersion = os.ToString();

			if (os.Platform == PlatformID.Win32NT)
			{
				// Windows XP == 5.1 (because of major Win32 change in Windows 2000). Let's accept sp3.i here as well.
				supportedOS = (os.Version.Major >= 5);
			}

			return supportedOS;
		}

		/// <summary>
		/// Check if the service pack is a all right
		/// </summary>
		/// <returns>false if the OS version and service pack are in the unsupported list</returns>
		public static bool IsSupportedServicePack()
		{
			StringCollection unsupportedServicePacks = new StringCollection();
			unsupportedServicePacks.AddRange(new string[] { 
																												"5.0 ",
																												"5.0 Service Pack 1", 
																												"5.0 Service Pack 2", 
																												"5.0 Service Pack 3", 
																												"5.1 ", 
																												"5.1 Service Pack 1", 
																												"5.2 ", 
																												"5.2 Service Pack 1",
																												"6.0 "});


			OperatingSystem os = System.Environment.OSVersion;
			// Builds a key such as "5.1 Service Pack 2". With no service pack the ServicePack
			// string is empty, which leaves the trailing space seen in entries like "5.1 ".
			string servicePackString = string.Format("{0}.{1} {2}", os.Version.Major, os.Version.Minor, os.ServicePack);

			return !unsupportedServicePacks.Contains(servicePackString);
		}

		/// <summary>
		/// Use this function to lookup the version of SP2.2
		/// </summary>
		/// <returns></returns>
		public static bool DoesServicePackRequireHotfix()
		{
			// When using a VM (Virtual PC), the version of SP2.2 might vary so ask also if a specific hotfix is installed
			// (or basically if the version of a specific file can be found?)
			// Like http://www.microsoft.com/technet/security/Bulletin/MS05-027.mspx 

			StringCollection unsupportedServicePacks = new StringCollection();
			unsupportedServicePacks.AddRange(new string[] { "5.1 Service Pack 2"});


			OperatingSystem os = System.Environment.OSVersion;
			string servicePackString = string.Format("{0}.{1} {2}", os.Version.Major, os.Version.Minor, os.ServicePack);

			bool spRequiresHotfix = unsupportedServicePacks.Contains(servicePackString);

			if (spRequiresHotfix)
			{
				// Only this one file is checked; if it is missing, the hotfix is still reported as
				// required.
				string hotfixDllFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + @"\sxs.dll";

				if (File.Exists(hotfixDllFileName))
				{
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(hotfixDllFileName);

					// As described in http://www.microsoft.com/technet/security/Bulletin/MS05-027.mspx we first of all have to demand the version to be
					// 5.1.2600.3189
					if (versionInfo.FileMajorPart == 5 && versionInfo.FileMinorPart == 1 && versionInfo.FileBuildPart == 2600)
					{
						// And then demand our beta version to be atleast in version
						spRequiresHotfix = versionInfo.FilePrivatePart < 3295;
					}
				}
			}

			return spRequiresHotfix;
		}

		/// <summary>
		/// Checks whether the current process runs as 32-bit
		/// </summary>
		/// <returns></returns>
		public static bool Is32bitOS
		{
			get { 
				// This shows whether the process is 32-bit, not the OS: a 32-bit process on a
				// 64-bit OS also returns true.
				return (IntPtr.Size == 4);
			}
		}

		/// <summary>
		/// Checks whether the current process runs as 64-bit
		/// </summary>
		/// <returns></returns>
		public static bool Is64bitOS
		{
			get 
			{
				return (IntPtr.Size == 8);
			}
		}

		#endregion Public Static Methods

		#region Public Static Properties

		/// <summary>
		/// Gets the MAC address for the current PC instance i.e. the first adapter 
		/// on the PC.  If there are no adapters then null is returned
		/// </summary>
		public static byte[] MACAddress
		{
			get
			{
				byte[] mac = null;
				
				if (HasNetworkInterface) 
				{
					NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
					// Uses whichever adapter is listed first; that can be a loopback or virtual
					// adapter with empty address bytes.
					mac = networkInterfaces[0].GetPhysicalAddress().GetAddressBytes();
				}

				return mac;
			}
		}

		/// <summary>
		/// Gets the MAC address of the PC instance (if available) as a string.  If not available
		/// (i.e. because the PC does not have network interface, the null will be returned)
		/// </summary>
		public static string MACAddressAsString
		{
			get 
			{
				string mac = null;

				byte[] macBytes = MACAddress;

				if (macBytes != null)
				{
					StringBuilder builder = new StringBuilder();

					for (int i = 0; i < macBytes.Length; i++)	
					{
						builder.Append(macBytes[i].ToString("X2"));
						if (i != macBytes.Length - 1) 
						{
							builder.Append("-");
						}
					}

					// Formats as "00-1A-..." style text, with null when there are no bytes.
					mac = builder.Length>0 ? builder.ToString() : null;
				}

				return mac;
			}
		}

		/// <summary>
		/// Returns a boolean of whether the PC instance has a network interface
		/// </summary>
		public static bool HasNetworkInterface
		{
			get
			{
				bool networkAdapterPresent;

				try
				{
					NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

					if (networkInterfaces.Length > 0)
					{
						networkAdapterPresent = true;
					}
					else
					{
						networkAdapterPresent = false;
					}
				}
				catch
				{
					networkAdapterPresent = false;
				}

				return networkAdapterPresent;
			}
		}

#endregion Public Static Properties
	}
}
