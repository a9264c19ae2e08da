/*
 * Base for full-screen views: it keeps the view to return to, a config file hash and an opaque
 * flag. close releases images, removes the view from ViewManager's DummyView, then resumes and
 * makes current the stored last view. suspend and initImages clear pending input.
 */
namespace Escape {
    public class itrBaseView:itrHudView {
        protected itrBaseView m_pLastView = null;
        public uint m_iConfigFilename = 0;
        public bool m_bOpaque = false;
        public virtual void resume() {

        }

        public virtual void suspend() {
            ResetInput();
        }

        /// <summary>
        /// Needs setLastView to have stored a non-null view first; with none, the resume call
        /// throws.
        /// </summary>
        public virtual void close() {
            releaseImages();
            ViewManager.getInstance().DummyView.RemoveSubview(this);
            
            m_pLastView.resume();
            ViewManager.getInstance().setCurrentView(m_pLastView);
        }

        public virtual void initImages() {
            ResetInput();
        }

        public virtual void releaseImages() {
        }

        public void setLastView(itrBaseView pView) {
            m_pLastView = pView;
        }

        public itrBaseView getLastView() {
            return m_pLastView;
        }

        public virtual void onDeviceButtonBack() {
            close();
        }
    }
}
