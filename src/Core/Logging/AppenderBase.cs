/*
 * Base for appenders: subclasses supply both Append overloads, while Open and Close register and
 * deregister the instance with EventManager.
 */
using Galsabex.Payments.Core.Logging;

namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Summary description for AppenderBase.
	/// </summary>
	public abstract class AppenderBase : IAppender
	{
		public abstract void Append(Event theEvent);
		public abstract void Append(SimpleEvent theEvent);

		public virtual void Open()
		{
			EventManager.RegisterAppender(this);
		}

		public virtual void Close()
		{
			EventManager.DeRegisterAppender(this);
		}
	}
}
