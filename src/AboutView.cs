namespace Escape
{
    /// <summary>
    /// The about screen the game manager creates at setup. Nothing pushes it: the about text is
    /// shown by OptionsView.
    /// </summary>
    public class AboutView : itrBaseView
    {
        private AboutView()
        {
        }

        public static AboutView createInstance()
        {
            AboutView pView = new AboutView();
            if (pView == null)
            {
                return null;
            }

            pView.m_bOpaque = true;

            return pView;
        }
    }
}
