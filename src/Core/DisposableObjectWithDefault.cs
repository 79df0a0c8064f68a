using System;

namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Extends the DisposableObject to have a static default instance.
	/// <para>
	/// This class is provided to conveniently handle IDisposable object instances.
	/// </para>
	/// </summary>
	public abstract class DisposableObjectWithDefault<T> : DisposableObject where T : DisposableObject, new()
	{
		#region Properties

		/// <summary>
		/// Gets the default instance of this class.
		/// If the default instance has been disposed, it is recreated.
		/// </summary>
		public static T Default
		{
			get
			{
				lock (lockTarget_)
				{
					// Recreates the default when it is missing or was disposed, so callers always
					// get an instance that has not been disposed.
					if (defaultObject_==null)
					{
						// T may be any DisposableObject, not only this subclass; the static fields
						// are kept separately for each closed generic type.
						defaultObject_=new T();
					}
					else if (defaultObject_.Disposed)
					{
						defaultObject_=new T();
					}

					return defaultObject_;
				}
			}
		}

		#endregion Properties
		#region Init

		/// <summary>
		/// Called to dispose the singleton.
		/// </summary>
		public static void StaticDispose()
		{
			lock (lockTarget_)
			{
				if (defaultObject_!=null)
				{
					// The disposed instance is kept, and the next read of Default replaces it.
					defaultObject_.Dispose();
				}
			}
		}

		/// <summary>
		///  DisposableObjectWithDefault constructor.
		/// </summary>
		protected DisposableObjectWithDefault()
		{
		}

		#endregion Init
		#region Instance data

		static private object lockTarget_=new object();
		static private T defaultObject_=null;

		#endregion Instance data
	}
}
