// The POS program's part, and no more: initialise the library, open a session on the terminal
// server, run one function with the arguments given, print what came back, close.
// Usage: POSExample.exe CONFIG.xml TERMINAL [name=value ...]
//        POSExample.exe --app APPLICATION TERMINAL [name=value ...]
//          (the first run of an application name shows the configuration wizard and saves
//          its settings; later runs load them)
//        POSExample.exe --remote HOST PORT CLIENT TERMINAL [name=value ...]
//          (the configuration is read from the terminal server's configuration service)
using System;
using System.Collections.Specialized;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;

namespace Galsabex.Payments.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";
            int next = (mode == "--remote") ? 4 : (mode == "--app") ? 2 : 1;
            if (args.Length < next + 1)
            {
                Console.WriteLine("Usage: POSExample.exe CONFIG.xml TERMINAL [name=value ...]");
                Console.WriteLine("       POSExample.exe --app APPLICATION TERMINAL [name=value ...]");
                Console.WriteLine("       POSExample.exe --remote HOST PORT CLIENT TERMINAL [name=value ...]");
                return 2;
            }

            // The library's own log lines go to logs/POSExample_<date>.txt.
            FileAppender log = new FileAppender("logs", "POSExample", "POSExample started");
            log.Open();
            try
            {
                Initialise(mode, args);
            }
            catch (ApplicationException e)
            {
                Console.WriteLine("Initialise failed: {0}", e.Message);
                log.Close();
                return 1;
            }
            try
            {
                ITerminalSession session = ServerAgent.CreateSession();
                try
                {
                    if (!session.Open(args[next], "POSExample"))
                    {
                        Console.WriteLine("The terminal server refused or could not be reached.");
                        return 1;
                    }

                    NameValueCollection arguments = new NameValueCollection();
                    for (int i = next + 1; i < args.Length; i++)
                    {
                        int equals = args[i].IndexOf('=');
                        arguments.Add(args[i].Substring(0, Math.Max(equals, 0)), args[i].Substring(equals + 1));
                    }

                    ExecuteFunctionResult result = session.ExecuteFunction(arguments);
                    Console.WriteLine("RequestResult: {0}", result.RequestResult);
                    if (result.ReturnValues != null)
                    {
                        foreach (string name in result.ReturnValues.Keys)
                        {
                            Console.WriteLine("  {0} = {1}", name, result.ReturnValues[name]);
                        }
                    }
                    session.Close();
                }
                finally
                {
                    session.Dispose();
                }
            }
            finally
            {
                ServerAgent.Finalise();
                log.Close();
            }
            return 0;
        }

        static void Initialise(string mode, string[] args)
        {
            if (mode == "--remote")
            {
                ServerAgent.Initialise(args[1], int.Parse(args[2]), args[3]);
            }
            else if (mode == "--app")
            {
                ServerAgent.Initialise(args[1], null);
            }
            else
            {
                ServerAgent.Initialise(args[0]);
            }
        }
    }
}
