using System;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
    /// <summary>
    /// When the POSLib attempts to open a session, depending on whether arguments
    /// are passed to it on open, it checks for a number of specific values by default
    /// related to terminal type, outgoing dialog methods, receipt printing methods,
    /// and properties files.  The default values it uses can be overridden with the
    /// flag settings.  This enumeration describes the flag settings that are supported
    /// for the open method of the POSClient class.
    /// </summary>
    /// <remarks>This enumeration is a bit flag.  By default, all configuration is to be
    /// obtained by the POSLib to do its work.</remarks>
    [Flags]
    public enum ConfigurationDefaults
    {
        /// <summary>
        /// Required when overriding any other default.
        /// </summary>
        None = 0x000,

        /// <summary>
        /// By default, the POSLib will provide a Standard dialog provider which will
        /// display a series of WinForms for each type of incoming dialog. Any dialogs generated
        /// from the host will use the POSDialog abstraction to notify the device.
        /// Set this option if you do not want the POSLib to use its Standard
        /// dialog provider for handling such incoming dialogs.
        /// </summary>
        Dialog = 0x001,

        /// <summary>
        /// By default, the POSLib will talk to the local or remote VATS server in
        /// order to send and receive messages.  Set this option if you do not want it to
        /// use the VATS server for sending such messages or REQUESTS to the host.  The
        /// POSLib will take a look at the arguments sent to the open functions for this
        /// class, and then resort to a series of different places where the settings may
        /// be found in order to determine a server to connect to.
        /// </summary>
        /// <remarks>
        /// If the terminal type is known to the POSLib, it will determine the correct
        /// information from that.  Otherwise, the POSLib will look at connect arguments in
        /// the vatsLink arguments, the Settings.Client.VATSLink property in the config file
        /// passed to the POSLib, the ServerAddress property in the vats.properties file,
        /// or the registry HKLM/Galsabex/VatsLink keys for values of Port or ServerAddress.
        /// The POSLib will otherwise resort to presuming VATS is on the local host at the standard port.
        /// </remarks>
        TerminalServer = 0x002,

        /// <summary>
        /// By default, the POSLib will give receipts to the Standard Printer
        /// class this DLL supplies. By overriding this method, you will need to
        /// implement your own Printer or utilise one provided by another class in
        /// order to handle receipt printing.
        /// </summary>
        Printer = 0x004,

        /// <summary>
        /// Used to tell the POSLib not to look for default configuration
        /// parameters when opening a new session. With this set, a client
        /// will need to manually supply all necessary configuration.  Set this
        /// setting to specify that you are going to overrid the Terminal Server
        /// configuration only!  This allows you to send a connection string through to
        /// VATS, including information on what channel you wish to use to
        /// communicate with a host in future.
        /// </summary>
        NoConfiguration = 0x008,

        /// <summary>
        /// Use default configuration for dialog, terminal server and printer.
        /// </summary>
        All = Dialog | TerminalServer | Printer
    }
}
