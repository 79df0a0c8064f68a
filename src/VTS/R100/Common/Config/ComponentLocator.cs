using System;
using System.ComponentModel;
using System.IO;

using Galsabex.Payments.Core;

namespace Galsabex.Payments.VTS.R100.Common.Config
{
	/// <summary>
	/// Builds every product folder as &lt;CommonApplicationData&gt;\BrideLin\&lt;folders...&gt;;
	/// the private constructor leaves the class usable only through its static members.
	/// </summary>
	public abstract class ComponentLocator
	{
		private ComponentLocator()
		{
		}

		/// <summary>
		/// The base name of the BrideLin Product.
		/// </summary>
		public const string BaseName = "BrideLin";

		#region Private Helper Data

		static private readonly char[] InvalidPathChars = {
																'*',
																'?',
																'|',
																'\"',
																':'
															  };

		/// <summary>
		/// Each path segment must be a single folder name, so separators and '.' are rejected here
		/// to keep a segment from climbing out of or splitting the product folder.
		/// </summary>
		static private readonly char[] SpecialFolderChars = {
																'\\',
																'/',
																':',
																'.',
																'*',
																'?',
																'|',
																'\"'
															  };

		#endregion

		#region Configuration Paths

		/* ****************************************
		 *  Component Paths
		 * ****************************************/
		
		/// <summary>
		/// Returns application base directory, ensuring directory exists
		/// </summary>
		/// <param name="componentName">Componentname</param>
		/// <param name="ensureDirectoryExists">Creates directory if does not already exist</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetConfigurationLocation(string componentName, bool ensureDirectoryExists)
		{
			return GetLocation(ensureDirectoryExists, componentName);
		}

		/// <summary>
		/// Returns application base directory
		/// </summary>
		/// <param name="componentName">Componentname</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetConfigurationLocation(string componentName)
		{
			return GetLocation(true, componentName);
		}

		/// <summary>
		/// Returns application log directory
		/// </summary>
		/// <param name="componentName">Componentname</param>
		/// <param name="ensureDirectoryExists">Creates directory if does not already exist</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetLogLocation(string componentName, bool ensureDirectoryExists)
		{
			return GetLocation(ensureDirectoryExists, componentName, "Logs");
		}

		/// <summary>
		/// Returns application log directory
		/// </summary>
		/// <param name="componentName">Componentname</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetLogLocation(string componentName)
		{
			return GetLocation(true, componentName, "Logs");
		}

		/// <summary>
		/// Returns application log directory based on the admin URL
		/// </summary>
		/// <param name="adminURL">Admin URL</param>
		/// <param name="componentName">Component name</param>
		/// <param name="ensureDirectoryExists">Creates directory if does not already exist</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetAdminLogLocation(string adminURL, string componentName, bool ensureDirectoryExists)
		{
			// Since the system.uri.fullhost does not work with spaces in the appbase set -
			// perform more extensive replacement
			return GetLocation(ensureDirectoryExists, 
				componentName, 
				adminURL.Replace(':', '_').Replace('/', '_').Replace('.', '_'), 
				"Logs");
		}

		/// <summary>
		/// Returns application base directory
		/// </summary>
		/// <param name="adminURL">Component name</param>
		/// <param name="componentName">Component name</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetAdminLogLocation(string adminURL, string componentName)
		{
			return GetAdminLogLocation(adminURL, componentName, true);
		}

		/// <summary>
		/// Returns location of client configuration
		/// </summary>
		/// <param name="machineName">Machine name</param>
		/// <param name="componentName">Component name</param>
		/// <param name="ensureDirectoryExists">Ensures that the driectory exists</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetClientConfigurationLocation(string machineName, string componentName, bool ensureDirectoryExists)
		{
			// Example: machine "TILL1", component "Default" gives
			// ...\BrideLin\Clients\TILL1\Default.
			return GetLocation(ensureDirectoryExists, 
				"Clients", 
				machineName, 
				componentName);
		}

		/// <summary>
		/// Returns location of client configuration
		/// </summary>
		/// <param name="machineName">Machine name</param>
		/// <param name="componentName">Component name</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetClientConfigurationLocation(string machineName, string componentName)
		{
			return GetLocation(true, 
				"Clients", 
				machineName, 
				componentName);
		}

		/// <summary>
		/// Returns report location
		/// </summary>
		/// <param name="componentName">Component name</param>
		/// <param name="ensureDirectoryExists">Ensures that the driectory exists</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetReportLocation(string componentName, bool ensureDirectoryExists)
		{
			// Format is BrideLin\<componentName>\Reports - e.g. BrideLin\VTS|Commerce|...\Reports
			return GetLocation(ensureDirectoryExists, componentName, "Reports");
		}

		/// <summary>
		/// Returns report location
		/// </summary>
		/// <param name="componentName">Component name</param>
		/// <returns>Path to the configuration location</returns>
		static public string GetReportLocation(string componentName)
		{
			return GetLocation(true, componentName, "Reports");
		}

		/// <summary>
		/// Get the application data folder location
		/// </summary>
		/// <returns>The path to the common application data folder</returns>
		static public string GetCommonApplicationDataFolder()
		{
			// CommonApplicationData is shared by all users of the machine, so every user of a till
			// reads and writes the same client configuration.
			string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			if (path == null || path.Length == 0)
			{
				throw new ApplicationException("Cannot retrieve common application data location");
			}
			return path;
		}

		/// <summary>
		/// Returns the application specific directory path within the Local Application Data or Documents and Settings directory.
		/// </summary>
		/// <returns>The path to the directory contaning the calling application configuration files. </returns>
		static private string GetLocation(bool ensureDirectoryExists, params string[] folders)
		{
			if (folders == null)
			{
				throw new ArgumentNullException("folders");
			}

			// All segments are checked before any path is built or directory created, so one bad
			// segment leaves the disk untouched.
			foreach (string folder in folders)
			{
				if (folder == null)
				{
					throw new ArgumentException("a folder is a null", "folders");
				}
				// An empty segment would be dropped silently by Path.Combine and shift the folder
				// layout, so it is refused.
				if (folder.Trim().Length == 0)
				{
					throw new ArgumentException("a folder is empty", "folders");
				}
				if (folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				{
					throw new ArgumentException("a folder contains invalid path characters", "folders");
				}
				if (folder.IndexOfAny(SpecialFolderChars) >= 0)
				{
					throw new ArgumentException("a folder contains path delimiters", "folders");
				}
			}

			string path = Path.Combine(GetCommonApplicationDataFolder(), BaseName);
			foreach (string folder in folders)
			{
				path = Path.Combine(path, folder);
			}
			
			if (ensureDirectoryExists)
			{
				if (!Directory.Exists(path))
				{
					// CreateDirectory also makes any missing parent folders, and does nothing if
					// another process created the path in the meantime.
					Directory.CreateDirectory(path);
				}
			}

			return path;
		}

		#endregion
	}
}
