/*
 * Static helpers that find the running assembly's directory and resolve a host name or address
 * literal to its first IPv4 address.
 */
using System;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Sockets;

namespace Galsabex.Payments.Core.DeviceIndependent
{
   public abstract class Environment
   {
      public static String BaseDirectory
      {
         get 
         { 
            String codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
            codeBase = codeBase.Replace ( "file:///", "" );
            codeBase = Path.GetDirectoryName ( codeBase );

            return codeBase;
         }
      }

      public static IPAddress GetIPV4Address ( String ipAddressOrDnsName )
      {
         IPAddress returnValue = null;

         IPAddress[] addresses = Dns.GetHostAddresses ( ipAddressOrDnsName );
         if ( addresses.Length > 0 )
         {
            foreach ( IPAddress address in addresses )
            {
               if ( address.AddressFamily == AddressFamily.InterNetwork )
               {
                  returnValue = address;
                  break;
               }
            }
         }
         else
         {
            throw new ArgumentException ( "Unable to resolve hostname", "ipAddressOrDnsName" );
         }

         // Null when the name resolves but no address is IPv4; an empty result throws instead.
         return returnValue;
      }
   }
}
