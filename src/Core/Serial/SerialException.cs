/*
 * Defines an exception that carries only a message text, for serial-port errors.
 */
using System;

namespace Galsabex.Payments.Core.Serial
{
	public class SerialException : ApplicationException
	{
		public SerialException(string message) : base (message)
		{
		}
	}
}
