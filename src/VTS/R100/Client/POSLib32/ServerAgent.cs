using System;
using System.IO;
using System.Net;
using System.Xml;
using Galsabex.Payments.Core;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
  /// <summary>
  /// Provides a factory that initialises and produces a POSLib <see cref="ITerminalSession"/>.
  /// </summary>
  public sealed class ServerAgent : ServerAgentBase
  {
    private static CreateSessionHandler createSessionHandler_;
    private static bool managerInitialised_ = false;
    private static bool printerInitialised_ = false;
    private static TaskPoolCE threadPool_ = null;
    private static ServerAgentConfig config_ = new ServerAgentConfig();

    private ServerAgent()
    {
    }

    #region Initialisation.

    /// <summary>
    /// Initialises an application by reading the applicationname or if missing default config.xml.
    /// Both files have to be located in the same workingfolder as the application (Application.StartupPath).
    /// </summary>
    /// <param name="applicationName">The name of the application file whose extension is removed prior 
    /// to reading configuration file. Should accord to your business rules.</param>
    /// <param name="printer">The printer implementation to use or null to use the default.</param>
    public static void Initialise(string applicationName, IPrinter printer)
    {
      Initialise(applicationName, printer, false, ConfigurationDefaults.None);
    }

    /// <summary>
    /// Initialises an application by reading the applicationname or if missing default config.xml.
    /// Both files have to be located in the same workingfolder as the application (Application.StartupPath).
    /// </summary>
    /// <param name="applicationName">The name of the application file whose extension is removed prior 
    /// to reading configuration file. Should accord to your business rules.</param>
    /// <param name="printer">The printer implementation to use or null to use the default.</param>
    public static void Initialise(string applicationName, IPrinter printer, bool reconfigure)
    {
      Initialise(applicationName, printer, reconfigure, ConfigurationDefaults.None);
    }



    /// <summary>
    /// Initialises an application by reading the applicationname or if missing default config.xml.
    /// Both files have to be located in the same workingfolder as the application (Application.StartupPath).
    /// </summary>
    /// <param name="applicationName">The name of the application file whose extension is removed prior 
    /// to reading configuration file. Should accord to your business rules.</param>
    /// <param name="printer">The printer implementation to use or null to use the default.</param>
    /// <param name="defaults">Use local defaults.</param>
    public static void Initialise(string applicationName, IPrinter printer, bool reconfigure, ConfigurationDefaults defaults)
    {
      // Initialisation is allowed only when all three of the manager flag, the printer flag and
      // the pool are unset; after Finalise they are all cleared, so the agent can be initialised
      // again.
      if (!managerInitialised_ && !printerInitialised_ && (threadPool_ == null))
      {
        bool configure = reconfigure;
        try
        {
          // This overwrites config_ even when it throws, so the previous object stays and is then
          // patched below; a failed load therefore forces configuration whatever the reconfigure
          // argument says.
          config_ = new ServerAgentConfig(applicationName);
        }
        catch
        {
          configure = true;
        }
        if (configure)
        {
          if (config_ == null)
          {
            config_ = new ServerAgentConfig();
          }
          // This is recorded only when the wizard path runs; a config loaded from file keeps
          // whatever value it was saved with.
          config_.PrinterPOSControlled = (printer != null);
          config_.DialogScalingFactor = 1.5;

          if (defaults != ConfigurationDefaults.NoConfiguration)
          {
            // Autoconfigure the client
            config_ = ServerAgentAutoConfigWizard.Execute(config_, defaults);
            // A null result from the wizard is treated as the user or wizard abandoning setup, and
            // nothing is saved or initialised.
            if (config_ == null)
            {
              // bail out
              throw new ApplicationException("The auto-configuration did not complete.");
            }
            // save the new configuration
            config_.ToXml(applicationName);
          }
        }
        // initialise application.
        InitialiseFromAutoConfig(ServerAgentAutoConfigWizard.GetIPEndPoint(config_.TerminalServerAddress, config_.TerminalServerPort));
        // The pool size comes from the config here, whereas the XML paths always use a pool of
        // five.
        threadPool_ = new TaskPoolCE(config_.TaskPoolConcurrency);
        DialogManager.Initialise(config_.DialogScalingFactor, config_.DialogUseTouchscreen, config_.DialogForceFocus, config_.DialogDefaultXPos, config_.DialogDefaultYPos);
        // The manager flag is set before the printer is built; if printer construction throws, the
        // agent is left half initialised and further Initialise calls are refused until Finalise
        // runs.
        managerInitialised_ = true;
        if (printer != null)
        {
          // Assigning through the property disposes any printer already held, including one the
          // caller passed in earlier.
          DefaultPrinter = printer;
        }
        else
        {
          if (config_.PrinterConfig is WindowsPrinterConfig)
          {
            DefaultPrinter = new WindowsPrinter((WindowsPrinterConfig)config_.PrinterConfig);
          }
          else if (config_.PrinterConfig is SerialPrinterConfig)
          {
            DefaultPrinter = new SerialPrinter((SerialPrinterConfig)config_.PrinterConfig);
          }
          else if (config_.PrinterConfig is FilePrinterConfig)
          {
            DefaultPrinter = new FilePrinter((FilePrinterConfig)config_.PrinterConfig);
          }
          else
          {
            // Any printer config type not listed, including none, falls back to a printer that
            // does nothing.
            DefaultPrinter = new NullPrinter();
          }
        }
        printerInitialised_ = true;
      }
      else
      {
        throw new ApplicationException("ServerAgent has already been initialised.");
      }
    }

    /// <summary>
    /// Initialises the session factory and other core subsystems using the specified configuration file.
    /// </summary>
    /// <param name="configFile">Absolute file path to the XML-format configuration file.</param>
    public static void Initialise(string configFile)
    {
      // Do not allow multiple initialisations
      if (!managerInitialised_ && !printerInitialised_ && (threadPool_ == null))
      {
        // Check that configuration file exists
        if (!File.Exists(configFile))
        {
          throw new ApplicationException("Configuration file does not exist.");
        }
        // Load the file into a document
        XmlDocument xmlDoc = new XmlDocument();
        try
        {
          xmlDoc.Load(configFile);
        }
        catch (Exception ex)
        {
          throw new ApplicationException("Could not load configuration file.", ex);
        }
        // Read the root node
        XmlNode rootNode = xmlDoc.DocumentElement;
        if (rootNode == null)
        {
          throw new ApplicationException("Root node does not exist.");
        }

        // A 'remote-config' child takes priority: the local 'poslib-config' node is then ignored,
        // and missing host, port or client fall back to the defaults of the remote overload.
        if (rootNode["remote-config"] != null)
        {
          // This is a remote config file
          XmlNode nodeRemoteConfig = rootNode["remote-config"];
          string host = null;
          int port = 0;
          string client = null;
          if (nodeRemoteConfig["host"] != null)
          {
            host = nodeRemoteConfig["host"].InnerText;
          }
          if (nodeRemoteConfig["port"] != null)
          {
            try
            {
              // An empty or non-numeric port is rejected here rather than silently becoming zero,
              // which would mean the default port.
              port = int.Parse(nodeRemoteConfig["port"].InnerText);
            }
            catch
            {
              throw new ApplicationException(string.Format("Invalid remote config port ({0})", nodeRemoteConfig["port"].InnerText));
            }
          }
          if (nodeRemoteConfig["client"] != null)
          {
            client = nodeRemoteConfig["client"].InnerText;
          }

          // The state guard is checked again inside this call; it still passes because nothing has
          // been set yet.
          Initialise(host, port, client);

        }
        else
        {
          // Find the 'poslib-config' child
          if (rootNode["poslib-config"] != null)
          {
            InitialiseTasks(rootNode["poslib-config"]);
          }
          else
          {
            throw new ApplicationException("Node 'poslib-config' does not exist.");
          }
        }


      }
      else
      {
        throw new ApplicationException("ServerAgent has already been initialised.");
      }
    }



    /// <summary>
    /// Initialises the session factory and other core subsystems using the specified configuration.
    /// </summary>
    /// <param name="configNode">The 'poslib-config' XML node containing the configuration detail.</param>
    public static void Initialise(XmlNode configNode)
    {
      // Do not allow multiple initialisations
      if (!managerInitialised_ && !printerInitialised_ && (threadPool_ == null))
      {
        InitialiseTasks(configNode);
      }
      else
      {
        throw new ApplicationException("ServerAgent has already been initialised.");
      }
    }
    #endregion
    #region Initialisation from remote server.

    /// <summary>
    /// Initialises the session factory and other core subsystems by reading config from a config server
    /// </summary>
    /// <param name="configHostOrIP">IP or name of the computer hosting the config server</param>
    /// <param name="configPort">Port of the config server</param>
    /// <param name="clientName">The name of the client for which to read the config</param>
    public static void Initialise(string configHostOrIP, int configPort, string clientName)
    {
      // Do not allow multiple initialisations
      if (!managerInitialised_ && !printerInitialised_ && (threadPool_ == null))
      {
        #region Validate parameters
        // Without a client name the config server is asked for this machine's host name.
        if (clientName == null)
        {
          try
          {
            clientName = Dns.GetHostName();
          }
          catch (Exception ex)
          {
            throw new ApplicationException("Could not retrieve this computer's host name.", ex);
          }
        }
        if (configHostOrIP == null)
        {
          configHostOrIP = "127.0.0.1";
        }
        // Zero means "not given", so port 0 itself can never be used.
        if (configPort == 0)
        {
          configPort = 21011;
        }
        #endregion

        string configName = "poslib-config";
        #region Read configuration

        ClientConfiguration.ClientConfigurationReader reader = null;

        string configXml = null;
        try
        {
          reader = new ClientConfiguration.ClientConfigurationReader(configHostOrIP, configPort);
          // The reader is kept for a possible second request for the default configuration below.
          configXml = reader.ReadApplicationConfig(clientName, configName);
        }
        catch (Exception ex)
        {
          throw new ApplicationException("Failed to retrieve the configuration from the Terminal Server.", ex);
        }

        XmlDocument doc = new XmlDocument();
        try
        {
          doc.LoadXml(configXml);
        }
        catch (Exception ex)
        {
          throw new ApplicationException("Invalid configuration received from the Terminal Server.", ex);
        }
        #endregion

        // An empty document element or a 'configserver' element counts as "no configuration for
        // this client"; the server's 'configserver' element carries an error attribute used in the
        // message further down.
        if (doc.DocumentElement.InnerXml == "" || doc.DocumentElement["configserver"] != null)
        {
          // No valid config - ask for the default
          clientName = "Default";
          try
          {
            configXml = reader.ReadApplicationConfig(clientName, configName);
          }
          catch (Exception ex)
          {
            throw new ApplicationException("Failed to retrieve the default configuration from the Terminal Server.", ex);
          }
          try
          {
            doc.LoadXml(configXml);
          }
          catch (Exception ex)
          {
            throw new ApplicationException("Invalid default configuration received from the Terminal Server.", ex);
          }

        }

        // The same test is repeated because the default configuration may also come back empty or
        // as a server error.
        if (doc.DocumentElement.InnerXml != "" && doc.DocumentElement["configserver"] == null)
        {
          // Initialise with the config
          InitialiseTasks(doc.DocumentElement);
        }
        else
        {
          string errorInfo = "Unable to retrieve configuration for '" + clientName + "' POS Lib client. ";
          if (doc.DocumentElement["configserver"] != null)
          {
            errorInfo += doc.DocumentElement["configserver"].GetAttribute("error");
          }

          throw new ApplicationException(errorInfo);
        }
      }
      else
      {
        throw new ApplicationException("ServerAgent has already been initialised.");
      }
    }
    #endregion
    /// <summary>
    /// Completes the use of the POSLib client.
    /// </summary>
    public static void Finalise()
    {
      // Finalise without a prior Initialise, or called twice, throws.
      if (!managerInitialised_ && !printerInitialised_ && (threadPool_ == null))
      {
        throw new ApplicationException("ServerAgent has already been finalised.");
      }
      if (managerInitialised_)
      {
        DialogManager.Finalise();
        managerInitialised_ = false;
      }
      if (printerInitialised_)
      {
        // The printer is disposed but the property keeps the reference, so a later DefaultPrinter
        // assignment disposes it a second time.
        DefaultPrinter.Dispose();
        printerInitialised_ = false;
      }
      if (threadPool_ != null)
      {
        threadPool_.Dispose();
        threadPool_ = null;
      }
    }
    #region Create Session

    /// <summary>
    /// Provides a mechanism to supply an alternative <see cref="ITerminalSession"/> implementation if required.
    /// </summary>
    public static CreateSessionHandler OnCreateSession
    {
      // The default handler is created lazily, so setting the handler to null restores the default
      // on the next read.
      get
      {
        if (createSessionHandler_ == null)
        {
          createSessionHandler_ = new CreateSessionHandler(DefaultCreateSession);
        }
        return createSessionHandler_;
      }
      set { createSessionHandler_ = value; }
    }

    /// <summary>
    /// Creates a new <see cref="ITerminalSession"/>.
    /// </summary>
    public static ITerminalSession CreateSession()
    {
      return OnCreateSession();
    }
    #endregion
    #region Printing

    /// <summary>
    /// Gets or sets the <see cref="IPrinter"/> implemenatation to be used by the default printer handler.
    /// </summary>
    /// <remarks>Changing the default printer discards the current default printer and calls Dispose on it.</remarks>
    public static IPrinter DefaultPrinter
    {
      get
      {
        return defaultPrinter_;
      }
      set
      {
        // The old printer is disposed before the new one is stored; a caller must not keep using a
        // printer after replacing it.
        if (defaultPrinter_ != null)
        {
          defaultPrinter_.Dispose();
        }
        defaultPrinter_ = value;
      }
    }
    #endregion
    #region Private methods

    private static ITerminalSession DefaultCreateSession()
    {
      // Uses whatever endpoint and pool are current; calling this before initialisation passes a
      // null pool.
      TerminalSession session = new TerminalSession(serverEndPoint_, threadPool_);
      session.DialogHandler = new DefaultHandlers.DialogHandler();
      session.PrinterHandler = new DefaultHandlers.PrinterHandler(DefaultPrinter);
      return session;
    }

    // read task config and create the task pool
    private static void InitialiseTasks(XmlNode node)
    {
      // read the base config
      ReadConfig(node);

      // Creating the pool before the dialog and printer steps means a failure in those steps still
      // leaves the pool set, so the agent reports itself as initialised until Finalise is called.
      threadPool_ = new TaskPoolCE(5);
      // initialise the dialog manager
      InitialiseDialogManager(FindNode(node, "dialogs"));
      InitialisePrinter(FindNode(node, "default-printer"));
    }

    // Initialise the DialogManager
    private static void InitialiseDialogManager(XmlNode dialogNode)
    {
      // default values
      double scale = 1.5;
      bool isTouchscreen = false;
      bool forceFocus = true;
      HorizontalLocation defaultXPosition = HorizontalLocation.Center;
      VerticalLocation defaultYPosition = VerticalLocation.Center;

      // override defaults with configured values
      if (dialogNode != null)
      {
        // Each recognised element overrides one default; elements may appear in any order and a
        // repeated one wins with its last value. Non-element children such as comments and
        // whitespace are skipped.
        foreach (XmlNode chNode in dialogNode.ChildNodes)
        {
          try
          {
            if (chNode.NodeType == XmlNodeType.Element)
            {
              if (chNode.Name == "scaling")
              {
                // The file always uses a dot as decimal separator, whatever the current culture.
                scale = double.Parse(chNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
              }
              else if (chNode.Name == "touchscreen")
              {
                isTouchscreen = bool.Parse(chNode.InnerText);
              }
              else if (chNode.Name == "forcefocus")
              {
                forceFocus = bool.Parse(chNode.InnerText);
              }
              else if (chNode.Name == "x-pos")
              {
                defaultXPosition = (HorizontalLocation)Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(HorizontalLocation), chNode.InnerText);
              }
              else if (chNode.Name == "y-pos")
              {
                defaultYPosition = (VerticalLocation)Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(VerticalLocation), chNode.InnerText);
              }
              else
              {
                // Unknown element names are errors rather than being ignored; this exception is
                // caught just below and rewrapped with a message about node type.
                throw new ApplicationException(string.Format("Invalid node name {0}.", chNode.Name));
              }
            }
          }
          catch (Exception ex)
          {
            throw new ApplicationException("Invalid node type - expected element node.", ex);
          }
        }
      }
      // Calling this closes all open dialogs, which is why the flag is set only afterwards, as the
      // note below explains.
      DialogManager.Initialise(scale, isTouchscreen, forceFocus, defaultXPosition, defaultYPosition);
      // we don't let the caller initialise this straight away as it closes all open dialogs and we may
      // be called from within one of them.
      managerInitialised_ = true;
    }
    /// Finds a Xml node satisfying <paramref name="NodeName"/> that is a child of a given node.
    ///
    private static XmlNode FindNode(XmlNode parentNode, string nodeName)
    {
      XmlNode retNode = null;
      // Only direct children are searched and the first matching element is returned; null when
      // there is none, which callers treat as "use defaults".
      foreach (XmlNode chNode in parentNode.ChildNodes)
      {
        if (chNode.NodeType == XmlNodeType.Element)
        {
          if (chNode.Name == nodeName)
          {
            retNode = chNode;
            break;
          }
        }
      }
      return retNode;
    }

    private static void InitialisePrinter(XmlNode node)
    {
      try
      {
        if (node != null)
        {
          // A missing 'type' attribute throws here and is reported through the wrapper below as a
          // printer configuration error.
          string type = node.Attributes["type"].Value;
          switch (type)
          {
            case "SerialPrinter":
              DefaultPrinter = new SerialPrinter(node);
              break;
            case "FilePrinter":
              DefaultPrinter = new FilePrinter(node);
              break;
            case "WindowsPrinter":
              DefaultPrinter = new WindowsPrinter(node);
              break;
            // An unrecognised type name silently becomes the do-nothing printer instead of
            // failing.
            default:
              DefaultPrinter = new NullPrinter();
              break;
          }
        }
        else
        {
          DefaultPrinter = new NullPrinter();
        }
        printerInitialised_ = true;
      }
      catch (Exception ex)
      {
        throw new ApplicationException(string.Format("Error reading printer configuration - {0}", ex.Message), ex);
      }
    }
    #endregion
  }
}
