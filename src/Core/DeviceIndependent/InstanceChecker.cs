/*
 * Keeps one instance of an application running by holding a named mutex, which can be made per
 * user by adding the current Windows account name. The constructor tries to own the mutex when it
 * creates it. IsRunning retries ownership for up to one second if that first attempt failed, and
 * reports true while the mutex is still held elsewhere. Activate brings another process of the
 * same assembly name to the front. Release and disposal give the mutex back, and disposal also
 * closes it.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;

namespace Galsabex.Payments.Core.DeviceIndependent
{
    //*************************************************************************
    public class InstanceChecker : DisposableObject
    {
        private readonly Mutex mutex_;
        private bool isOwner_;

        //---------------------------------------------------------------------
        public InstanceChecker(string name, bool isUserSpecific)
        {
            if (string.IsNullOrEmpty(name)) {
                HandleConstructorException();
                throw new ArgumentNullException("name", "The application name cannot be a null reference or empty.");
            }

            if (isUserSpecific)
            { // need to include a user specific portion into the name
                var userName = WindowsIdentity.GetCurrent().Name;

                // remove slashes from the user name string, since slashes have special meaning for mutex names
                foreach (var c in new[] { '\\', '/', ':', '.', '*', '?', '|', '"' })
                {
                    userName = userName.Replace(c, '_');
                }

                // append user name to name 
                name += "_" + userName;
            }

            try {
                // The out flag is true only when this call created the mutex, so initial ownership
                // is taken only in that case.
                mutex_ = new Mutex(true, name, out isOwner_);
            } catch {
                HandleConstructorException();
                throw;
            }
        }

        //---------------------------------------------------------------------
        ~InstanceChecker()
        {
            Dispose();
        }

        //---------------------------------------------------------------------
        public bool IsRunning
        {
            get
            {
                ThrowOnDisposed();

                if (!isOwner_) {
                    // Once ownership is gained here, later calls return false without waiting
                    // again.
                    isOwner_ = mutex_.WaitOne(1000, false);
                }
                return !isOwner_;
            }
        }

        //---------------------------------------------------------------------
        public bool Activate(Assembly assembly)
        {
            var result = false;
            try
 {
                Process instance = null, current = Process.GetCurrentProcess();
                string[] names = { assembly.GetName().Name };

                foreach (var name in names)
 {
                    foreach (var process in Process.GetProcessesByName(name))
 {
                        // Of several matching processes, the last one enumerated is chosen.
                        if (current.Id != process.Id) {
                            instance = process;
                        }
                    }
                }
                if (instance != null) {
                    // A failed lookup or activation returns false because the exception is
                    // swallowed.
                    result = WindowsOSTools.ActivateAndRestoreWindow(instance.MainWindowHandle);
                }
            } catch {
                //if any exceptions ignore them
            }
            return result;
        }

        //---------------------------------------------------------------------
        public void Release()
        {
            if (isOwner_)
 {
                // The flag is cleared first, so a failing ReleaseMutex is not retried during
                // disposal.
                isOwner_ = false;
                mutex_.ReleaseMutex();
            }
        }

        //---------------------------------------------------------------------
        protected override void OnDispose()
        {
            try
 {
                Release();
            } catch {
                //do not throw exception
            }
            try {
                mutex_.Close();
            } catch {
                //do not throw exception
            }

            // Cleanup is already done here, so the finalizer need not run again.
            GC.SuppressFinalize(this);
        }
    }
}
