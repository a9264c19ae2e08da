// Stand-in for Microsoft.Phone.Shell.PhoneApplicationService (Windows Phone 7 application
// lifecycle). The start raises the events: Launching once, Deactivated when the window loses focus,
// Activated when focus returns after a Deactivated. State lives as long as the process.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        static readonly PhoneApplicationService s_pCurrent = new PhoneApplicationService();

        readonly Dictionary<string, object> m_pState = new Dictionary<string, object>();
        bool m_bDeactivated = false;

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public static PhoneApplicationService Current
        {
            get { return s_pCurrent; }
        }

        public IDictionary<string, object> State
        {
            get { return m_pState; }
        }

        public void raiseLaunching()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        public void raiseDeactivated()
        {
            if (m_bDeactivated)
                return;
            m_bDeactivated = true;
            if (Deactivated != null)
                Deactivated(this, new DeactivatedEventArgs());
        }

        /// <summary>
        /// Raises Activated only when a Deactivated came before it.
        /// </summary>
        public void raiseActivated()
        {
            if (!m_bDeactivated)
                return;
            m_bDeactivated = false;
            if (Activated != null)
                Activated(this, new ActivatedEventArgs());
        }
    }
}
