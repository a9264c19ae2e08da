/*
 * Builds fresh ViewManager stacks over a PhysicsView without the running game, pushes counting
 * test views, and checks which view is current, which lifecycle calls each view received, and
 * whether touches reach a view. TestView counts initImages, resume, releaseImages and back-key
 * calls, and uses a TouchCounter subview to tell whether HandleInputBegan got through to its
 * elements. Each test builds its own stack, so nothing is shared between tests.
 */
using Escape;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Escape.Tests
{
    /// <summary>
    /// The view stack as the game drives it: ViewManager.pushView / popTillView / onDeviceButtonBack
    /// and itrBaseView.close, with touches going through itrHudView.HandleInputBegan.
    /// </summary>
    public class ViewManagerTests
    {
        /// <summary>
        /// A UI element that only counts how many times HandleInputBegan reaches it.
        /// </summary>
        private class TouchCounter : itrBaseUIObject
        {
            public int m_iBegan;

            public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
            {
                ++m_iBegan;
            }
        }

        private class TestView : itrBaseView
        {
            public int m_iInit;
            public int m_iResume;
            public int m_iRelease;
            public int m_iBack;
            private TouchCounter m_pCounter = new TouchCounter();

            public TestView()
            {
                AddSubview(m_pCounter, false, true);
            }

            public override void initImages() { base.initImages(); ++m_iInit; }
            public override void resume() { base.resume(); ++m_iResume; }
            public override void releaseImages() { base.releaseImages(); ++m_iRelease; }
            /// <summary>
            /// The count is taken before the base call, so it is recorded even if the base call
            /// closes the view.
            /// </summary>
            public override void onDeviceButtonBack() { ++m_iBack; base.onDeviceButtonBack(); }

            /// <summary>
            /// A touch sent to this view: true when it reached the view's elements.
            /// </summary>
            public bool Touch()
            {
                int iBefore = m_pCounter.m_iBegan;
                bool bValid = false;
                // An empty touch collection is enough here: only whether dispatch reaches the
                // element matters.
                HandleInputBegan(new TouchCollection(new TouchLocation[0]), ref bValid);
                return m_pCounter.m_iBegan > iBefore;
            }
        }

        private static ViewManager NewStack()
        {
            // A 480 × 800 screen, with a PhysicsView set up as the base of the stack.
            Rectangle rcScreen = new Rectangle(0, 0, 480, 800);
            ViewManager pManager = ViewManager.createInstance(rcScreen);
            pManager.Setup(PhysicsView.createInstance(rcScreen));
            return pManager;
        }

        [Fact]
        public void PushThenCloseReturnsToTheCoveredViewAndItsInput()
        {
            ViewManager pManager = NewStack();
            TestView pMenu = new TestView(), pOptions = new TestView();

            pManager.pushView(pMenu, false);
            pManager.pushView(pOptions, true);
            Assert.Same(pOptions, pManager.getCurrentView());
            Assert.Equal(1, pOptions.m_iInit);
            // Only the top view passes touches to its elements; the covered menu does not.
            Assert.False(pMenu.Touch());
            Assert.True(pOptions.Touch());

            // Closing the top view resumes the view it covered, releases its own images once, and
            // hands input back to the menu.
            pOptions.close();
            Assert.Same(pMenu, pManager.getCurrentView());
            Assert.Equal(1, pMenu.m_iResume);
            Assert.Equal(1, pOptions.m_iRelease);
            Assert.True(pMenu.Touch());
            Assert.False(pOptions.Touch());
        }

        [Fact]
        public void PopTillViewClosesEveryViewAboveTheMenu()
        {
            // Pause, Quit: game, pause and options over the menu all go.
            ViewManager pManager = NewStack();
            TestView pMenu = new TestView(), pGame = new TestView(), pPause = new TestView(), pOptions = new TestView();

            pManager.pushView(pMenu, false);
            pManager.pushView(pGame, false);
            pManager.pushView(pPause, true);
            pManager.pushView(pOptions, false);
            // Every view above the menu is released exactly once, and only the menu takes touches
            // afterwards.
            pManager.popTillView(pMenu);

            Assert.Same(pMenu, pManager.getCurrentView());
            Assert.Equal(1, pGame.m_iRelease);
            Assert.Equal(1, pPause.m_iRelease);
            Assert.Equal(1, pOptions.m_iRelease);
            Assert.True(pMenu.Touch());
            Assert.False(pGame.Touch());
        }

        [Fact]
        public void PushingTheCurrentViewAgainKeepsWhatItCovers()
        {
            // Help in game: the how-to page closes, then pushes the game again (EscapeHowToView).
            ViewManager pManager = NewStack();
            TestView pMenu = new TestView(), pGame = new TestView(), pHowTo = new TestView();

            pManager.pushView(pMenu, false);
            pManager.pushView(pGame, false);
            pManager.pushView(pHowTo, false);
            pHowTo.close();
            // The game view is pushed again after the how-to page closes: it runs initImages a
            // second time, still covers the menu, and closing it returns to the menu.
            pManager.pushView(pGame, false);

            Assert.Same(pGame, pManager.getCurrentView());
            Assert.Equal(2, pGame.m_iInit);
            Assert.Same(pMenu, pGame.getLastView());
            Assert.True(pGame.Touch());

            pGame.close();
            Assert.Same(pMenu, pManager.getCurrentView());
        }

        [Fact]
        public void BackKeyGoesToTheTopViewOnly()
        {
            ViewManager pManager = NewStack();
            TestView pMenu = new TestView(), pSelect = new TestView();

            pManager.pushView(pMenu, false);
            pManager.pushView(pSelect, false);
            // Only the top view receives the back key; its base handling closes it, so the menu
            // becomes current again.
            pManager.onDeviceButtonBack();

            Assert.Equal(1, pSelect.m_iBack);
            Assert.Equal(0, pMenu.m_iBack);
            Assert.Same(pMenu, pManager.getCurrentView());
        }
    }
}
