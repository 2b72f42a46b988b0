/*
 * Wraps a COM object and passes three settings, the enabled flag, the port and the browser
 * auto-start flag, through to its DevServer member. Each getter falls back to false or 0 while the
 * wrapped reference is null, and each setter then does nothing. Dispose releases the COM reference
 * and clears the field, so afterwards every property returns its fallback; the finalizer calls
 * Dispose too.
 */
using System;
using System.Runtime.InteropServices;

namespace VellaTec
{
    /// <summary>
    /// Implements build-in web server.
    /// </summary>
    public class DevServer : IDevServer, IDisposable
    {
        /// <summary>
        /// COM-object.
        /// </summary>
        private IVirtualUI virtualUI = null;

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="virtualUI">COM-object.</param>
        public DevServer(IVirtualUI virtualUI)
        {
            // A null argument is stored as is, so the instance then behaves as if already
            // disposed.
            this.virtualUI = virtualUI;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~DevServer()
        {
            Dispose();
        }

        /// <summary>
        /// Destroys the object.
        /// </summary>
        public void Dispose()
        {
            // The null check lets a second Dispose call, such as the one from the finalizer, skip
            // the release.
            if (this.virtualUI != null)
            {
                Marshal.ReleaseComObject(this.virtualUI);
            }
            // Clearing the field is what makes the properties below return their fallback values
            // after disposal.
            this.virtualUI = null;
        }

        /// <summary>
        /// Enables working of build-in web server.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (this.virtualUI != null)
                {
                    // Each read goes to the COM object; nothing is cached here.
                    return this.virtualUI.DevServer.Enabled;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (this.virtualUI != null)
                {
                    // With no COM object the assigned value is dropped without any error.
                    this.virtualUI.DevServer.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Port of build-in web server.
        /// </summary>
        public int Port
        {
            get
            {
                if (this.virtualUI != null)
                {
                    return this.virtualUI.DevServer.Port;
                }
                else
                {
                    // Zero here means there is no object to ask, not a port that was set.
                    return 0;
                }
            }
            set
            {
                if (this.virtualUI != null)
                {
                    this.virtualUI.DevServer.Port = value;
                }
            }
        }

        /// <summary>
        /// Flag, which shows is it need to start browser automatically.
        /// </summary>
        public bool StartBrowser
        {
            get
            {
                if (this.virtualUI != null)
                {
                    return this.virtualUI.DevServer.StartBrowser;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (this.virtualUI != null)
                {
                    this.virtualUI.DevServer.StartBrowser = value;
                }
            }
        }
    }
}
