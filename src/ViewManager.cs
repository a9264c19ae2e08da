using Microsoft.Xna.Framework;

namespace Escape
{
    /// <summary>
    /// Keeps the views on screen as a stack inside DummyView, with PhysicsView at the bottom. Each
    /// pushed view remembers the view it covers (setLastView), and itrBaseView.close hands control
    /// back to that one. Only the current view takes touches (itrHudView.ShouldHandleInput).
    /// </summary>
    public class ViewManager
    {
        private static ViewManager g_instance = null;

        private itrHudView m_pDummyView;
        private PhysicsView m_pPhysicsView;
        private itrBaseView m_pCurrentView;

        /// <summary>
        /// The parent of every view on screen; updated and drawn from the bottom up.
        /// </summary>
        public itrHudView DummyView
        {
            get { return m_pDummyView; }
        }

        private ViewManager()
        {
        }

        public static ViewManager createInstance(Rectangle pFrame)
        {
            ViewManager pManager = new ViewManager();
            if (pManager == null)
            {
                return null;
            }

            pManager.m_pDummyView = new itrHudView();
            pManager.m_pDummyView.setFrame(pFrame.Width, pFrame.Height);

            g_instance = pManager;
            return pManager;
        }

        public static ViewManager getInstance()
        {
            return g_instance;
        }

        /// <summary>
        /// PhysicsView is the bottom of the stack and the current view until the first push.
        /// </summary>
        public void Setup(PhysicsView pPhysicsView)
        {
            m_pPhysicsView = pPhysicsView;
            m_pDummyView.AddSubview(pPhysicsView, true, false);
            m_pCurrentView = pPhysicsView;
        }

        /// <summary>
        /// Every view on the stack is updated, covered ones too.
        /// </summary>
        public void Update(float fTimeElapsed)
        {
            m_pDummyView.Update(fTimeElapsed);
        }

        public void Render()
        {
            m_pDummyView.Render();
        }

        /// <summary>
        /// The view covers the current one and becomes current. bSuspendLast suspends the covered
        /// view (its input is reset). Pushing the current view again only re-initialises it and
        /// keeps the view it covers.
        /// </summary>
        public void pushView(itrHudView pHudView, bool bSuspendLast)
        {
            itrBaseView pView = (itrBaseView)pHudView;

            if (pView != m_pCurrentView)
            {
                if (bSuspendLast)
                {
                    m_pCurrentView.suspend();
                }

                pView.setLastView(m_pCurrentView);
                // Drawn and updated only: touches reach the current view through EscapeHudView.
                m_pDummyView.AddSubview(pView, true, false);
            }

            pView.initImages();
            m_pCurrentView = pView;
        }

        /// <summary>
        /// Closes the views above pView, top first, until pView is current. Stops at PhysicsView,
        /// whose close does nothing.
        /// </summary>
        public void popTillView(itrBaseView pView)
        {
            while (m_pCurrentView != pView && m_pCurrentView != m_pPhysicsView)
            {
                m_pCurrentView.close();
            }
        }

        public itrBaseView getCurrentView()
        {
            return m_pCurrentView;
        }

        public void setCurrentView(itrBaseView pView)
        {
            m_pCurrentView = pView;
        }

        public bool isCurrentView(itrHudView pView)
        {
            return m_pCurrentView == pView;
        }

        /// <summary>
        /// The Back key goes to the top view only.
        /// </summary>
        public void onDeviceButtonBack()
        {
            m_pCurrentView.onDeviceButtonBack();
        }
    }
}
