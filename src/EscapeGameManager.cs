/*
 * Runs a single-instance controller for a grid jumping puzzle. SetupLong creates the 144 tiles,
 * the player and every screen once, and Update then advances an eGameState machine in fixed steps.
 * Levels come either from content files (intro levels) or from a seeded generator that builds the
 * path outward from the tile the player must finish on. Both paths fill m_iMoveSolutionList and
 * m_iTotalTiles, which the answer replay and the tile count rely on. Progress lives in small
 * binary files, each opening with a version short that the loaders check. Setup must run before
 * SetupLong, and SetupLong before Update or any level call, because the HUD, views, tiles and
 * player are created there.
 */
using System;
using System.Collections.Generic;
using ELVEVIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
    public class EscapeGameManager : GameManager
    {
        /// <summary>
        /// States read by updateGame on each fixed step. A level build sets LOADING, which shows
        /// the game view and moves to WAITING. WAITING picks START when saved moves are waiting to
        /// be replayed and PLAY otherwise, and START switches to PLAY once the replay ends.
        /// RESTART, NEW_GAME and RESTART_AND_SHOW_ANSWER rebuild a level; the last one jumps
        /// straight to OVER to play the answer.
        /// </summary>
        public enum eGameState
        {
            GAME_STATE_INVALID = -1,
            GAME_STATE_IDLE = 0,
            GAME_STATE_MENU,
            GAME_STATE_LOADING,
            GAME_STATE_WAITING,
            GAME_STATE_RESTART,
            GAME_STATE_RESTART_AND_SHOW_ANSWER,
            GAME_STATE_START,
            GAME_STATE_PLAY,
            GAME_STATE_NEW_GAME,
            GAME_STATE_OVER
        }

        /// <summary>
        /// The numeric value is saved as a byte in the game file and indexes m_iGameModeScore
        /// (INTRO = 0 through HARD = 5, COUNT = 6), so reordering entries changes both the stored
        /// data and the score slots. The three intro values share the INTRO score slot and differ
        /// only in which levels use them, as chosen in initSavedLevel. FIRST_TIME exists only until
        /// SetupLong sets INTRO.
        /// </summary>
        public enum eGameMode
        {
            GAME_MODE_FIRST_TIME = -1,
            GAME_MODE_INTRO,
            GAME_MODE_INTRO_2,
            GAME_MODE_INTRO_3,
            GAME_MODE_EASY,
            GAME_MODE_MEDIUM,
            GAME_MODE_HARD,
            GAME_MODE_COUNT
        }

        /// <summary>
        /// Written into EscapeTombstoneState by getTombstoneState and read back in the MENU step of
        /// updateGame. IN_GAME reloads and resumes the saved level, OVER reloads it and then starts
        /// the next level, and MENU does nothing.
        /// </summary>
        public enum eResumeGameState
        {
            RESUME_GAME_MENU,
            RESUME_GAME_IN_GAME,
            RESUME_GAME_OVER
        }

        /// <summary>
        /// Indexes m_pEscapeView, which VIEW_COUNT sizes. SetupLong fills every slot, and the typed
        /// properties and getters below cast a slot to its concrete view class.
        /// </summary>
        public enum eView
        {
            VIEW_MAIN_MENU,
            VIEW_SELECT_MODE,
            VIEW_GAME,
            VIEW_HOWTO,
            VIEW_PAUSE,
            VIEW_OPTIONS,
            VIEW_PREV_DATA,
            VIEW_UPSELL,
            VIEW_ACHIEVEMENTS,
            VIEW_EXIT_GAME,
            VIEW_GENERIC_POPUP,
            VIEW_COUNT
        }

        /// <summary>
        /// Tiles are stored row-major, so tile (x, y) sits at index y * 12 + x in m_pTile (see
        /// getGrid), and 144 must equal 12 * 12. The intro count bounds the level numbers 0 to 19
        /// and sizes m_bLevelIntroCompleted.
        /// </summary>
        public enum eGridParams
        {
            PARAM_GRID_NUM_WIDE = 12,
            PARAM_GRID_NUM_HIGH = 12,
            PARAM_GRID_NUM_TILES = 144,

            PARAM_INTRO_LEVELS_COUNT = 20
        }

        /// <summary>
        /// LEFT and TOP are inclusive and RIGHT and BOTTOM exclusive, as isNextTileAvailable and
        /// the corner cuts in initTiles treat them, so the Easy board spans x 3 to 8 and y 5 to 9
        /// (6 by 5 tiles). MIN and MAX_TILES become m_iJumpsMin and m_iJumpsMax, and the jump range
        /// bounds the random m_iJumpSizeMax.
        /// </summary>
        public enum eEasyParams
        {
            PARAM_EASY_BOARD_LEFT = 3,
            PARAM_EASY_BOARD_RIGHT = 9,
            PARAM_EASY_BOARD_TOP = 5,
            PARAM_EASY_BOARD_BOTTOM = 10,

            PARAM_EASY_MIN_TILES = 8,
            PARAM_EASY_MAX_TILES = 10,

            PARAM_EASY_JUMP_RANGE_MAX = 5,
            PARAM_EASY_JUMP_RANGE_MIN = 2
        }

        /// <summary>
        /// Same scheme as Easy: the Medium board spans x 2 to 9 and y 4 to 11.
        /// </summary>
        public enum eMediumParams
        {
            PARAM_MEDIUM_BOARD_LEFT = 2,
            PARAM_MEDIUM_BOARD_RIGHT = 10,
            PARAM_MEDIUM_BOARD_TOP = 4,
            PARAM_MEDIUM_BOARD_BOTTOM = 12,

            PARAM_MEDIUM_MIN_TILES = 15,
            PARAM_MEDIUM_MAX_TILES = 25,

            PARAM_MEDIUM_JUMP_RANGE_MAX = 7,
            PARAM_MEDIUM_JUMP_RANGE_MIN = 3
        }

        /// <summary>
        /// The Hard board spans x 0 to 11 and y 0 to 10. RIGHT = 12 reaches the grid edge, so jump
        /// checks must keep x below it to stay inside m_pTile.
        /// </summary>
        public enum eHardParams
        {
            PARAM_HARD_BOARD_LEFT = 0,
            PARAM_HARD_BOARD_RIGHT = 12,
            PARAM_HARD_BOARD_TOP = 0,
            PARAM_HARD_BOARD_BOTTOM = 11,

            PARAM_HARD_MIN_TILES = 35,
            PARAM_HARD_MAX_TILES = 55,

            PARAM_HARD_JUMP_RANGE_MAX = 9,
            PARAM_HARD_JUMP_RANGE_MIN = 4
        }

        /// <summary>
        /// The tile count doubles as the index of the player slot in m_pEscObj. Slots 0 to 143 hold
        /// the tiles and slot 144 holds the player, for 145 objects in all.
        /// </summary>
        public enum eObjParams
        {
            ESCAPE_OBJ_TILE = (int)eGridParams.PARAM_GRID_NUM_TILES,
            ESCAPE_OBJ_PLAYER = 1,
            ESCAPE_OBJ_COUNT = ESCAPE_OBJ_TILE + ESCAPE_OBJ_PLAYER
        }

        /// <summary>
        /// Each save file starts with its own version short. loadGame, loadScore, loadIntro and
        /// loadIntroAttempt ignore a file whose version differs, so bumping a value discards
        /// existing files of that kind.
        /// </summary>
        public const ushort saveOptionsVersion = 1;
        public const ushort saveIntroVersion = 1;
        public const ushort saveIntroAttemptVersion = 1;
        public const ushort saveGameVersion = 2;
        public const ushort saveScoreVersion = 1;
        /// <summary>
        /// Set by createInstance; getInstance returns null before that.
        /// </summary>
        private static EscapeGameManager g_instance;
        /// <summary>
        /// Held only while in MENU (see setTombstoneState), and cleared by the next MENU step once
        /// it has been acted on.
        /// </summary>
        private EscapeTombstoneState m_pTombstoneState;
        /// <summary>
        /// Alpha of the loading view, moved in 0.2 steps by LoadStart and LoadEnd.
        /// </summary>
        private float m_fAlphaLoad;
        private bool m_bNewGame;
        /// <summary>
        /// Whether LoadStart has done its first-call setup for the current fade; cleared when a
        /// fade-out completes.
        /// </summary>
        private bool m_bLoaded;
        private string m_pSaveFilename;
        private bool m_bTouchMoved;
        private eGameState m_eGameState;
        private eGameMode m_eGameMode;
        private float m_fGameTime;
        private escPlayer m_pPlayer;
        /// <summary>
        /// Moves read back from a saved game by loadGame and replayed one by one in the START
        /// state. m_iTotalLastMoves is their count, and a nonzero count is what sends WAITING to
        /// START.
        /// </summary>
        private byte[] m_iMoveLastList;
        private int m_iTotalLastMoves;
        /// <summary>
        /// Answer moves as eDirection codes, stored in reverse play order so that the OVER state
        /// reads them from the end (see updateAutoMoveBackward).
        /// </summary>
        private byte[] m_iMoveSolutionList;
        /// <summary>
        /// Cursor shared by the forward replay, which counts up from 0, and the backward answer,
        /// which counts down from m_iTotalTiles - 1.
        /// </summary>
        private int m_iMovesIndex;
        /// <summary>
        /// Number of lit tiles in the level, one more than the number of jumps. getTilesLeft
        /// subtracts the jumps made, so a result of 1 means solved.
        /// </summary>
        private int m_iTotalTiles;

        /// <summary>
        /// One score per eGameMode value; updateScore writes only the INTRO, EASY, MEDIUM and HARD
        /// slots.
        /// </summary>
        private int[] m_iGameModeScore = new int[(int)eGameMode.GAME_MODE_COUNT];

        /// <summary>
        /// Seed of the level whose answer was last shown. A win on that seed is never scored, and
        /// saveGame discards its save.
        /// </summary>
        private int m_iLastSolutionSeed;
        /// <summary>
        /// Seed of the last random level that earned a point, so replaying the same layout cannot
        /// score twice; it is saved with the game.
        /// </summary>
        private int m_iLastScoredSeed;
        /// <summary>
        /// Seed of the accepted generator attempt for the current random level, which restart
        /// reuses to regenerate it.
        /// </summary>
        private int m_iLevelSeed;
        private int m_iLevelIntroNum;
        /// <summary>
        /// Board rectangle for random levels, set by initRandomLevel: minimum inclusive, maximum
        /// exclusive.
        /// </summary>
        private int m_iBoardSizeMinX;
        private int m_iBoardSizeMinY;
        private int m_iBoardSizeMaxX;
        private int m_iBoardSizeMaxY;
        /// <summary>
        /// Bounds on path length: generation stops after m_iJumpsMax jumps and is retried while the
        /// level has fewer than m_iJumpsMin tiles. m_iJumpSizeMax is the longest single jump for
        /// the current attempt.
        /// </summary>
        private int m_iJumpsMin;
        private int m_iJumpsMax;
        private int m_iJumpSizeMax;
        private int m_iNextLevelAmount;

        private bool m_bLoadLevelSaveData;
        private bool m_bUsePlayerOriginalPos;
        private bool m_bResumeGame;
        private bool m_bInGame;
        private bool m_bSkipFadeOut;
        private int m_iSaveGame;
        private uint m_iSelectedLevel;
        private uint m_iCurrentHud;
        /// <summary>
        /// Set when the app is deactivated while already paused, so that BecomeActive keeps the
        /// pause the player chose.
        /// </summary>
        private bool m_bManualPaused;
        private bool m_bPaused;
        /// <summary>
        /// Set by Terminate before its save, so that saveGame keeps solved, lost or answer-shown
        /// progress instead of wiping it. Nothing here clears it.
        /// </summary>
        private bool m_bTerminatingApp;

        /// <summary>
        /// Per-intro-level completion flags. updateScore counts them into the INTRO score, and
        /// saveIntro and loadIntro persist them.
        /// </summary>
        private bool[] m_bLevelIntroCompleted = new bool[(int)eGridParams.PARAM_INTRO_LEVELS_COUNT];

        /// <summary>
        /// The same tile objects are also referenced from m_pEscObj at matching indices.
        /// </summary>
        private escTile[] m_pTile = new escTile[(int)eGridParams.PARAM_GRID_NUM_TILES];
        private escObject[] m_pEscObj = new escObject[(int)eObjParams.ESCAPE_OBJ_COUNT];

        /// <summary>
        /// Scratch buffers reused by randomizeDirectionList and randomizeDistanceList. The arrays
        /// those methods return are these fields, so each call overwrites the previous result.
        /// m_eDistance has room for a jump size of up to 12.
        /// </summary>
        private byte[] m_eDirection = new byte[4];
        private byte[] m_eDistance = new byte[12];

        /// <summary>
        /// Time carried between frames for the fixed-step loop in Update. It is static, so every
        /// instance shares it.
        /// </summary>
        private static float g_fUpdateTime;

        /// <summary>
        /// Screens indexed by eView, created in SetupLong.
        /// </summary>
        private itrHudView[] m_pEscapeView = new itrHudView[(int)eView.VIEW_COUNT];

        /*
         * Escape Screens
         */
        private AboutView m_pAboutView;
        /// <summary>
        /// Created in Setup before SetupLong runs, and registered there as the engine HUD.
        /// </summary>
        private EscapeHudView m_pEscapeHudView;
        private AchievementManager m_pAchievementManager;

        /*
         * Escape Screens
         */
        public EscapeUpsellPopup UpsellPopup { get { return (EscapeUpsellPopup)m_pEscapeView[(int)eView.VIEW_UPSELL]; } }
        public EscapeMainMenuView MainMenu { get { return (EscapeMainMenuView)m_pEscapeView[(int)eView.VIEW_MAIN_MENU]; } }
        public EscapeAchievementsView AchievementsView { get { return (EscapeAchievementsView)m_pEscapeView[(int)eView.VIEW_ACHIEVEMENTS]; } }
        public EscapeExitGameView ExitGameView { get { return (EscapeExitGameView)m_pEscapeView[(int)eView.VIEW_EXIT_GAME]; } }
        public OptionsView OptionsView { get { return (OptionsView)m_pEscapeView[(int)eView.VIEW_OPTIONS]; } }

        /// <summary>
        /// Private, so instances come only from createInstance. Fields not set here, such as
        /// m_bPaused, start at their default of false or zero.
        /// </summary>
        private EscapeGameManager()
        {
            m_iNextLevelAmount = 0;
            m_bLoadLevelSaveData = false;
            m_bUsePlayerOriginalPos = false;
            m_bResumeGame = false;
            m_bInGame = false;
            m_bLoaded = false;
            m_bSkipFadeOut = false;
            m_iSaveGame = 0;
            m_iSelectedLevel = 0;
            m_iCurrentHud = 0;
            m_iLevelIntroNum = 0;
            m_pSaveFilename = null;
            m_bTouchMoved = false;
            m_bManualPaused = false;

            m_eGameState = eGameState.GAME_STATE_IDLE;
            m_eGameMode = eGameMode.GAME_MODE_FIRST_TIME;
        }

        /// <summary>
        /// Each call builds a new manager and makes it the one that getInstance returns.
        /// </summary>
        public static EscapeGameManager createInstance()
        {
            EscapeGameManager pInstance = new EscapeGameManager();
            if (pInstance == null)
            {
                return null;
            }
            g_instance = pInstance;
            return pInstance;
        }

        public static EscapeGameManager getInstance()
        {
            return g_instance;
        }

        /// <summary>
        /// Saves only when a level is in play or over. The termination flag makes saveGame write
        /// the board and moves even when the level is solved, lost or showing its answer, so a
        /// later launch can resume it.
        /// </summary>
        override public void Terminate()
        {
            if (m_eGameState == eGameState.GAME_STATE_PLAY || m_eGameState == eGameState.GAME_STATE_OVER)
            {
                m_bTerminatingApp = true;
                saveGame();
            }
        }

        override public void ReceiveMemoryWarning()
        { }

        /// <summary>
        /// HUD input is reset whenever the app deactivates. If a pause is already active,
        /// m_bManualPaused records it so that BecomeActive leaves it in place; otherwise
        /// deactivation pauses the game itself.
        /// </summary>
        override public void ResignActive()
        {
            if (EngineManager.Instance.GetHud() != null)
            {
                EngineManager.Instance.GetHud().ResetInput();
            }

            if (m_bPaused)
            {
                m_bManualPaused = true;
                return;
            }

            m_bPaused = true;
        }

        /// <summary>
        /// Unpauses only when the pause came from ResignActive, then clears the flag for the next
        /// cycle. On leaving trial mode, the main menu and pause screens receive
        /// onPurchaseFullVersion.
        /// </summary>
        override public void BecomeActive(bool bUpdateFromTrialMode)
        {
            if (!m_bManualPaused)
            {
                m_bPaused = false;
            }

            m_bManualPaused = false;
            if (bUpdateFromTrialMode)
            {
                ((EscapeMainMenuView)m_pEscapeView[(int)eView.VIEW_MAIN_MENU]).onPurchaseFullVersion();
                ((PauseView)m_pEscapeView[(int)eView.VIEW_PAUSE]).onPurchaseFullVersion();
            }
        }

        override public void Accelerometer()
        { }

        /// <summary>
        /// LoadStart is called for its first-call work: loading the loading-screen images and
        /// showing that view and the black background. Its first step leaves alpha at 0.8, which is
        /// then overwritten so the loading view starts fully transparent. The HUD must be created
        /// and registered first because LoadStart goes through it.
        /// </summary>
        override public void Setup()
        {
            m_pEscapeHudView = EscapeHudView.createInstance();
            EngineManager.Instance.SetHud(m_pEscapeHudView);
            LoadStart();
            m_pEscapeHudView.LoadingView.setAlpha(0);
            m_fAlphaLoad = 0;
        }

        /// <summary>
        /// Creation order matters here. The tiles and the player must exist before EscapeGameView
        /// receives m_pEscObj. The score and intro arrays are zeroed before their files load, so a
        /// missing or rejected file leaves zeros.
        /// </summary>
        override public void SetupLong()
        {
            m_pEscapeHudView.Setup();
            loadImages();
            loadFunctions();

            m_pAboutView = AboutView.createInstance();
            m_pEscapeView[(int)eView.VIEW_GENERIC_POPUP] = GenericPopupView.createInstance();

            // Tile i goes into the same index of both arrays, so m_pEscObj[i] is tile i for i from
            // 0 to 143.
            for (int i = 0; i < (int)eGridParams.PARAM_GRID_NUM_TILES; ++i)
            {
                m_pTile[i] = escTile.createInstance();
                m_pEscObj[i] = m_pTile[i];
            }

            m_pPlayer = escPlayer.createInstance();
            // Slot 144, the tile count, holds the player.
            m_pEscObj[(int)eObjParams.ESCAPE_OBJ_TILE] = m_pPlayer;

            m_pEscapeView[(int)eView.VIEW_GAME] = EscapeGameView.createInstance(m_pEscObj);
            LoadHudView(m_pEscapeView[(int)eView.VIEW_GAME],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_INGAMEHUD));

            m_pEscapeView[(int)eView.VIEW_MAIN_MENU] = EscapeMainMenuView.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_MAIN_MENU],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_MAINMENU));

            m_pEscapeView[(int)eView.VIEW_HOWTO] = EscapeHowToView.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_HOWTO],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_HOWTO));

            m_pEscapeView[(int)eView.VIEW_SELECT_MODE] = EscapeSelectModeView.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_SELECT_MODE],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_MODESELECT));

            m_pEscapeView[(int)eView.VIEW_OPTIONS] = OptionsView.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_OPTIONS],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_OPTIONSMENU));

            m_pEscapeView[(int)eView.VIEW_PAUSE] = PauseView.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_PAUSE],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_PAUSEMENU));

            m_pEscapeView[(int)eView.VIEW_PREV_DATA] = EscapePrevDataView.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_PREV_DATA],
                EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_RESUMESCREEN));

            // The achievements and exit screens are created without a UI config file, unlike the
            // others.
            m_pEscapeView[(int)eView.VIEW_ACHIEVEMENTS] = EscapeAchievementsView.createInstance();

            m_pEscapeView[(int)eView.VIEW_EXIT_GAME] = EscapeExitGameView.createInstance();

            m_pEscapeView[(int)eView.VIEW_UPSELL] = EscapeUpsellPopup.createInstance();
            LoadHudView(m_pEscapeView[(int)eView.VIEW_UPSELL],
               EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_UPSELLPOPUP));

            m_pAchievementManager = AchievementManager.createInstance();
            loadGameOptions();

            PhysicsView.getInstance().setLoadLevelHash(EngineManager.Instance.g_iStartLevelHash, true);

            // Starts at the main menu, in MENU state, with the first intro mode selected.
            ViewManager.getInstance().pushView(m_pEscapeView[(int)eView.VIEW_MAIN_MENU], false);
            setGameState(eGameState.GAME_STATE_MENU);
            m_eGameMode = eGameMode.GAME_MODE_INTRO;
            m_fAlphaLoad = 0;

            for (int i = 0; i < (int)eGameMode.GAME_MODE_COUNT; ++i)
            {
                m_iGameModeScore[i] = 0;
            }
            // Overwrites the zeros with the saved scores when escape_score.dat is present and
            // valid.
            loadScore();

            // Set after loadScore, so an intro number migrated from an old score file survives
            // only in the attempt file.
            m_iLevelIntroNum = 0;
            for (int i = 0; i < (int)eGridParams.PARAM_INTRO_LEVELS_COUNT; ++i)
            {
                m_bLevelIntroCompleted[i] = false;
            }
            loadIntro();
        }

        /// <summary>
        /// cleanGameState sees the outgoing state, and the new state is stored before initGameState
        /// runs. So a false return, which initGameState gives for every state except IDLE, MENU,
        /// LOADING and PLAY, does not undo the change. Callers here ignore the result.
        /// </summary>
        public bool setGameState(eGameState eNewState)
        {
            if (cleanGameState(eNewState) == false)
            {
                return false;
            }
            m_eGameState = eNewState;
            if (initGameState() == false)
            {
                return false;
            }
            return true;
        }

        private bool initGameState()
        {
            switch (m_eGameState)
            {
                case eGameState.GAME_STATE_IDLE:
                    break;
                case eGameState.GAME_STATE_MENU:
                    break;
                case eGameState.GAME_STATE_LOADING:
                    break;
                case eGameState.GAME_STATE_PLAY:
                    break;

                default:
                    return false;
            }
            return true;
        }

        private bool cleanGameState(eGameState eNewState)
        {
            switch (m_eGameState)
            {
                case eGameState.GAME_STATE_IDLE:
                    break;
                case eGameState.GAME_STATE_MENU:
                    break;
                case eGameState.GAME_STATE_LOADING:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Nothing runs until the physics view reports its normal state. The HUD and view manager
        /// update every frame even while paused; only updateGame is gated by m_bPaused and the
        /// fixed-step loop.
        /// </summary>
        public override void Update(float fElapsedTime)
        {
            if (!PhysicsView.getInstance().isNormalState())
            {
                return;
            }

            m_pEscapeHudView.Update(fElapsedTime);
            ViewManager.getInstance().Update(fElapsedTime);

            if (!m_bPaused)
            {
                g_fUpdateTime += fElapsedTime;
                int count = 0;
                // Fixed 30 ms steps. At most three steps run per frame, and any leftover backlog
                // is dropped so that a long stall does not trigger a burst of catch-up updates.
                // For example, with 100 units pending, three steps run and the remaining 10 are
                // discarded.
                while (g_fUpdateTime >= itlConstants.GAME_ELAPSED_TIME)
                {
                    updateGame(itlConstants.GAME_ELAPSED_TIME);
                    g_fUpdateTime -= itlConstants.GAME_ELAPSED_TIME;
                    ++count;
                    if (count > 2)
                    {
                        g_fUpdateTime = 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// One fixed step of the state machine. The engine HUD update at the end runs whatever the
        /// state.
        /// </summary>
        private void updateGame(float fElapsedTime)
        {
            switch (m_eGameState)
            {
                case eGameState.GAME_STATE_LOADING:
                    // LOADING reuses the game view when it is already on top, reloading its
                    // images, and pushes it otherwise. It then hands over to WAITING on the next
                    // step.
                    if (ViewManager.getInstance().isCurrentView(GetHudView(eView.VIEW_GAME)))
                    {
                        ((itrBaseView)GetHudView(eView.VIEW_GAME)).initImages();
                    }
                    else
                    {
                        ViewManager.getInstance().pushView(GetHudView(eView.VIEW_GAME), false);
                    }
                    setGameState(eGameState.GAME_STATE_WAITING);
                    break;

                case eGameState.GAME_STATE_WAITING:
                    // Force garbage cleanup before starting game
                    System.GC.Collect();
                    // Only loadGame leaves m_iTotalLastMoves above zero, because both level
                    // builders reset it. A fresh level therefore goes straight to PLAY, while a
                    // loaded save first replays its moves.
                    if (m_iTotalLastMoves > 0)
                    {
                        setGameState(eGameState.GAME_STATE_START);
                        m_iMovesIndex = 0;
                    }
                    else
                    {
                        setGameState(eGameState.GAME_STATE_PLAY);
                    }
                    break;

                case eGameState.GAME_STATE_START:
                    // Feeds one saved move whenever the player has stopped, until the jump count
                    // reaches the saved total.
                    if (m_pPlayer.m_iTilesJumped < m_iTotalLastMoves)
                    {
                        updateAutoMoveForward(m_iMoveLastList, m_iTotalLastMoves);
                    }
                    else
                    {
                        // A single zero byte marks the save as used. loadGame rejects files of one
                        // byte or less, so the replayed state is not loaded a second time.
                        FileIO pFile = FileIO.createInstance(1, "escape_game.dat");

                        if (pFile != null)
                        {
                            pFile.writeByte(0);
                            FileIO.close(pFile);
                        }

                        setGameState(eGameState.GAME_STATE_PLAY);
                    }
                    break;

                case eGameState.GAME_STATE_PLAY:
                    updatePlayState(fElapsedTime);
                    break;

                case eGameState.GAME_STATE_OVER:
                    // Display the answer
                    if (m_pPlayer.m_iTilesJumped < m_iTotalTiles)
                    {
                        updateAutoMoveBackward(m_iMoveSolutionList, m_iTotalTiles);
                    }
                    // Do not save data here
                    break;
                case eGameState.GAME_STATE_MENU:
                    // The tombstone is handled once and then dropped, whether or not loadGame
                    // succeeds. IN_GAME pushes the game view and goes to WAITING, which then
                    // replays the saved moves; OVER goes to NEW_GAME and moves on to a fresh
                    // level.
                    if (m_pTombstoneState != null)
                    {
                        if (m_pTombstoneState.State == (int)eResumeGameState.RESUME_GAME_IN_GAME)
                        {
                            if (loadGame())
                            {
                                ViewManager.getInstance().pushView(GetHudView(eView.VIEW_GAME), false);
                                setGameState(eGameState.GAME_STATE_WAITING);
                            }
                        }
                        else if (m_pTombstoneState.State == (int)eResumeGameState.RESUME_GAME_OVER)
                        {
                            if (EscapeGameManager.getInstance().loadGame())
                            {
                                setGameState(eGameState.GAME_STATE_NEW_GAME);
                            }
                        }
                        m_pTombstoneState = null;
                    }
                    break;

                case eGameState.GAME_STATE_RESTART:
                    // restart rebuilds the level, which sets LOADING for intro and random modes,
                    // so this branch runs once per request.
                    restart();
                    break;

                case eGameState.GAME_STATE_NEW_GAME:
                    // getNextLevel sets LOADING for a new level, or MENU when the intro set is
                    // finished.
                    getNextLevel();
                    break;

                case eGameState.GAME_STATE_RESTART_AND_SHOW_ANSWER:
                    // Force garbage cleanup before starting game
                    System.GC.Collect();
                    // Rebuilds the level from scratch, then replaces the LOADING state that
                    // restart set, which skips WAITING so no saved moves are replayed. The level
                    // seed is recorded so that a level whose answer was shown never scores.
                    restart();
                    m_iLastSolutionSeed = getLevelSeed();
                    if (ViewManager.getInstance().isCurrentView(GetHudView(eView.VIEW_GAME)))
                    {
                        ((itrBaseView)GetHudView(eView.VIEW_GAME)).initImages();
                    }
                    else
                    {
                        ViewManager.getInstance().pushView(GetHudView(eView.VIEW_GAME), false);
                    }
                    setGameState(eGameState.GAME_STATE_OVER);
                    // Example: a level with 4 tiles (3 jumps) starts the cursor at 3.
                    // updateAutoMoveBackward pre-decrements, so it reads entries 2, 1 and 0.
                    m_iMovesIndex = m_iTotalTiles - 1;
                    break;
                case eGameState.GAME_STATE_IDLE:
                case eGameState.GAME_STATE_INVALID:
                    break;
            }

            EngineManager.Instance.GetHud().Update(fElapsedTime);
        }

        /// <summary>
        /// Accumulates play time; initRandomLevel resets it to zero.
        /// </summary>
        private void updatePlayState(float fElapsedTime)
        {
            m_fGameTime += fElapsedTime;
        }

        /// <summary>
        /// Plays the answer list from its end toward index 0. It issues at most one move per call,
        /// and only while the player is stopped, so each entry waits for the previous jump to
        /// finish. It stops when the cursor reaches 0 or the player has made iListSize jumps.
        /// </summary>
        private void updateAutoMoveBackward(byte[] pList, int iListSize)
        {
            if (escPlayer.PLAYER_CTRL_STATE_STOP !=
                m_pPlayer.m_eControlState || iListSize <= m_pPlayer.m_iTilesJumped || m_iMovesIndex <= 0)
            {
                return;
            }

            switch (pList[--m_iMovesIndex])
            {
                case (byte)escPlayer.eDirection.DIRECTION_RIGHT:
                    m_pPlayer.GoRight();
                    break;
                case (byte)escPlayer.eDirection.DIRECTION_LEFT:
                    m_pPlayer.GoLeft();
                    break;
                case (byte)escPlayer.eDirection.DIRECTION_DOWN:
                    m_pPlayer.GoDown();
                    break;
                case (byte)escPlayer.eDirection.DIRECTION_UP:
                    m_pPlayer.GoUp();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replays saved moves from index 0 upward under the same one-move-while-stopped rule. The
        /// saved bytes are the ones saveGame copied from m_pPlayer.m_iMovesList, so they are
        /// compared with the player's PLAYER_CTRL_STATE_MOVE codes rather than with eDirection as
        /// in the answer list.
        /// </summary>
        private void updateAutoMoveForward(byte[] pList, int iListSize)
        {
            if (escPlayer.PLAYER_CTRL_STATE_STOP != m_pPlayer.m_eControlState || iListSize <= m_pPlayer.m_iTilesJumped)
            {
                return;
            }
            switch (pList[m_iMovesIndex++])
            {
                case escPlayer.PLAYER_CTRL_STATE_MOVE_LEFT:
                    m_pPlayer.GoLeft();
                    break;
                case escPlayer.PLAYER_CTRL_STATE_MOVE_RIGHT:
                    m_pPlayer.GoRight();
                    break;
                case escPlayer.PLAYER_CTRL_STATE_MOVE_UP:
                    m_pPlayer.GoUp();
                    break;
                case escPlayer.PLAYER_CTRL_STATE_MOVE_DOWN:
                    m_pPlayer.GoDown();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Views render first and the HUD after them.
        /// </summary>
        public override void Render()
        {
            ViewManager.getInstance().Render();

            m_pEscapeHudView.Render();
        }

        private void SetupLoadedLevel()
        {
            m_pEscapeHudView.setupForInGame();
        }

        private void SetupLoadedMenuLevel()
        {
            m_pEscapeHudView.setupForMenu();
            m_bInGame = false;
        }

        public override void LevelLoad()
        {
        }

        /// <summary>
        /// Stops all sounds and resets the HUD when a level unloads.
        /// </summary>
        public override void LevelUnload()
        {
            EngineManager.Instance.GetAudioManager().StopAllSounds(true);

            m_pEscapeHudView.Reset();
        }

        public void SaveState()
        { }

        /// <summary>
        /// Fade-out of the loading screen, called repeatedly until it returns true. The first call
        /// of a fade loads the loading images, shows that view over a black background and sets
        /// alpha to 1. Each call then lowers alpha by 0.2, so a full fade takes about five calls.
        /// m_bSkipFadeOut finishes the fade on the next call, and completion clears m_bLoaded so
        /// the next fade repeats the setup.
        /// </summary>
        public override bool LoadStart()
        {
            if (m_bLoaded == false)
            {
                m_pEscapeHudView.LoadingView.loadImages();
                m_pEscapeHudView.LoadingView.setHidden(false);
                m_pEscapeHudView.toggleBlackBg(true);
                m_fAlphaLoad = 1.0f;
                m_bLoaded = true;
            }

            if (m_bSkipFadeOut)
            {
                m_fAlphaLoad = 0;
                m_bSkipFadeOut = false;
            }

            if (m_fAlphaLoad <= 0)
            {
                m_fAlphaLoad = 0;
                m_pEscapeHudView.LoadingView.setAlpha(m_fAlphaLoad);
                m_bLoaded = false;
                return true;
            }

            m_fAlphaLoad -= 0.2f;
            m_pEscapeHudView.LoadingView.setAlpha(m_fAlphaLoad);
            return false;
        }

        /// <summary>
        /// Reverse fade: raises alpha by 0.2 per call while keeping the view shown. Once alpha
        /// reaches 1, it unloads the loading images, hides the view and returns true.
        /// </summary>
        public override bool LoadEnd()
        {
            if (m_fAlphaLoad >= 1.0f)
            {
                m_fAlphaLoad = 1.0f;
                m_pEscapeHudView.LoadingView.unloadImages();
                m_pEscapeHudView.LoadingView.setHidden(true);
                return true;
            }

            m_fAlphaLoad += 0.2f;
            m_pEscapeHudView.LoadingView.setHidden(false);
            m_pEscapeHudView.LoadingView.setAlpha(m_fAlphaLoad);
            return false;
        }

        /// <summary>
        /// Called at the start of restart and getNextLevel, so a rebuilt level begins unpaused.
        /// </summary>
        public override void Reset()
        {
            m_bSkipFadeOut = false;
            m_bPaused = false;

            m_pEscapeHudView.Reset();

        }

        public void SaveSize(ref uint iSize, uint iFlags)
        { }

        public void Save(FileIO pFile, uint iFlags)
        { }

        public void Load(FileIO pFile)
        { }

        public override bool LoadHudView(itrHudView pHudView, uint iConfigFilename)
        {
            return base.LoadHudView(pHudView, iConfigFilename);
        }

        private void loadFunctions()
        {
        }

        private void loadImages()
        {
            EngineManager.Instance.GetSpriteLibrary().loadGlobalTextures(new List<int>());
        }

        private void loadGameImages()
        {
        }

        /// <summary>
        /// Intro modes reload the current intro number. Random modes regenerate from m_iLevelSeed,
        /// so generation starts from the same seed as the level being replaced. Other modes only
        /// reset.
        /// </summary>
        private void restart()
        {
            Reset();

            switch (getGameMode())
            {
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_3:
                    this.initSavedLevel(getLevelNum());
                    break;

                case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                    initRandomLevel(getLevelSeed(), (byte)getGameMode());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances to the next level in the current mode.
        /// </summary>
        private void getNextLevel()
        {
            Reset();

            switch (getGameMode())
            {
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_3:
                {
                    int nextLevel = -1;
                    // Level 19 is the last intro level. Instead of loading another level, the game
                    // returns to mode selection and shows the upsell popup in trial mode or the
                    // intro-ended popup otherwise. It then resets the stored intro number to 0.
                    if (getLevelNum() + 1 == (int)eGridParams.PARAM_INTRO_LEVELS_COUNT)
                    {
                        // Save that we are done playing at the game menu
                        saveGame();
                        EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);

                        if (ViewManager.getInstance().isCurrentView(this.m_pEscapeView[(int)eView.VIEW_GAME]))
                        {
                            ((itrBaseView)m_pEscapeView[(int)eView.VIEW_GAME]).close();
                        }
                        ViewManager.getInstance().pushView(GetHudView(eView.VIEW_SELECT_MODE), false);
                        setGameState(eGameState.GAME_STATE_MENU);
                        setPaused(false);

                        if (MainApp.getInstance.IsTrialMode())
                        {
                            ViewManager.getInstance().pushView(this.UpsellPopup, false);
                        }
                        else
                        {
                            GetGenericPopupView().setPopupType(ePopupType.POPUP_INTRO_ENDED);
                            ViewManager.getInstance().pushView(GetGenericPopupView(), false);
                        }
                        m_iLevelIntroNum = 0;
                        saveIntroAttempt();

                        break;
                    }
                    else if (getLevelNum() >= 0)
                    {
                        // Example: level 7 moves to 8. The last level is handled above, so the
                        // modulo never wraps here. A negative level number leaves nextLevel at -1,
                        // which makes initSavedLevel read the attempt file.
                        nextLevel = (getLevelNum() + 1) % (int)eGridParams.PARAM_INTRO_LEVELS_COUNT;
                    }

                    this.initSavedLevel(nextLevel);
                    break;
                }
                case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                    // The clock's tick count, truncated to int, seeds a new random layout.
                    int new_seed = (int)System.DateTime.Now.Ticks;
                    initRandomLevel(new_seed, (byte)getGameMode());
                    break;
                default:
                    break;
            }
        }

        private void ResetSaveData()
        {
        }

        /// <summary>
        /// Writes escape_game.dat for the current level. Unless the app is terminating, a solved
        /// level (one tile left) or a random level whose answer was shown is replaced by a single
        /// zero byte that loadGame rejects. Nothing is written during the START replay, or in OVER
        /// unless terminating.
        /// </summary>
        public void saveGame()
        {
            FileIO pFile = null;
            uint iSize;

            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_INTRO:
                case eGameMode.GAME_MODE_INTRO_2:
                case eGameMode.GAME_MODE_INTRO_3:

                    //We should always delete user's solved level
                    if (1 == getTilesLeft() && !m_bTerminatingApp)
                    {
                        pFile = FileIO.createInstance(1, "escape_game.dat");

                        if (pFile != null)
                        {
                            pFile.writeByte(0);
                            FileIO.close(pFile);
                        }

                        return;
                    }
                    break;


                case eGameMode.GAME_MODE_EASY:
                case eGameMode.GAME_MODE_MEDIUM:
                case eGameMode.GAME_MODE_HARD:
                    //We should always delete user's solved level
                    if (1 == getTilesLeft() || m_iLastSolutionSeed == getLevelSeed())
                    {
                        if (!m_bTerminatingApp)
                        {
                            pFile = FileIO.createInstance(1, "escape_game.dat");

                            if (pFile != null)
                            {
                                pFile.writeByte(0);
                                FileIO.close(pFile);
                            }

                            return;
                        }
                    }
                    break;

                default:
                    return;
            }

            if ((eGameState.GAME_STATE_START == m_eGameState)
            || 
            ((eGameState.GAME_STATE_OVER == m_eGameState) && (!m_bTerminatingApp)))
            {
                return;
            }

            // Layout: version short (2) and mode byte (1), then the intro level (4) or two seeds
            // (8), then a move count int (4) and one byte per move. Example: an Easy level with 5
            // jumps made needs 3 + 8 + 4 + 5 = 20 bytes.
            iSize = 3;

            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_INTRO:
                case eGameMode.GAME_MODE_INTRO_2:
                case eGameMode.GAME_MODE_INTRO_3:
                    iSize += 4;
                    break;

                case eGameMode.GAME_MODE_EASY:
                case eGameMode.GAME_MODE_MEDIUM:
                case eGameMode.GAME_MODE_HARD:
                    iSize += 8;
                    break;
                default:
                    return;
            }

            iSize += 4;

            // A lost level stores a move count of 0 and no moves unless terminating, so the size
            // counts the moves only when they are written.
            if ((m_pPlayer.GetState() != escPlayer.PLAYER_STATE_DEAD_LOSS) || (m_bTerminatingApp))
            {
                iSize += (uint)m_pPlayer.m_iTilesJumped;
            }

            pFile = FileIO.createInstance(iSize, "escape_game.dat");

            pFile.writeShort(saveGameVersion);
            pFile.writeByte((byte)m_eGameMode);

            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_INTRO:
                case eGameMode.GAME_MODE_INTRO_2:
                case eGameMode.GAME_MODE_INTRO_3:
                    // An intro number outside 0 to 19 is stored as 0.
                    if (m_iLevelIntroNum >= 0 && m_iLevelIntroNum < (int)eGridParams.PARAM_INTRO_LEVELS_COUNT)
                    {
                        pFile.writeInt((uint)m_iLevelIntroNum);
                    }
                    else
                    {
                        pFile.writeInt(0);
                    }

                    break;

                case eGameMode.GAME_MODE_EASY:
                case eGameMode.GAME_MODE_MEDIUM:
                case eGameMode.GAME_MODE_HARD:
                    // The last scored seed goes first and the level seed second; loadGame reads
                    // them in this order.
                    pFile.writeInt((uint)m_iLastScoredSeed);
                    pFile.writeInt((uint)m_iLevelSeed);
                    break;
                default:
                    break;
            }

            if (m_pPlayer.GetState() == escPlayer.PLAYER_STATE_DEAD_LOSS && !m_bTerminatingApp) //Always save progress data instead of deleting it
            {
                pFile.writeInt(0);
            }
            else
            {
                pFile.writeInt((uint)(m_pPlayer.m_iTilesJumped));
                for (int iMove = 0; iMove < m_pPlayer.m_iTilesJumped; ++iMove)
                {
                    pFile.writeByte(m_pPlayer.m_iMovesList[iMove]);
                }
            }

            FileIO.close(pFile);
        }

        /// <summary>
        /// Restores the level saved by saveGame. It rebuilds the board from the intro number or the
        /// seed, sets MENU, and then reads the saved moves into m_iMoveLastList; the moves must be
        /// read after the rebuild because the rebuild resets m_iTotalLastMoves. Returns false for a
        /// missing file, the one-byte marker, a version mismatch or an unknown mode. For intro
        /// saves, initSavedLevel picks the intro mode from the level number, replacing the mode
        /// byte just read.
        /// </summary>
        public bool loadGame()
        {
            FileIO pFile;
            string sFilename = "escape_game.dat";
            pFile = FileIO.createInstance(sFilename);

            if (pFile != null)
            {
                if (pFile.getLength() <= 1)
                {
                    FileIO.close(pFile);
                    return false;
                }

                if (pFile.readShort() != saveGameVersion)
                {
                    FileIO.close(pFile);
                    return false;
                }

                m_eGameMode = (eGameMode)pFile.readByte();

                switch (m_eGameMode)
                {
                    case eGameMode.GAME_MODE_INTRO:
                    case eGameMode.GAME_MODE_INTRO_2:
                    case eGameMode.GAME_MODE_INTRO_3:
                        m_iLevelIntroNum = (int)pFile.readInt();
                        // A stored intro number out of range falls back to level 0.
                        if (m_iLevelIntroNum < 0 || m_iLevelIntroNum >= (int)eGridParams.PARAM_INTRO_LEVELS_COUNT)
                        {
                            m_iLevelIntroNum = 0;
                        }
                        initSavedLevel(m_iLevelIntroNum);
                        setGameState(eGameState.GAME_STATE_MENU);
                        break;

                    case eGameMode.GAME_MODE_EASY:
                    case eGameMode.GAME_MODE_MEDIUM:
                    case eGameMode.GAME_MODE_HARD:
                        m_iLastScoredSeed = (int)pFile.readInt();
                        m_iLevelSeed = (int)pFile.readInt();
                        initRandomLevel(m_iLevelSeed, (byte)m_eGameMode);
                        setGameState(eGameState.GAME_STATE_MENU);
                        break;

                    default:
                        FileIO.close(pFile);
                        return false;
                }

                m_iTotalLastMoves = (int)pFile.readInt();
                // Example: a count of 5 allocates five bytes and reads five move codes, which
                // START later feeds to updateAutoMoveForward.
                m_iMoveLastList = new byte[m_iTotalLastMoves];
                for (int i = 0; i < m_iTotalLastMoves; ++i)
                {
                    m_iMoveLastList[i] = pFile.readByte();
                }

                FileIO.close(pFile);
                return true;
            }
            return false;
        }

        public void saveGameOptions()
        {
            uint iSize = 2;
            FileIO pFile = FileIO.createInstance(iSize, "dc_options.dat");

            pFile.writeShort(saveOptionsVersion);

            FileIO.close(pFile);
        }

        public void loadGameOptions()
        {
            FileIO pFile = FileIO.createInstance("dc_options.dat");
            if (pFile == null || pFile.getLength() == 0)
            {
                FileIO.close(pFile);
                return;
            }

            short version = (short)pFile.readShort();

            FileIO.close(pFile);
        }

        /// <summary>
        /// Layout: version short, the entry count (6), then one int for each of the six eGameMode
        /// slots in enum order.
        /// </summary>
        void saveScore()
        {
            uint iSize = 2;
            iSize += 8 + (((uint)eGameMode.GAME_MODE_COUNT) * 4);

            FileIO pFile = FileIO.createInstance(iSize, "escape_score.dat");

            pFile.writeShort(saveScoreVersion);

            pFile.writeInt((uint)eGameMode.GAME_MODE_COUNT);

            for (int iMode = 0; iMode < (int)eGameMode.GAME_MODE_COUNT; ++iMode)
            {
                pFile.writeInt((uint)m_iGameModeScore[iMode]);
            }

            FileIO.close(pFile);
        }

        /// <summary>
        /// Loads the per-mode scores. A file with the current count of 6 fills the array directly,
        /// and a count of 4 is the older intro, easy, medium and hard layout, mapped to those
        /// slots. Any other count leaves the scores untouched.
        /// </summary>
        void loadScore()
        {
            FileIO pFile = FileIO.createInstance("escape_score.dat");

            if (pFile == null || pFile.getLength() <= 1)
            {
                FileIO.close(pFile);
                return;
            }

            if (pFile.readShort() != saveScoreVersion)
            {
                FileIO.close(pFile);
                return;
            }

            int count = (int)pFile.readInt();

            if (count == (int)eGameMode.GAME_MODE_COUNT)
            {
                for (int i = 0; i < count; ++i)
                {
                    m_iGameModeScore[i] = (int)pFile.readInt();
                }
            }
            //Migrate from old version
            else if (count == 4)
            {
                m_iGameModeScore[(int)(eGameMode.GAME_MODE_INTRO)] = (int)pFile.readInt();
                m_iGameModeScore[(int)(eGameMode.GAME_MODE_EASY)] = (int)pFile.readInt();
                m_iGameModeScore[(int)(eGameMode.GAME_MODE_MEDIUM)] = (int)pFile.readInt();
                m_iGameModeScore[(int)(eGameMode.GAME_MODE_HARD)] = (int)pFile.readInt();

                // The old intro score is taken as the intro level number and written to the
                // attempt file, since SetupLong resets m_iLevelIntroNum to 0 right after this
                // load.
                m_iLevelIntroNum = m_iGameModeScore[(int)(eGameMode.GAME_MODE_INTRO)];
                //Store the intro progress taken from the old score file
                saveIntroAttempt();
            }

            FileIO.close(pFile);
        }

        /// <summary>
        /// Layout: version short, the level count (20), then one bool per intro level.
        /// </summary>
        void saveIntro()
        {
            uint iSize = 2;
            iSize += 4 + (uint)eGridParams.PARAM_INTRO_LEVELS_COUNT;

            FileIO pFile = FileIO.createInstance(iSize, "escape_intro_game.dat");

            pFile.writeShort(saveIntroVersion);
            pFile.writeInt((uint)eGridParams.PARAM_INTRO_LEVELS_COUNT);

            for (int i = 0; i < (int)eGridParams.PARAM_INTRO_LEVELS_COUNT; ++i)
            {
                pFile.writeBool(m_bLevelIntroCompleted[i]);
            }
            FileIO.close(pFile);
        }

        /// <summary>
        /// Reads the completion flags in order; flags beyond the stored count keep the false value
        /// set in SetupLong.
        /// </summary>
        void loadIntro()
        {
            FileIO pFile = FileIO.createInstance("escape_intro_game.dat");
            if (pFile == null || pFile.getLength() <= 1)
            {
                FileIO.close(pFile);
                return;
            }

            if (pFile.readShort() != saveIntroVersion)
            {
                FileIO.close(pFile);
                return;
            }

            int count = (int)pFile.readInt();
            for (int i = 0; i < count; ++i)
            {
                m_bLevelIntroCompleted[i] = pFile.readBool();
            }

            FileIO.close(pFile);
        }

        /// <summary>
        /// Layout: version short, then the intro level number as one byte, which holds 0 to 19
        /// without loss.
        /// </summary>
        public void saveIntroAttempt()
        {
            uint iSize = 2;
            iSize += 5;

            FileIO pFile = FileIO.createInstance(iSize, "escape_intro_attempt.dat");

            pFile.writeShort(saveIntroAttemptVersion);

            pFile.writeByte((byte)m_iLevelIntroNum);

            FileIO.close(pFile);
        }

        /// <summary>
        /// Falls back to level 0 when the file is missing, too short or from another version.
        /// </summary>
        void loadIntroAttempt()
        {
            FileIO pFile = FileIO.createInstance("escape_intro_attempt.dat");
            m_iLevelIntroNum = 0;

            if (pFile != null && pFile.getLength() > 1)
            {
                if (pFile.readShort() == saveIntroAttemptVersion)
                {
                    m_iLevelIntroNum = (int)pFile.readByte();
                }
            }
            FileIO.close(pFile);
        }

        public bool getPaused()
        {
            return m_bPaused;
        }

        public override void soundMenuBack()
        {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
        }

        public override void soundMenuForward()
        {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
        }

        /// <summary>
        /// Initializes the assets of every tile and of the player, then enters START. START replays
        /// saved moves when there are any; otherwise it writes the used-save marker and goes to
        /// PLAY.
        /// </summary>
        public void initGameAssets()
        {
            for (int i = 0; i < (int)eGridParams.PARAM_GRID_NUM_TILES; ++i)
            {
                m_pTile[i].InitAssets();
            }

            m_pPlayer.InitAssets();

            setGameState(eGameState.GAME_STATE_START);
        }

        /// <summary>
        /// Resets all 144 tiles to their grid coordinates. For random modes it then turns off a
        /// triangle in each corner of the board rectangle; intro modes return right after the
        /// reset.
        /// </summary>
        private void initTiles()
        {
            for (int j = 0; j < (int)eGridParams.PARAM_GRID_NUM_HIGH; ++j)
            {
                for (int i = 0; i < (int)eGridParams.PARAM_GRID_NUM_WIDE; ++i)
                {
                    getGrid(i, j).Init(i, j);
                }
            }

            // A corner triangle of size t removes (t + 1)(t + 2) / 2 tiles per corner, so Easy
            // cuts 1, Medium 3 and Hard 6. Example for Hard at the top-left: (0,0), (0,1), (0,2),
            // (1,0), (1,1) and (2,0).
            int triangleSize = 0;

            switch (getGameMode())
            {
                case eGameMode.GAME_MODE_EASY:
                    triangleSize = 0;
                    break;
                case eGameMode.GAME_MODE_MEDIUM:
                    triangleSize = 1;
                    break;
                case eGameMode.GAME_MODE_HARD:
                    triangleSize = 2;
                    break;
                default:
                    return;
            }

            for (int j = 0; j <= triangleSize; ++j)
            {
                for (int i = 0; i <= (triangleSize - j); ++i)
                {
                    getGrid(m_iBoardSizeMinX + j, m_iBoardSizeMinY + i).SetState(escTile.TILE_STATE_OFF);
                }
            }

            // The maximum edges are exclusive, hence the extra - 1: Hard's top-right corner starts
            // at x = 11.
            for (int j = 0; j <= triangleSize; ++j)
            {
                for (int i = 0; i <= (triangleSize - j); ++i)
                {
                    getGrid(m_iBoardSizeMaxX - j - 1, m_iBoardSizeMinY + i).SetState(escTile.TILE_STATE_OFF);
                }
            }

            for (int j = 0; j <= triangleSize; ++j)
            {
                for (int i = 0; i <= (triangleSize - j); ++i)
                {
                    getGrid(m_iBoardSizeMinX + j, m_iBoardSizeMaxY - i - 1).SetState(escTile.TILE_STATE_OFF);
                }
            }

            for (int j = 0; j <= triangleSize; ++j)
            {
                for (int i = 0; i <= (triangleSize - j); ++i)
                {
                    getGrid(m_iBoardSizeMaxX - j - 1, m_iBoardSizeMaxY - i - 1).SetState(escTile.TILE_STATE_OFF);
                }
            }
        }

        /// <summary>
        /// Builds intro level iLevelNum from intro_N.dat; a negative number takes the level from
        /// the attempt file instead. The mode must be set before initTiles so that initTiles takes
        /// the no-corner path. The number is saved to the attempt file so a later negative request
        /// returns to this level.
        /// </summary>
        private void initSavedLevel(int iLevelNum)
        {
            if (iLevelNum < 0)
            {
                loadIntroAttempt();
                iLevelNum = m_iLevelIntroNum;
            }

            // Picks the intro mode variant per level: 16 and 18 use INTRO_3; 3, 4, 13, 14, 15, 17
            // and 19 use INTRO_2; the rest use INTRO.
            switch (iLevelNum)
            {
                case 16:
                case 18:
                    setGameMode(eGameMode.GAME_MODE_INTRO_3);
                    break;

                case 3:
                case 4:
                case 13:
                case 14:
                case 15:
                case 17:
                case 19:
                    setGameMode(eGameMode.GAME_MODE_INTRO_2);
                    break;

                default:
                    setGameMode(eGameMode.GAME_MODE_INTRO);
                    break;
            }

            setGameState(eGameState.GAME_STATE_LOADING);
            m_iTotalLastMoves = 0;
            m_iLevelIntroNum = iLevelNum;
            saveIntroAttempt();
            initTiles();

            // For example, level 7 reads intro_7.dat from the content directory.
            string sLevelFilename = "intro_" + iLevelNum + ".dat";
            loadResourceLevel(sLevelFilename);

            // Runs after loading because it measures the tiles that received IDs.
            adjustGridPos();

            GetHudView(eView.VIEW_GAME).Reset();
        }

        /// <summary>
        /// Level file layout: an int count N, then N coordinate byte pairs, the first being the
        /// player's start. Tiles are lit with IDs from N down to 1 along the path. The answer is
        /// stored in reverse so that updateAutoMoveBackward plays it from the start onward. A count
        /// of zero or less loads nothing.
        /// </summary>
        private void loadResourceLevel(string pFileName)
        {
            elvevioInputStream pInputStream = null;

            pInputStream = elvevioInputStream.createInstance(pFileName, elvevioFileStream.eDir.DIR_CONTENT);

            int iNumberOfMoves = (int)pInputStream.readInt();
            if (iNumberOfMoves > 0)
            {
                int iPlayerX = pInputStream.readByte();
                int iPlayerY = pInputStream.readByte();

                m_pPlayer.Init(iPlayerX, iPlayerY);
                escTile pCurrentTile = getGrid(iPlayerX, iPlayerY);
                pCurrentTile.SetState(escTile.TILE_STATE_ON);
                pCurrentTile.m_iTileID = iNumberOfMoves;

                m_iMoveSolutionList = new byte[iNumberOfMoves];
                int iPrevPlayerX = iPlayerX;
                int iPrevPlayerY = iPlayerY;

                // Entry iJump - 1 is the direction from the previous pair to the current one, with
                // larger y counted as DOWN. Example with N = 3, start (2,2), then (5,2), then
                // (5,4): the IDs are 3, 2 and 1, entry 1 is RIGHT and entry 0 is DOWN, and the
                // answer replays RIGHT then DOWN.
                for (int iJump = iNumberOfMoves - 1; iJump >= 1; --iJump)
                {
                    iPlayerX = pInputStream.readByte();
                    iPlayerY = pInputStream.readByte();

                    pCurrentTile = getGrid(iPlayerX, iPlayerY);
                    pCurrentTile.SetState(escTile.TILE_STATE_ON);
                    pCurrentTile.m_iTileID = iJump;

                    if (iPlayerX - iPrevPlayerX < 0)
                    {
                        m_iMoveSolutionList[iJump - 1] = (byte)escPlayer.eDirection.DIRECTION_LEFT;
                    }
                    else if (iPlayerX - iPrevPlayerX > 0)
                    {
                        m_iMoveSolutionList[iJump - 1] = (byte)escPlayer.eDirection.DIRECTION_RIGHT;
                    }
                    else if (iPlayerY - iPrevPlayerY < 0)
                    {
                        m_iMoveSolutionList[iJump - 1] = (byte)escPlayer.eDirection.DIRECTION_UP;
                    }
                    else if (iPlayerY - iPrevPlayerY > 0)
                    {
                        m_iMoveSolutionList[iJump - 1] = (byte)escPlayer.eDirection.DIRECTION_DOWN;
                    }

                    iPrevPlayerX = iPlayerX;
                    iPrevPlayerY = iPlayerY;
                }

                // m_iTotalTiles becomes N, and the player's move buffer gets room for N moves.
                m_iTotalTiles = iNumberOfMoves;
                m_pPlayer.m_iMovesList = new byte[m_iTotalTiles];
            }
        }

        /// <summary>
        /// Swaps each of the four positions with a random one (the integer part modulo 4), giving a
        /// shuffled order in which to try directions.
        /// </summary>
        private byte[] randomizeDirectionList()
        {
            m_eDirection[0] = 0;
            m_eDirection[1] = 1;
            m_eDirection[2] = 2;
            m_eDirection[3] = 3;

            for (int i = 0; i <= 3; ++i)
            {
                int x = ((int)EngineManager.Instance.GetRandomNumber().fastRandFloat(0, 10000)) % 4;

                byte t = m_eDirection[i];
                m_eDirection[i] = m_eDirection[x];
                m_eDirection[x] = t;
            }
            return m_eDirection;
        }

        /// <summary>
        /// Fills the entries with 1 to m_iJumpSizeMax and shuffles them the same way; for example,
        /// m_iJumpSizeMax = 3 gives some order of 1, 2 and 3. Only the first m_iJumpSizeMax entries
        /// are meaningful.
        /// </summary>
        private byte[] randomizeDistanceList()
        {
            for (int i = 0; i < m_iJumpSizeMax; ++i)
            {
                m_eDistance[i] = (byte)(i + 1);
            }

            for (int i = 0; i < m_iJumpSizeMax; ++i)
            {
                int x = ((int)EngineManager.Instance.GetRandomNumber().fastRandFloat(0, 10000)) % m_iJumpSizeMax;

                byte t = m_eDistance[i];
                m_eDistance[i] = m_eDistance[x];
                m_eDistance[x] = t;
            }

            return m_eDistance;
        }

        /// <summary>
        /// Generates a random level for an Easy, Medium or Hard mode byte; any other value returns
        /// before changing anything. The board and length limits are set first. Each attempt then
        /// reseeds the shared generator, draws the maximum jump size and builds a path. An attempt
        /// with fewer than m_iJumpsMin tiles is thrown away and the next seed is drawn from the
        /// generator, so m_iLevelSeed ends as the seed of the kept attempt.
        /// </summary>
        private void initRandomLevel(int iSeed, byte iGameType)
        {
            itlRandomNumber pRandomNumber;

            switch (iGameType)
            {
                case (byte)eGameMode.GAME_MODE_EASY:
                    {
                        m_iBoardSizeMinX = (int)eEasyParams.PARAM_EASY_BOARD_LEFT;
                        m_iBoardSizeMinY = (int)eEasyParams.PARAM_EASY_BOARD_TOP;
                        m_iBoardSizeMaxX = (int)eEasyParams.PARAM_EASY_BOARD_RIGHT;
                        m_iBoardSizeMaxY = (int)eEasyParams.PARAM_EASY_BOARD_BOTTOM;
                        m_iJumpsMin = (int)eEasyParams.PARAM_EASY_MIN_TILES;
                        m_iJumpsMax = (int)eEasyParams.PARAM_EASY_MAX_TILES;
                    }
                    break;

                case (byte)eGameMode.GAME_MODE_MEDIUM:
                    {
                        m_iBoardSizeMinX = (int)eMediumParams.PARAM_MEDIUM_BOARD_LEFT;
                        m_iBoardSizeMinY = (int)eMediumParams.PARAM_MEDIUM_BOARD_TOP;
                        m_iBoardSizeMaxX = (int)eMediumParams.PARAM_MEDIUM_BOARD_RIGHT;
                        m_iBoardSizeMaxY = (int)eMediumParams.PARAM_MEDIUM_BOARD_BOTTOM;
                        m_iJumpsMin = (int)eMediumParams.PARAM_MEDIUM_MIN_TILES;
                        m_iJumpsMax = (int)eMediumParams.PARAM_MEDIUM_MAX_TILES;
                    }
                    break;

                case (byte)eGameMode.GAME_MODE_HARD:
                    {
                        m_iBoardSizeMinX = (int)eHardParams.PARAM_HARD_BOARD_LEFT;
                        m_iBoardSizeMinY = (int)eHardParams.PARAM_HARD_BOARD_TOP;
                        m_iBoardSizeMaxX = (int)eHardParams.PARAM_HARD_BOARD_RIGHT;
                        m_iBoardSizeMaxY = (int)eHardParams.PARAM_HARD_BOARD_BOTTOM;
                        m_iJumpsMin = (int)eHardParams.PARAM_HARD_MIN_TILES;
                        m_iJumpsMax = (int)eHardParams.PARAM_HARD_MAX_TILES;
                    }
                    break;

                default:
                    return;
            }

            m_pEscapeView[(int)eView.VIEW_GAME].Reset();
            setGameMode((eGameMode)iGameType);
            setGameState(eGameState.GAME_STATE_LOADING);

            do
            {
                pRandomNumber = EngineManager.Instance.GetRandomNumber();
                pRandomNumber.setSeed(iSeed);

                switch (iGameType)
                {
                    case (byte)eGameMode.GAME_MODE_EASY:
                        m_iJumpSizeMax = (int)pRandomNumber.fastRandFloat((int)eEasyParams.PARAM_EASY_JUMP_RANGE_MIN,
                            (int)eEasyParams.PARAM_EASY_JUMP_RANGE_MAX);
                        break;

                    case (byte)eGameMode.GAME_MODE_MEDIUM:
                        m_iJumpSizeMax = (int)pRandomNumber.fastRandFloat((int)eMediumParams.PARAM_MEDIUM_JUMP_RANGE_MIN,
                            (int)eMediumParams.PARAM_MEDIUM_JUMP_RANGE_MAX);
                        break;

                    case (byte)eGameMode.GAME_MODE_HARD:
                        m_iJumpSizeMax = (int)pRandomNumber.fastRandFloat((int)eHardParams.PARAM_HARD_JUMP_RANGE_MIN,
                            (int)eHardParams.PARAM_HARD_JUMP_RANGE_MAX);
                        break;

                    default:
                        return;
                }

                m_iTotalLastMoves = 0;
                m_iLevelSeed = iSeed;
                initTiles();
                createRandomLevel();

                // Example: an Easy attempt that yields 6 tiles fails the 8-tile minimum, so a new
                // seed is drawn and initTiles rebuilds the board from scratch.
                iSeed = pRandomNumber.fastRandInt();

            } while (m_iTotalTiles < m_iJumpsMin);

            adjustGridPos();

            m_fGameTime = 0.0f;
            m_bPaused = false;

            GetHudView(eView.VIEW_GAME).Reset();
        }

        /// <summary>
        /// Builds a path by random walk and lights its tiles. The walk begins on a random non-OFF
        /// tile with ID 0 and takes up to m_iJumpsMax jumps. Each jump uses the first direction and
        /// distance, tried in shuffled order, that isNextTileAvailable accepts, and the walk ends
        /// early when none fits. The player starts on the last tile, and each stored direction
        /// leads back toward the previous tile, so the answer is the list played from its end.
        /// </summary>
        private void createRandomLevel()
        {
            int iX, iY;
            escTile pCurrentTile = null;

            iX = 0;
            iY = 0;

            do
            {
                iX = (int)EngineManager.Instance.GetRandomNumber().fastRandFloat(m_iBoardSizeMinX, m_iBoardSizeMaxX);
                iY = (int)EngineManager.Instance.GetRandomNumber().fastRandFloat(m_iBoardSizeMinY, m_iBoardSizeMaxY);
                pCurrentTile = getGrid(iX, iY);
            } while (pCurrentTile.GetState() == escTile.TILE_STATE_OFF);
            pCurrentTile.SetState(escTile.TILE_STATE_ON);

            // 99 matches no direction, so the first jump may go any way. Afterwards the variable
            // holds the opposite of the stored direction, which rules out a jump that reverses the
            // last one.
            byte iPrevDir = 99; // A bogus starting direction
            int lastValidJump = 0;

            m_iMoveSolutionList = new byte[m_iJumpsMax];

            m_eDirection[0] = 0;
            m_eDirection[1] = 1;
            m_eDirection[2] = 2;
            m_eDirection[3] = 3;

            pCurrentTile.m_iTileID = lastValidJump;

            for (int iJump = 0; iJump < m_iJumpsMax; ++iJump)
            {
                byte[] direction = randomizeDirectionList();
                bool nextTileValid = false;

                for (int dirCount = 0; dirCount < (int)escPlayer.eDirection.DIRECTION_COUNT; ++dirCount)
                {
                    byte[] distance = randomizeDistanceList();

                    for (int jumpSize = 0; jumpSize < m_iJumpSizeMax; ++jumpSize)
                    {
                        if (iPrevDir != direction[dirCount] &&
                           (isNextTileAvailable(iX, iY, (int)distance[jumpSize], direction[dirCount])))
                        {
                            switch (direction[dirCount])
                            {
                                // The walk moves opposite to the stored direction: storing RIGHT
                                // means the walk went left, since the player will later jump right
                                // to retrace it.
                                case (byte)escPlayer.eDirection.DIRECTION_RIGHT:
                                    {
                                        iX -= (int)distance[jumpSize];
                                        iPrevDir = (byte)escPlayer.eDirection.DIRECTION_LEFT;
                                    }
                                    break;
                                case (byte)escPlayer.eDirection.DIRECTION_LEFT:
                                    {
                                        iX += (int)distance[jumpSize];
                                        iPrevDir = (byte)escPlayer.eDirection.DIRECTION_RIGHT;
                                    }
                                    break;
                                case (byte)escPlayer.eDirection.DIRECTION_DOWN:
                                    {
                                        iY -= (int)distance[jumpSize];
                                        iPrevDir = (byte)escPlayer.eDirection.DIRECTION_UP;
                                    }
                                    break;
                                case (byte)escPlayer.eDirection.DIRECTION_UP:
                                    {
                                        iY += (int)distance[jumpSize];
                                        iPrevDir = (byte)escPlayer.eDirection.DIRECTION_DOWN;
                                    }
                                    break;
                                default:
                                    return;
                            }

                            m_iMoveSolutionList[lastValidJump] = direction[dirCount];

                            pCurrentTile = getGrid(iX, iY);
                            pCurrentTile.SetState(escTile.TILE_STATE_ON);
                            pCurrentTile.m_iTileID = ++lastValidJump;

                            nextTileValid = true;
                            // Setting the counters to their limits ends the distance and direction
                            // loops once a jump is placed.
                            jumpSize = m_iJumpSizeMax;
                        }
                    }
                    if (nextTileValid)
                    {
                        dirCount = (int)escPlayer.eDirection.DIRECTION_COUNT;
                    }
                }
                if (!nextTileValid)
                {
                    // No direction fit, so the walk stops here.
                    iJump = m_iJumpsMax;
                }
            }

            // There is one more tile than jumps: 10 jumps light 11 tiles.
            m_iTotalTiles = lastValidJump + 1;
            m_pPlayer.m_iMovesList = new byte[m_iTotalTiles];
            m_pPlayer.Init(iX, iY);
        }

        /// <summary>
        /// Checks a jump of iDistance from (x, y) for the generator. The direction is the one the
        /// player will use later, so RIGHT checks the tiles to the left of x. The landing tile must
        /// be inside the board (minimum inclusive, maximum exclusive) and INACTIVE, and no tile
        /// between it and (x, y) may be ON; OFF tiles may be jumped over. Example: x = 5, distance
        /// 3 and RIGHT land at x = 2 and scan x 2 to 4.
        /// </summary>
        private bool isNextTileAvailable(int x, int y, int iDistance, byte iMoveDirection)
        {
            int iMinX = x, iMinY = y, iMaxX = x, iMaxY = y, finalCheckX = x, finalCheckY = y;

            switch (iMoveDirection)
            {
                case (byte)escPlayer.eDirection.DIRECTION_RIGHT:
                    iMinX = x - iDistance;
                    if (iMinX < m_iBoardSizeMinX)
                    {
                        return false;
                    }

                    iMaxX = x - 1;
                    finalCheckX = iMinX;
                    break;

                case (byte)escPlayer.eDirection.DIRECTION_LEFT:
                    iMaxX = x + iDistance;
                    if (iMaxX >= m_iBoardSizeMaxX)
                    {
                        return false;
                    }

                    iMinX = x + 1;
                    finalCheckX = iMaxX;
                    break;

                case (byte)escPlayer.eDirection.DIRECTION_DOWN:
                    iMinY = y - iDistance;
                    if (iMinY < m_iBoardSizeMinY)
                    {
                        return false;
                    }

                    iMaxY = y - 1;
                    finalCheckY = iMinY;
                    break;

                case (byte)escPlayer.eDirection.DIRECTION_UP:
                    iMaxY = y + iDistance;
                    if (iMaxY >= m_iBoardSizeMaxY)
                    {
                        return false;
                    }

                    iMinY = y + 1;
                    finalCheckY = iMaxY;
                    break;

                default:
                    return false;
            }

            if (escTile.TILE_STATE_INACTIVE != getGrid(finalCheckX, finalCheckY).GetState())
            {
                return false;
            }
            //Check invalid conditions, except final one
            for (int iTileX = iMinX; iTileX <= iMaxX; ++iTileX)
            {
                for (int iTileY = iMinY; iTileY <= iMaxY; ++iTileY)
                {
                    if (escTile.TILE_STATE_ON == getGrid(iTileX, iTileY).GetState())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Centers the level. It takes the bounding box of the screen positions of tiles with an ID
        /// of 0 or more, then offsets every tile and the player by the gap between the player's
        /// grid center and the middle of the box. The minimum starts from the screen dimensions so
        /// that any on-screen tile position lowers it.
        /// </summary>
        private void adjustGridPos()
        {
            Vector2 minTile = new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth());
            Vector2 maxTile = Vector2.Zero;

            for (int i = 0; i < (int)eGridParams.PARAM_GRID_NUM_TILES; ++i)
            {
                if (m_pTile[i].m_iTileID >= 0)
                {
                    Vector2 tilePosition = m_pTile[i].GetGridScreenPos();
                    if (tilePosition.X < minTile.X)
                        minTile.X = tilePosition.X;

                    if (tilePosition.X > maxTile.X)
                        maxTile.X = tilePosition.X;

                    if (tilePosition.Y < minTile.Y)
                        minTile.Y = tilePosition.Y;

                    if (tilePosition.Y > maxTile.Y)
                        maxTile.Y = tilePosition.Y;
                }
            }
            Vector2 PlayerPosition = m_pPlayer.GetGridCenter();
            Vector2 PlayerSize = m_pPlayer.GetGridHalfSize();

            // Example: tiles spanning x 100 to 300 give a middle of 200, and with the player
            // center at 240 the offset is 40.
            float middleX = ((maxTile.X - minTile.X) * 0.5f) + minTile.X;
            float middleY = ((maxTile.Y - minTile.Y) * 0.5f) + minTile.Y;

            Vector2 diffPosition = new Vector2(PlayerPosition.X - middleX, PlayerPosition.Y - middleY);

            for (int i = 0; i < (int)eGridParams.PARAM_GRID_NUM_TILES; ++i)
            {
                m_pTile[i].SetGridOffset(diffPosition.X, diffPosition.Y);
            }
            m_pPlayer.SetGridOffset(diffPosition.X, diffPosition.Y);
        }

        /// <summary>
        /// Scores only in PLAY. Intro levels mark the level complete on a win and recount the
        /// flags, saving both files only when the count changes. Random levels add a point to their
        /// mode slot and save it at once.
        /// </summary>
        public void updateScore()
        {
            if (EscapeGameManager.eGameState.GAME_STATE_PLAY != m_eGameState)
            {
                return;
            }

            switch (getGameMode())
            {
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_3:
                    if (escPlayer.PLAYER_STATE_DEAD_WIN == m_pPlayer.GetState())
                    {
                        m_bLevelIntroCompleted[getLevelNum()] = true;
                    }
                    int newValue = 0;
                    for (int i = 0; i < (int)eGridParams.PARAM_INTRO_LEVELS_COUNT; ++i)
                    {
                        if (m_bLevelIntroCompleted[i])
                        {
                            newValue += 1;
                        }
                    }

                    // Example: completing a sixth distinct intro level raises the count from 5 to
                    // 6 and saves. Winning an already completed level again leaves the count at 6
                    // and writes nothing.
                    if (newValue != m_iGameModeScore[(int)eGameMode.GAME_MODE_INTRO])
                    {
                        m_iGameModeScore[(int)eGameMode.GAME_MODE_INTRO] = newValue;
                        saveIntro();
                        saveScore();
                    }
                    break;

                case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                    //We need to avoid counting
                    //victory if a replay is repeated, or if the
                    //player is watching the solution
                    if ((escPlayer.PLAYER_STATE_DEAD_WIN == m_pPlayer.GetState()) &&
                        (m_iLastScoredSeed != getLevelSeed()) &&
                        (m_iLastSolutionSeed != getLevelSeed()))
                    {
                        m_iLastScoredSeed = getLevelSeed();
                        m_iGameModeScore[(int)getGameMode()] = m_iGameModeScore[(int)getGameMode()] + 1;
                        saveScore();
                    }
                    break;
            }
        }

        /// <summary>
        /// The pause flag is set before the pause screen is pushed, so fixed-step updates stop at
        /// once.
        /// </summary>
        public void pause()
        {
            setPaused(true);
            ViewManager.getInstance().pushView(GetPauseView(), true);
        }

        /// <summary>
        /// Maps PLAY to IN_GAME and OVER to OVER; every other state resumes at the menu.
        /// </summary>
        public EscapeTombstoneState getTombstoneState()
        {
            EscapeTombstoneState pState = new EscapeTombstoneState();
            if (m_eGameState == eGameState.GAME_STATE_PLAY)
            {
                pState.setupData((int)eResumeGameState.RESUME_GAME_IN_GAME);
            }
            else if (m_eGameState == eGameState.GAME_STATE_OVER)
            {
                pState.setupData((int)eResumeGameState.RESUME_GAME_OVER);
            }
            else
            {
                pState.setupData((int)eResumeGameState.RESUME_GAME_MENU);
            }

            return pState;
        }

        /// <summary>
        /// Kept only at the menu, where a tombstoned start comes back; a game that was only left
        /// is still on screen and needs no resume.
        /// </summary>
        public void setTombstoneState(EscapeTombstoneState pState)
        {
            if (m_eGameState == eGameState.GAME_STATE_MENU)
            {
                m_pTombstoneState = pState;
            }
        }

        //Public
        public EscapeHudView GetHudView()
        { return m_pEscapeHudView; }

        public PauseView GetPauseView()
        { return (PauseView)m_pEscapeView[(int)eView.VIEW_PAUSE]; }

        public OptionsView GetOptionsView()
        { return (OptionsView)m_pEscapeView[(int)eView.VIEW_OPTIONS]; }

        public AboutView GetAboutView()
        { return m_pAboutView; }

        public GenericPopupView GetGenericPopupView()
        { return (GenericPopupView)m_pEscapeView[(int)eView.VIEW_GENERIC_POPUP]; }

        public itrHudView GetHudView(eView eEscapeView)
        { return m_pEscapeView[(int)eEscapeView]; }

        public AchievementManager getAchievementMgr()
        { return m_pAchievementManager; }

        public override bool useGlobalMusic()
        {
            return true;
        }

        /// <summary>
        /// Example: 11 tiles and 10 jumps leave 1, which saveGame treats as solved.
        /// </summary>
        public int getTilesLeft()
        {
            return m_iTotalTiles - m_pPlayer.m_iTilesJumped;
        }

        //get...
        public escObject[] getObjectList()
        {
            return m_pEscObj;
        }

        public void setPaused(bool bPaused)
        {
            m_bPaused = bPaused;
        }

        /// <summary>
        /// Row-major lookup with no bounds check: (3, 2) maps to index 27, and x and y must each be
        /// in 0 to 11.
        /// </summary>
        public escTile getGrid(int x, int y)
        {
            return m_pTile[(y * (int)eGridParams.PARAM_GRID_NUM_WIDE) + x];
        }

        public escPlayer getPlayer()
        {
            return m_pPlayer;
        }

        public eGameState getGameState()
        {
            return m_eGameState;
        }

        public int getLevelSeed()
        {
            return m_iLevelSeed;
        }

        public void setLevelNum(int iLevelNum)
        {
            m_iLevelIntroNum = iLevelNum;
        }

        public int getLevelNum()
        {
            return m_iLevelIntroNum;
        }

        public void setGameMode(eGameMode eMode)
        {
            m_eGameMode = eMode;
        }

        public eGameMode getGameMode()
        {
            return m_eGameMode;
        }

        public int getIntroScore()
        {
            return m_iGameModeScore[((int)eGameMode.GAME_MODE_INTRO)];
        }

        public int getEasyScore()
        {
            return m_iGameModeScore[((int)eGameMode.GAME_MODE_EASY)];
        }

        public int getMediumScore()
        {
            return m_iGameModeScore[((int)eGameMode.GAME_MODE_MEDIUM)];
        }

        public int getHardScore()
        {
            return m_iGameModeScore[((int)eGameMode.GAME_MODE_HARD)];
        }

        /// <summary>
        /// Tells whether a win now would change the score, using the same tests as updateScore: an
        /// intro level not yet completed, or a random seed that has neither scored nor had its
        /// answer shown.
        /// </summary>
        public bool getScoreValid()
        {
            eGameMode eMode = getGameMode();

            switch (eMode)
            {
                case eGameMode.GAME_MODE_INTRO:
                case eGameMode.GAME_MODE_INTRO_2:
                case eGameMode.GAME_MODE_INTRO_3:
                    return !(m_bLevelIntroCompleted[getLevelNum()]);

                case eGameMode.GAME_MODE_EASY:
                case eGameMode.GAME_MODE_MEDIUM:
                case eGameMode.GAME_MODE_HARD:
                    return (m_iLastScoredSeed != getLevelSeed()) &&
                        (m_iLastSolutionSeed != getLevelSeed());

                default:
                    return false;
            }
        }

        /// <summary>
        /// Goes through the game view, which must be an EscapeGameView.
        /// </summary>
        public escRipple getLastRenderedRipple()
        {
            EscapeGameView pEscapeGameView = (EscapeGameView)m_pEscapeView[(int)eView.VIEW_GAME];
            return pEscapeGameView.getLastRipple();
        }
    }
}
