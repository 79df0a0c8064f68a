using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Galsabex.Payments.VTS.R100.Common.Config
{
	/// <summary>
	/// Base class for XML configuration files kept in the clients configuration location.
	/// </summary>
	public abstract class ConfigFileBase
	{
		/// <summary>
		/// File layout is &lt;configName&gt;&lt;version/&gt;&lt;config&gt;derived
		/// settings&lt;/config&gt;&lt;/configName&gt;.
		/// </summary>
		private const string XmlVersion = "version";
		private const string XmlConfig = "config";

		private string configName_;
		private Version version_;
		private Version loadedVersion_ = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="configName">Configuration name, used as the root element and file name</param>
		/// <param name="version">Version of the configuration format</param>
		protected ConfigFileBase(string configName, Version version)
		{
			configName_ = configName;
			version_ = version;
		}

		/// <summary>
		/// Version of the configuration format
		/// </summary>
		public Version Version
		{
			get
			{
				return version_;
			}
		}

		/// <summary>
		/// Version read from the loaded configuration file
		/// </summary>
		public Version LoadedVersion
		{
			get
			{
				return loadedVersion_;
			}
		}

		/// <summary>
		/// Returns the full path of the configuration file
		/// </summary>
		/// <param name="configName">Configuration name</param>
		/// <param name="applicationName">Application name</param>
		/// <returns>Path to the configuration file</returns>
		public static string GetClientsConfigFilePath(string configName, string applicationName)
		{
			string configPath = GetClientsConfigPath(applicationName);
			// Example: config "PIP-N" gives "PIP-N.config.xml.txt" inside the application's client
			// folder.
			return Path.Combine(configPath, string.Format("{0}.config.xml.txt", configName));
		}

		/// <summary>
		/// Returns the configuration directory for the application on this machine
		/// </summary>
		/// <param name="applicationName">Application name, "Default" when none is given</param>
		/// <returns>Path to the configuration directory</returns>
		public static string GetClientsConfigPath(string applicationName)
		{
			// Null, empty or blank names all share the "Default" folder.
			if (applicationName == null || applicationName.Trim().Length <= 0)
			{
				applicationName = "Default";
			}
			// This overload creates the folder if it is missing, so merely asking for the path can
			// create directories.
			return ComponentLocator.GetClientConfigurationLocation(ConfigUtils.MachineName, applicationName);
		}

		/// <summary>
		/// Finds a child node by name
		/// </summary>
		/// <param name="node">Parent node</param>
		/// <param name="name">Node name</param>
		/// <returns>The node found, or null</returns>
		public static XmlNode FindNode(XmlNode node, string name)
		{
			return node.SelectSingleNode(name);
		}

		/// <summary>
		/// Writes the configuration to the application's configuration file
		/// </summary>
		/// <param name="applicationName">Application name</param>
		public void ToXml(string applicationName)
		{
			string configPathName = GetClientsConfigFilePath(configName_, applicationName);
			string directory = Path.GetDirectoryName(configPathName);
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			// The file is overwritten in place; an exception while writing leaves a truncated file
			// behind.
			XmlTextWriter writer = new XmlTextWriter(configPathName, Encoding.UTF8);
			try
			{
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 4;
				ToXml(writer);
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}
		}

		/// <summary>
		/// Writes the configuration in XML format
		/// </summary>
		/// <param name="writer">Given writer</param>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement(configName_);
			// Always writes the current format version, not the version that was loaded.
			writer.WriteElementString(XmlVersion, Convert.ToString(this.Version));
			writer.WriteStartElement(XmlConfig);
			ToXmlInternal(writer);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the configuration from the given root node
		/// </summary>
		/// <param name="node">Root node</param>
		protected void FromXml(XmlNode node)
		{
			XmlNode versionNode = FindNode(node, XmlVersion);
			// Throws if the file has no version element; the value must be in a form
			// System.Version accepts, such as "1.0".
			loadedVersion_ = new Version(versionNode.InnerText);

			XmlNode configNode = FindNode(node, XmlConfig);
			// A missing config element passes null on to the derived reader.
			FromXmlInternal(configNode);
		}

		/// <summary>
		/// Writes the derived class settings
		/// </summary>
		/// <param name="writer">Given writer</param>
		protected virtual void ToXmlInternal(XmlWriter writer)
		{
		}

		/// <summary>
		/// Reads the derived class settings
		/// </summary>
		/// <param name="node">Given node</param>
		protected virtual void FromXmlInternal(XmlNode node)
		{
		}
	}
}
