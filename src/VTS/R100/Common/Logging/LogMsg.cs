using System;

#region Logging
namespace Galsabex.Payments.VTS.R100.Common.Logging
{
    /// <summary>
    /// A simple static class designed to make the logging of exceptions easy, so application code code does the following:
    /// try
    /// {
    ///     // some code here that might throw exceptions
    /// }
    /// catch(System.Exception ex)
    /// {
    ///     logger.Error("myEmplaceOrdder: \n" + LogMsg.Create(ex));
    /// }
    /// This produces log entries similar to the following
    ///   ====================
    ///   2003-09-11 15:37:30 POS260     Application: myEmplaceOrdder: 
    ///   DllNotFoundException: NoSuchDll.dll not found An exception occurred. Inner exception: 
    ///   ArithmeticException: Division by zero An exception occurred. ...Base exception: 
    ///   ArithmeticException: Division by zero (Sorry - re-format the above for clarity if it wraps badly).
    /// 
    /// </summary>
    public static class LogMsg
    {
        #region Public methods
        /// <summary>
        /// Builds log text from the exception and its inner chain. A null argument yields "Null
        /// exception passed".
        /// </summary>
        public static string Create(System.Exception ex)
        {
            bool ok = true;
            string msg;
            System.Exception baseEx;
            if (ReferenceEquals(ex, null))
            {
                ok = false;
                msg = "Null exception passed";
                baseEx = null;
            }
            else
            {
                ok = true;
                msg = "";
                baseEx = ex.GetBaseException();
                // An exception that is its own base needs no separate base line.
                if (ReferenceEquals(ex, baseEx))
                {
                    baseEx = null;
                }
            }
            int index = 0;
            // At most five levels are written: the outer exception and four inner ones. The loop
            // stops early when the chain ends.
            while ((index < 5) && (ok))
            {
                if (ReferenceEquals(ex, null))
                {
                    ok = false;
                }
                else
                {
                    if (index > 0)
                    {
                        msg = msg + Environment.NewLine + "Inner exception: ";
                    }
                    msg += GetExceptionText(ex);
                    // Clearing baseEx once the chain reaches it stops the base exception from
                    // being written twice.
                    if (ReferenceEquals(ex, baseEx))
                    {
                        baseEx = null;
                    }
                    ex = ex.InnerException;
                }
                index++;
            }
            // Still set only when the base lies deeper than the five levels written above.
            if (baseEx != null)
            {
                msg = msg + Environment.NewLine + "...Base exception: " + GetExceptionText(baseEx);
            }
            return (msg);
        }

        /// <summary>
        /// This function is used in LogMsg.Create to extract a useful message from the given exception.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static string GetExceptionText(System.Exception ex)
        {
            string text;

            // certain exceptions are pretty useless without a full stack trace attached.
            if ((ex is System.NullReferenceException) || (ex is System.IndexOutOfRangeException) || (ex is System.ArgumentException))
            {
                text = ex.ToString();
            }
            else
            {
                text = ex.GetType().Name + ":" + ex.Message;
            }

            return (text);
        }
        #endregion
        #region Other methods
        /// <summary>
        /// Returns the version of the assembly that contains the Main method.
        /// If this can't be determined, returns '[unknown]'.
        /// </summary>
        /// <returns></returns>
        public static string EntryAssemblyVersion()
        {
            string version = "[unknown]";
            try
            {
                // GetEntryAssembly returns null when there is no managed entry point. The
                // resulting exception is swallowed and "[unknown]" is returned.
                System.Version appVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                version = string.Format("{0}.{1} ({2})", appVersion.Major, appVersion.Minor, appVersion.Build);
            }
            catch
            {
                // no-op.
            }
            return (version);
        }

        /// <summary>
        /// Returns the version of the assembly from which this method is called.
        /// If this can't be determined, returns '[unknown]'.
        /// </summary>
        /// <returns></returns>
        public static string CallingAssemblyVersion
        {
            get
            {
                string version = "[unknown]";
                try
                {
                    System.Version appVersion = System.Reflection.Assembly.GetCallingAssembly().GetName().Version;
                    version = string.Format("{0}.{1} ({2})", appVersion.Major, appVersion.Minor, appVersion.Build);
                }
                catch
                {
                    // no-op.
                }
                return (version);
            }
        }
        #endregion
    }
}
#endregion
