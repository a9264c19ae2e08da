using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using ELVEVIO;
using Escape;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Escape.Tests
{
    [CollectionDefinition(GameCollection.NAME)]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
        public const string NAME = "Game";
    }

    /// <summary>
    /// The game as Program starts it, once per test run, driven frame by frame on a thread of its
    /// own (its GL context belongs to the thread that made it). Input goes only through the
    /// injected touches and the Back key. Touches are the game's landscape pixels: a HUD point
    /// (x, y) is touched at (800 - y, 480 - x).
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public static readonly string[] SAVE_FILES = { "escape_game.dat", "escape_score.dat", "escape_intro_game.dat",
            "escape_intro_attempt.dat", "dc_options.dat", "escape_sound.dat" };

        private const int FRAME_CAP = 1500;
        private const int TOUCH_ID = 7;

        private readonly Thread m_pThread;
        private readonly BlockingCollection<Action> m_pWork = new BlockingCollection<Action>();
        private MainApp m_pApp;
        private bool m_bStarted;

        /// <summary>
        /// What the start showed (job 1), seen by the first test that needs the main menu.
        /// </summary>
        public bool m_bSplashAtStart, m_bSplashAfterASecond, m_bSplashAfterFocus, m_bNormalAfterTap, m_bMenuAfterLoad;

        /// <summary>
        /// How many times MonoGame ended the game (its Exiting event, raised by MainApp.OnExiting).
        /// </summary>
        public int m_iExits;

        public GameFixture()
        {
            m_pThread = new Thread(loop);
            m_pThread.IsBackground = true;
            m_pThread.Start();
            Do(delegate
            {
                IsolatedStorageFile pStore = IsolatedStorageFile.GetUserStoreForApplication();
                foreach (string sName in SAVE_FILES)
                {
                    if (pStore.FileExists(sName)) pStore.DeleteFile(sName);
                }
                m_pApp = Program.createInstance();
                m_pApp.Exiting += delegate { ++m_iExits; };
                // Game logic advances a fixed step per Update (PhysicsView.update), so frames need
                // not wait on the clock.
                m_pApp.IsFixedTimeStep = false;
                m_pApp.RunOneFrame();
            });
        }

        /// <summary>
        /// The game is left to the process's end: disposing it shuts MonoGame's sound down, which
        /// the audio tests after this collection still use.
        /// </summary>
        public void Dispose()
        {
            m_pWork.CompleteAdding();
        }

        private void loop()
        {
            foreach (Action pAction in m_pWork.GetConsumingEnumerable())
            {
                pAction();
            }
        }

        /// <summary>
        /// Runs pAction on the game's thread and waits for it.
        /// </summary>
        public void Do(Action pAction)
        {
            Exception pError = null;
            ManualResetEventSlim pDone = new ManualResetEventSlim();
            m_pWork.Add(delegate
            {
                try { pAction(); }
                catch (Exception e) { pError = e; }
                pDone.Set();
            });
            pDone.Wait();
            if (pError != null)
            {
                ExceptionDispatchInfo.Capture(pError).Throw();
            }
        }

        public EscapeGameManager Game { get { return EscapeGameManager.getInstance(); } }

        public itrBaseView Current { get { return ViewManager.getInstance().getCurrentView(); } }

        public itrHudView View(EscapeGameManager.eView eView)
        {
            return Game.GetHudView(eView);
        }

        public bool IsCurrent(EscapeGameManager.eView eView)
        {
            return Current == View(eView);
        }

        public void Frames(int iCount)
        {
            Do(delegate
            {
                for (int i = 0; i < iCount; ++i) m_pApp.RunOneFrame();
            });
        }

        /// <summary>
        /// Runs frames until bDone holds (checked before each frame); false when the cap is hit.
        /// </summary>
        public bool Until(Func<bool> bDone, int iCap = FRAME_CAP)
        {
            bool bResult = false;
            Do(delegate
            {
                for (int i = 0; i < iCap && !(bResult = bDone()); ++i) m_pApp.RunOneFrame();
                bResult = bDone();
            });
            return bResult;
        }

        public void UntilOrFail(Func<bool> bDone, string sWhat, int iCap = FRAME_CAP)
        {
            Assert.True(Until(bDone, iCap), "timed out waiting for: " + sWhat);
        }

        // ------------------------------------------------------------------ input

        private void touch(TouchLocationState eState, Vector2 vTouch)
        {
            TouchInjection.Pending.Enqueue(new TouchLocation[] { new TouchLocation(TOUCH_ID, eState, vTouch) });
        }

        public static Vector2 HudToTouch(Vector2 vHud)
        {
            return new Vector2(800 - vHud.Y, 480 - vHud.X);
        }

        /// <summary>
        /// Press and release at a touch point, then a frame for the handler's effects.
        /// </summary>
        public void TapTouch(Vector2 vTouch)
        {
            touch(TouchLocationState.Pressed, vTouch);
            touch(TouchLocationState.Released, vTouch);
            Frames(2);
        }

        public itrUIObjectButton Button(itrHudView pView, string sName)
        {
            itrUIObjectButton pButton = pView.getButtonByName(elvevioHash.hashValue(sName));
            Assert.True(pButton != null, "no button " + sName);
            return pButton;
        }

        public string Text(itrHudView pView, string sName)
        {
            itrUIObjectText pText = pView.getTextByName(elvevioHash.hashValue(sName));
            Assert.True(pText != null, "no text " + sName);
            return pText.getString();
        }

        public void Tap(itrHudView pView, string sButton)
        {
            Assert.True(Current == pView, "tap " + sButton + " on a view that is not current");
            TapTouch(HudToTouch(Button(pView, sButton).getPosition()));
        }

        public void Tap(EscapeGameManager.eView eView, string sButton)
        {
            Tap(View(eView), sButton);
        }

        /// <summary>
        /// A swipe on the play area (EscapeGameView.swipeEnd: the button keeps 800 - touch.X and
        /// touch.Y, a falling X is left, a falling Y is up). iDir: 0 left, 1 right, 2 up, 3 down.
        /// </summary>
        public void Swipe(int iDir)
        {
            Vector2 vStart = new Vector2(400, 240);
            Vector2[] pDelta = { new Vector2(60, 0), new Vector2(-60, 0), new Vector2(0, -60), new Vector2(0, 60) };
            touch(TouchLocationState.Pressed, vStart);
            touch(TouchLocationState.Released, vStart + pDelta[iDir]);
            Frames(2);
        }

        public void Back()
        {
            TouchInjection.BackPressed = true;
            Frames(1);
            TouchInjection.BackPressed = false;
            Frames(2);
        }

        // ------------------------------------------------------------------ flows

        /// <summary>
        /// The first call sees the splash out (job 1): it stays without a tap, and when the window
        /// loses focus and gets it back; a tap ends it, the loading overlay goes and the main menu
        /// shows.
        /// </summary>
        public void EnsureStarted()
        {
            if (m_bStarted)
            {
                return;
            }
            m_bStarted = true;
            m_bSplashAtStart = m_pApp.getMainAppState() == MainApp.eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN;
            Stopwatch pClock = Stopwatch.StartNew();
            Until(delegate { return pClock.ElapsedMilliseconds > 1000; }, 100000);
            m_bSplashAfterASecond = m_pApp.getMainAppState() == MainApp.eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN;
            SetWindowActive(true);
            SetWindowActive(false);
            SetWindowActive(true);
            m_bSplashAfterFocus = m_pApp.getMainAppState() == MainApp.eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN;
            TapTouch(new Vector2(400, 240));
            m_bNormalAfterTap = m_pApp.getMainAppState() == MainApp.eMainAppState.MAINAPP_STATE_NORMAL;
            m_bMenuAfterLoad = Until(delegate
            {
                return Game.MainMenu != null && Current == Game.MainMenu && PhysicsView.getInstance().isNormalState();
            });
        }

        /// <summary>
        /// Every test starts on the main menu. A test that failed midway may leave another view
        /// up: it is unwound here so the next test starts clean.
        /// </summary>
        public void ToMenu()
        {
            EnsureStarted();
            TouchInjection.Pending.Clear();
            TouchInjection.BackPressed = false;
            if (Current != Game.MainMenu)
            {
                Do(delegate
                {
                    Game.setPaused(false);
                    ViewManager.getInstance().popTillView(Game.MainMenu);
                    Game.setGameState(EscapeGameManager.eGameState.GAME_STATE_MENU);
                });
                Frames(3);
            }
            Assert.True(Current == Game.MainMenu, "not on the main menu");
        }

        public void WriteNoSavedGame()
        {
            // As the game marks "no saved game" (EscapePrevDataView.newGamePressed).
            FileIO pFile = FileIO.createInstance((uint)FileIO.eFileLocation.FILE_LOCAL_SETTINGS, "escape_game.dat");
            pFile.writeByte(0);
            FileIO.close(pFile);
        }

        /// <summary>
        /// Play on the menu; waits for the view Play leads to.
        /// </summary>
        public void Play()
        {
            Tap(Game.MainMenu, "play");
            UntilOrFail(delegate { return Current != Game.MainMenu; }, "Play to leave the menu");
        }

        public void ToSelectMode()
        {
            WriteNoSavedGame();
            Play();
            Assert.True(IsCurrent(EscapeGameManager.eView.VIEW_SELECT_MODE), "select mode after Play");
        }

        public bool InPlay()
        {
            return IsCurrent(EscapeGameManager.eView.VIEW_GAME)
                && Game.getGameState() == EscapeGameManager.eGameState.GAME_STATE_PLAY
                && Game.getPlayer().m_eControlState == escPlayer.PLAYER_CTRL_STATE_STOP;
        }

        public void WaitPlay(string sWhat)
        {
            UntilOrFail(InPlay, sWhat);
        }

        /// <summary>
        /// Menu, Play, Intro: the intro level the game is at.
        /// </summary>
        public void StartIntro()
        {
            ToSelectMode();
            Tap(EscapeGameManager.eView.VIEW_SELECT_MODE, "m_btnIntro");
            WaitPlay("the intro level");
        }

        /// <summary>
        /// Pause, Next until a level not completed before (a win there counts).
        /// </summary>
        public void NextUntilNotCompleted()
        {
            for (int i = 0; i < 20 && !Game.getScoreValid(); ++i)
            {
                Pause();
                Tap(EscapeGameManager.eView.VIEW_PAUSE, "m_btNext");
                WaitPlay("the next level");
            }
            Assert.True(Game.getScoreValid(), "an intro level not completed yet");
        }

        public void StartRandom(string sModeButton)
        {
            ToSelectMode();
            Tap(EscapeGameManager.eView.VIEW_SELECT_MODE, sModeButton);
            WaitPlay("a random level");
        }

        public void Pause()
        {
            Tap(EscapeGameManager.eView.VIEW_GAME, "menuBtn");
            Assert.True(IsCurrent(EscapeGameManager.eView.VIEW_PAUSE), "pause view");
        }

        /// <summary>
        /// Pause, Quit: back on the main menu.
        /// </summary>
        public void QuitToMenu()
        {
            Pause();
            Tap(EscapeGameManager.eView.VIEW_PAUSE, "m_btQuitGame");
            Frames(2);
            Assert.True(Current == Game.MainMenu, "main menu after Quit, not " + Current.GetType().Name);
        }

        /// <summary>
        /// One hop by a swipe; waits until the player stands again.
        /// </summary>
        public void Hop(int iDir)
        {
            int iJumped = Game.getPlayer().m_iTilesJumped;
            Swipe(iDir);
            UntilOrFail(delegate
            {
                return Game.getPlayer().m_iTilesJumped == iJumped + 1
                    && Game.getPlayer().m_eControlState == escPlayer.PLAYER_CTRL_STATE_STOP;
            }, "a hop");
        }

        public void HopAll(IEnumerable<int> pMoves)
        {
            foreach (int iDir in pMoves) Hop(iDir);
        }

        /// <summary>
        /// The window closing: MonoGame's Game.Exit, which ends the frame with MainApp.OnExiting.
        /// The test process lives on, as a new start would: the game's one-way terminating flag is
        /// cleared after.
        /// </summary>
        public void CloseProgram()
        {
            Do(delegate
            {
                m_pApp.Exit();
                m_pApp.RunOneFrame();
            });
            typeof(EscapeGameManager).GetField("m_bTerminatingApp", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(Game, false);
        }

        /// <summary>
        /// The window gaining or losing focus, as MonoGame's platform reports it (it raises the
        /// game's Activated/Deactivated, which Program hands to the shell).
        /// </summary>
        public void SetWindowActive(bool bActive)
        {
            Do(delegate
            {
                object pPlatform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(m_pApp);
                pPlatform.GetType().GetProperty("IsActive").SetValue(pPlatform, bActive);
            });
            Frames(2);
        }
    }

    /// <summary>
    /// The level as it stands on screen (EscapeGameManager.getGrid, getPlayer): its stored answer
    /// (the tiles' ids: play runs from the highest down), and a search for a losing line by the
    /// game's rule: a hop goes to the nearest lit tile in the line, the tile left goes dark, never
    /// straight back. Directions as escPlayer's control states: 0 left, 1 right, 2 up, 3 down.
    /// </summary>
    public class Board
    {
        private static readonly int[] DX = { -1, 1, 0, 0 };
        private static readonly int[] DY = { 0, 0, -1, 1 };

        public readonly bool[] m_bLit = new bool[144];
        public readonly int[] m_iID = new int[144];
        public int m_iX, m_iY;

        public static Board Read()
        {
            EscapeGameManager pGame = EscapeGameManager.getInstance();
            Board pBoard = new Board();
            for (int y = 0; y < 12; ++y)
            {
                for (int x = 0; x < 12; ++x)
                {
                    pBoard.m_bLit[y * 12 + x] = pGame.getGrid(x, y).GetState() == escTile.TILE_STATE_ON;
                    pBoard.m_iID[y * 12 + x] = pGame.getGrid(x, y).m_iTileID;
                }
            }
            Vector2 vPos = pGame.getPlayer().GetGridPos();
            pBoard.m_iX = (int)vPos.X;
            pBoard.m_iY = (int)vPos.Y;
            return pBoard;
        }

        public int LitCount()
        {
            int iCount = 0;
            foreach (bool b in m_bLit) if (b) ++iCount;
            return iCount;
        }

        public string Key()
        {
            char[] pKey = new char[144];
            for (int i = 0; i < 144; ++i) pKey[i] = m_bLit[i] ? '#' : '.';
            return new string(pKey) + "@" + m_iX + "," + m_iY;
        }

        private int target(int iX, int iY, int iDir)
        {
            for (int x = iX + DX[iDir], y = iY + DY[iDir]; x >= 0 && x < 12 && y >= 0 && y < 12; x += DX[iDir], y += DY[iDir])
            {
                if (m_bLit[y * 12 + x]) return y * 12 + x;
            }
            return -1;
        }

        /// <summary>
        /// The hops of the stored answer from where the player stands: the lit tiles by falling id.
        /// </summary>
        public List<int> Answer()
        {
            List<int> pTiles = new List<int>();
            for (int i = 0; i < 144; ++i) if (m_bLit[i]) pTiles.Add(i);
            pTiles.Sort((a, b) => m_iID[b].CompareTo(m_iID[a]));
            Assert.Equal(m_iY * 12 + m_iX, pTiles[0]);
            List<int> pMoves = new List<int>();
            for (int i = 1; i < pTiles.Count; ++i)
            {
                int iDX = pTiles[i] % 12 - pTiles[i - 1] % 12, iDY = pTiles[i] / 12 - pTiles[i - 1] / 12;
                pMoves.Add(iDX < 0 ? 0 : iDX > 0 ? 1 : iDY < 0 ? 2 : 3);
            }
            return pMoves;
        }

        /// <summary>
        /// Hops that end stuck with more than one tile left.
        /// </summary>
        public List<int> FindLoss()
        {
            List<int> pMoves = new List<int>();
            HashSet<string> pDead = new HashSet<string>();
            int iNodes = 0;
            return search(m_iX, m_iY, 4, pMoves, pDead, ref iNodes) ? pMoves : null;
        }

        private bool search(int iX, int iY, int iLast, List<int> pMoves, HashSet<string> pDead, ref int iNodes)
        {
            if (++iNodes > 200000) return false;
            bool bAny = false;
            string sKey = null;
            for (int iDir = 0; iDir < 4; ++iDir)
            {
                if (iLast != 4 && (iLast ^ 1) == iDir) continue;
                int iTo = target(iX, iY, iDir);
                if (iTo < 0) continue;
                bAny = true;
                if (sKey == null)
                {
                    sKey = new string(System.Array.ConvertAll(m_bLit, b => b ? '#' : '.')) + iX + "," + iY + "," + iLast;
                    if (pDead.Contains(sKey)) return false;
                }
                m_bLit[iY * 12 + iX] = false;
                pMoves.Add(iDir);
                bool bFound = search(iTo % 12, iTo / 12, iDir, pMoves, pDead, ref iNodes);
                m_bLit[iY * 12 + iX] = true;
                if (bFound) return true;
                pMoves.RemoveAt(pMoves.Count - 1);
            }
            if (!bAny)
            {
                return LitCount() > 1;
            }
            pDead.Add(sKey);
            return false;
        }
    }
}
