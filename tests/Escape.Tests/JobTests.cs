/*
 * Drives the running game through xUnit and checks the jobs by their effects on views, texts,
 * buttons, the board, sounds and isolated-storage files. ByNameOrderer sorts a class's test cases
 * by method name, so J01 to J22 run in a fixed sequence against one shared GameFixture. Because
 * that fixture and its game live across tests, files, scores and the level number one test leaves
 * behind are what the next test starts from. xUnit builds a fresh JobTests per test, and its
 * constructor returns the game to the main menu first. The static helpers open or delete save
 * files and reach the audio manager's private effect list by reflection.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Escape;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using V = Escape.EscapeGameManager.eView;

namespace Escape.Tests
{
    /// <summary>
    /// Runs a class's tests in the order of their names (J01 .. J22).
    /// </summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        /// <summary>
        /// Sorts by method name with an ordinal comparison, so order follows character codes and
        /// not culture. The two-digit numbers are what make J02 come before J10; a name such as J2
        /// would sort after J10.
        /// </summary>
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name, System.StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// One test per row of JOBS.md, through the running game: each starts and ends on the main menu.
    /// </summary>
    [Collection(GameCollection.NAME)]
    [TestCaseOrderer("Escape.Tests.ByNameOrderer", "Escape.Tests")]
    public class JobTests
    {
        /// <summary>
        /// The collection's fixture, so this same game instance is reused by every test. Nothing
        /// here resets it except the ToMenu call in the constructor.
        /// </summary>
        private readonly GameFixture m_pGame;

        /// <summary>
        /// Runs before each test because xUnit creates a new instance per test. ToMenu gives every
        /// test the same starting view whatever the previous test left open.
        /// </summary>
        public JobTests(GameFixture pFixture)
        {
            m_pGame = pFixture;
            m_pGame.ToMenu();
        }

        private EscapeGameManager Game { get { return m_pGame.Game; } }

        /// <summary>
        /// Opens a named save file through FileIO. Callers then read fields in file order with
        /// readShort, readByte, readInt and readBool, so reads must match the layout the game
        /// writes. J03 and J15 treat a null result as a missing file.
        /// </summary>
        internal static FileIO Save(string sName)
        {
            return FileIO.createInstance(sName);
        }

        /// <summary>
        /// The existence check makes this a no-op when the file is absent, so tests can clear files
        /// that may never have been written.
        /// </summary>
        internal static void Delete(string sName)
        {
            IsolatedStorageFile pStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (pStore.FileExists(sName)) pStore.DeleteFile(sName);
        }

        /// <summary>
        /// Reads itlAudioManager's private m_pEffects list from the engine's audio manager, so the
        /// private field's name and type must stay as written. If the field is missing, GetField
        /// returns null and GetValue throws. The index is an AudioConstants effect number.
        /// </summary>
        internal static SoundEffectInstance Effect(int iIndex)
        {
            List<AudioObject> pEffects = (List<AudioObject>)typeof(itlAudioManager)
                .GetField("m_pEffects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EngineManager.Instance.GetAudioManager());
            return pEffects[iIndex].m_pSoundEffectInstance;
        }

        [Fact]
        public void J01_SplashStaysThroughAFocusChangeUntilATapThenTheMenuShows()
        {
            // These flags are recorded by the fixture while the game starts. The test only reads
            // them, so it depends on the fixture having run the splash, focus change and tap
            // sequence.
            Assert.True(m_pGame.m_bSplashAtStart, "splash at start");
            Assert.True(m_pGame.m_bSplashAfterASecond, "splash still up after a second without a tap");
            Assert.True(m_pGame.m_bSplashAfterFocus, "splash still up after the window lost focus and got it back");
            Assert.True(m_pGame.m_bNormalAfterTap, "a tap ends the splash");
            Assert.True(m_pGame.m_bMenuAfterLoad, "main menu after the loading overlay");
        }

        [Fact]
        public void J02_MainMenuShowsItsButtonsTextsAndCharacter()
        {
            itrHudView pMenu = Game.MainMenu;
            Assert.Equal("Play", m_pGame.Text(pMenu, "m_txtPlay"));
            Assert.Equal("Options", m_pGame.Text(pMenu, "m_txtOptions"));
            Assert.Equal("How to play", m_pGame.Text(pMenu, "m_txtHowTo"));
            Assert.Equal("Unlock full game", m_pGame.Text(pMenu, "m_txtPurchase"));
            // The names are the lookup keys the view uses and must match exactly, whatever their
            // style.
            foreach (string sButton in new[] { "play", "options", "howToPlay", "m_btPurchase" })
            {
                Assert.False(m_pGame.Button(pMenu, sButton).isHidden(), sButton);
            }
            // the character animates (the ripples are drawn from their controller's data)
            itlAnimationControllerData[] pAnim = (itlAnimationControllerData[])typeof(EscapeMainMenuView)
                .GetField("m_pAnimControllerData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pMenu);
            // Index 0 must exist, and index 2 is the controller whose progress is measured below.
            Assert.NotNull(pAnim[0]);
            // Joins frame and frame duration into one string, so a change in either one counts as
            // animation after the 20 frames.
            string sBefore = pAnim[2].Frame() + "," + pAnim[2].FrameDuration();
            m_pGame.Frames(20);
            Assert.NotEqual(sBefore, pAnim[2].Frame() + "," + pAnim[2].FrameDuration());
        }

        [Fact]
        public void J03_FirstPlayShowsHowToThenIntroLevelOne()
        {
            // Removing both files makes the next Play a first play. That should open the how-to
            // page instead of the resume screen or mode selection.
            Delete("escape_game.dat");
            Delete("escape_intro_attempt.dat");
            m_pGame.Play();
            Assert.True(m_pGame.IsCurrent(V.VIEW_HOWTO), "how-to page");
            m_pGame.Tap(V.VIEW_HOWTO, "howToMain");
            m_pGame.WaitPlay("intro level 1");
            // Level numbers are zero-based, so intro level 1 is 0.
            Assert.Equal(0, Game.getLevelNum());
            Assert.Equal(EscapeGameManager.eGameMode.GAME_MODE_INTRO, Game.getGameMode());
            FileIO pMarker = Save("escape_game.dat");
            // On a first run escape_game.dat holds a single byte, the marker; J12 expects the same
            // length after New game.
            Assert.True(pMarker != null && pMarker.getLength() == 1, "first-run marker");
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J04_SelectModeShowsCountsAndBackReturnsToMenu()
        {
            m_pGame.ToSelectMode();
            itrHudView pSelect = m_pGame.View(V.VIEW_SELECT_MODE);
            // The intro count is shown out of 20, while the random-mode counts are shown as bare
            // numbers.
            Assert.Equal(Game.getIntroScore() + "/20", m_pGame.Text(pSelect, "introText"));
            Assert.Equal(Game.getEasyScore().ToString(), m_pGame.Text(pSelect, "easyText"));
            Assert.Equal(Game.getMediumScore().ToString(), m_pGame.Text(pSelect, "mediumText"));
            Assert.Equal(Game.getHardScore().ToString(), m_pGame.Text(pSelect, "hardText"));
            Assert.Equal("Intro", m_pGame.Button(pSelect, "m_btnIntro").getTitleText().getString());
            Assert.Equal("Hard", m_pGame.Button(pSelect, "m_btnHard").getTitleText().getString());
            m_pGame.Tap(pSelect, "backBtn");
            // Compares references, so the menu must be the very view object the game manager
            // exposes.
            Assert.True(m_pGame.Current == Game.MainMenu, "back to the menu");
        }

        [Fact]
        public void J05_IntroLevelShowsTilesAndPlayerAndSwipesHopWithSound()
        {
            m_pGame.StartIntro();
            // Snapshots the board. The lit array is indexed row by row with 12 squares per row;
            // for example, x = 3, y = 2 is index 27.
            Board pBoard = Board.Read();
            Assert.True(pBoard.LitCount() > 1);
            // Every lit tile is a tile left to clear, including the one under the player.
            Assert.Equal(Game.getTilesLeft(), pBoard.LitCount());
            Assert.True(pBoard.m_bLit[pBoard.m_iY * 12 + pBoard.m_iX], "player on a lit tile");
            // Takes the first move of the board's solution, so the swipe is always a legal hop.
            int iDir = pBoard.Answer()[0];
            m_pGame.Swipe(iDir);
            // Checked right after the swipe, before frames advance, while the jump sound should
            // still be playing.
            Assert.Equal(SoundState.Playing, Effect(AudioConstants.AUDIO_EFFECTS_JUMP).State);
            m_pGame.UntilOrFail(m_pGame.InPlay, "the hop to end");
            Board pAfter = Board.Read();
            Assert.Equal(1, Game.getPlayer().m_iTilesJumped);
            // A hop darkens the tile it starts from, which is why a won board has exactly one lit
            // tile left.
            Assert.False(pAfter.m_bLit[pBoard.m_iY * 12 + pBoard.m_iX], "the tile left goes dark");
            Assert.NotEqual(pBoard.m_iX * 12 + pBoard.m_iY, pAfter.m_iX * 12 + pAfter.m_iY);
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J06_WinShowsTheCountAndNextLoadsTheFollowingLevel()
        {
            m_pGame.StartIntro();
            // The level number is stored after skipping ahead, so the Next step below can be
            // checked as this number plus one.
            m_pGame.NextUntilNotCompleted();
            int iLevel = Game.getLevelNum();
            m_pGame.HopAll(Board.Read().Answer());
            itrHudView pGame = m_pGame.View(V.VIEW_GAME);
            m_pGame.UntilOrFail(delegate { return !m_pGame.Button(pGame, "nextBtn").isHidden(); }, "Next");
            // One tile is left after the full answer: the tile the player ends on.
            Assert.Equal(1, Game.getTilesLeft());
            Assert.Equal("Puzzles completed: " + Game.getIntroScore() + "/20", m_pGame.Text(pGame, "completeText"));
            // Text items are found by the hash of their name, as the Text helper does.
            Assert.False(pGame.getTextByName(ELVEVIO.elvevioHash.hashValue("completeText")).isHidden());
            m_pGame.Tap(pGame, "nextBtn");
            m_pGame.WaitPlay("the next level");
            Assert.Equal(iLevel + 1, Game.getLevelNum());
            FileIO pAttempt = Save("escape_intro_attempt.dat");
            // The attempt file starts with a short that is skipped; the byte after it holds the
            // intro level to resume.
            pAttempt.readShort();
            Assert.Equal(iLevel + 1, pAttempt.readByte());
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J07_LossShowsDefeatAndRetryRebuildsTheLevel()
        {
            m_pGame.StartIntro();
            List<int> pLoss = Board.Read().FindLoss();
            // Tries the current level and up to 19 more, 20 in all, reached through the pause
            // menu's Next. It stops at the first board where FindLoss returns a losing move list.
            for (int i = 0; pLoss == null && i < 19; ++i)
            {
                m_pGame.Pause();
                m_pGame.Tap(V.VIEW_PAUSE, "m_btNext");
                m_pGame.WaitPlay("the next level");
                pLoss = Board.Read().FindLoss();
            }
            Assert.NotNull(pLoss);
            // The board key taken before the loss is compared after Retry to show the same layout
            // was rebuilt.
            string sLevel = Board.Read().Key();
            m_pGame.HopAll(pLoss);
            m_pGame.UntilOrFail(delegate { return Game.getPlayer().GetState() == escPlayer.PLAYER_STATE_DEAD_LOSS; }, "the loss");
            Assert.Equal(escPlayer.PLAYER_ANIM_DEFEAT, Game.getPlayer().GetAnimState());
            itrHudView pGame = m_pGame.View(V.VIEW_GAME);
            m_pGame.UntilOrFail(delegate { return !m_pGame.Button(pGame, "retryBtn").isHidden(); }, "Retry");
            m_pGame.Tap(pGame, "retryBtn");
            m_pGame.WaitPlay("the level again");
            Assert.Equal(sLevel, Board.Read().Key());
            // Retry also resets the jump count, so the rebuilt level starts with no moves made.
            Assert.Equal(0, Game.getPlayer().m_iTilesJumped);
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J08_PauseByMenuButtonOrBackAndResume()
        {
            m_pGame.StartIntro();
            m_pGame.Pause();
            Assert.True(Game.getPaused());
            m_pGame.Tap(V.VIEW_PAUSE, "resumeBtn");
            Assert.True(m_pGame.IsCurrent(V.VIEW_GAME) && !Game.getPaused(), "resumed");
            // Back in the game opens the pause view; Back in the pause view resumes play.
            m_pGame.Back();
            Assert.True(m_pGame.IsCurrent(V.VIEW_PAUSE) && Game.getPaused(), "Back pauses");
            m_pGame.Back();
            m_pGame.WaitPlay("Back resumes");
            Assert.False(Game.getPaused());
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J09_SolutionRestartsTheLevelAndPlaysTheAnswer()
        {
            m_pGame.StartIntro();
            string sLevel = Board.Read().Key();
            // One hop first, so the board differs from its start and Solution has to restart it.
            m_pGame.Hop(Board.Read().Answer()[0]);
            m_pGame.Pause();
            m_pGame.Tap(V.VIEW_PAUSE, "m_btSolution");
            // Waits for the game-over state that Solution enters while the answer is played.
            m_pGame.UntilOrFail(delegate { return Game.getGameState() == EscapeGameManager.eGameState.GAME_STATE_OVER; }, "the answer", 2);
            // Same key as the one read before the hop, so the level was restarted and not
            // replaced.
            Assert.Equal(sLevel, Board.Read().Key());
            m_pGame.UntilOrFail(delegate { return Game.getPlayer().GetState() == escPlayer.PLAYER_STATE_DEAD_WIN; }, "the answer to finish");
            // The played answer ends like a manual win, with one tile lit.
            Assert.Equal(1, Game.getTilesLeft());
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J10_NextAndRetryFromPause()
        {
            m_pGame.StartIntro();
            int iLevel = Game.getLevelNum();
            m_pGame.Pause();
            m_pGame.Tap(V.VIEW_PAUSE, "m_btNext");
            m_pGame.WaitPlay("the next level");
            // Next wraps around after the last intro level: from level 19, (19 + 1) % 20 gives 0.
            Assert.Equal((iLevel + 1) % 20, Game.getLevelNum());
            string sLevel = Board.Read().Key();
            m_pGame.Hop(Board.Read().Answer()[0]);
            m_pGame.Pause();
            m_pGame.Tap(V.VIEW_PAUSE, "m_btRetry");
            // Retry from pause must keep both the level number and the board layout.
            m_pGame.WaitPlay("the same level");
            Assert.Equal(sLevel, Board.Read().Key());
            Assert.Equal((iLevel + 1) % 20, Game.getLevelNum());
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J11_QuitSavesTheGameAndShowsTheMenu()
        {
            m_pGame.StartIntro();
            int iDir = Board.Read().Answer()[0];
            m_pGame.Hop(iDir);
            m_pGame.QuitToMenu();
            FileIO pFile = Save("escape_game.dat");
            // The save layout is a short version, a mode byte, a uint level number and a uint move
            // count, then one byte per move. One hop therefore gives count 1 followed by its
            // direction.
            Assert.Equal(EscapeGameManager.saveGameVersion, pFile.readShort());
            // Any intro mode's value is at most GAME_MODE_INTRO_3, so the byte is checked against
            // that bound.
            Assert.True(pFile.readByte() <= (int)EscapeGameManager.eGameMode.GAME_MODE_INTRO_3, "an intro mode");
            Assert.Equal((uint)Game.getLevelNum(), pFile.readInt());
            Assert.Equal(1u, pFile.readInt());
            Assert.Equal(iDir, pFile.readByte());
        }

        [Fact]
        public void J12_ResumeReplaysTheSavedMovesNewGameGoesToSelectMode()
        {
            m_pGame.StartIntro();
            List<int> pMoves = Board.Read().Answer();
            // Plays at most two moves but always leaves at least one, so the level is not won
            // before quitting. A five-move answer gives 2 hops; a two-move answer gives 1.
            int iHops = System.Math.Min(2, pMoves.Count - 1);
            m_pGame.HopAll(pMoves.Take(iHops));
            string sPlayed = Board.Read().Key();
            m_pGame.QuitToMenu();

            m_pGame.Play();
            itrHudView pResume = m_pGame.View(V.VIEW_PREV_DATA);
            Assert.True(m_pGame.Current == pResume, "resume screen");
            Assert.Equal("Saved game found", m_pGame.Text(pResume, "m_txtPrevLevel"));
            m_pGame.Tap(pResume, "m_btResume");
            // Resume replays the saved moves, so the wait ends only once the jump count equals the
            // hops played before quitting.
            m_pGame.UntilOrFail(delegate { return m_pGame.InPlay() && Game.getPlayer().m_iTilesJumped == iHops; }, "the moves replayed");
            Assert.Equal(sPlayed, Board.Read().Key());
            // One more hop keeps the level unfinished and the saved game non-empty, so the next
            // Play shows the resume screen again.
            m_pGame.Hop(pMoves[iHops]);
            m_pGame.QuitToMenu();

            m_pGame.Play();
            // pResume is the same view object fetched above, reused for the second visit.
            m_pGame.Tap(pResume, "m_btNewGame");
            Assert.True(m_pGame.IsCurrent(V.VIEW_SELECT_MODE), "select mode after New game");
            // New game cuts escape_game.dat back to the one-byte first-run marker.
            Assert.Equal(1u, Save("escape_game.dat").getLength());
            m_pGame.Tap(V.VIEW_SELECT_MODE, "backBtn");
        }

        [Fact]
        public void J13_ClosingMidLevelSavesTheLevelAndItsMoves()
        {
            m_pGame.StartIntro();
            int iDir = Board.Read().Answer()[0];
            m_pGame.Hop(iDir);
            // The fixture counts exits, so closing the program must raise the count by exactly
            // one.
            int iExits = m_pGame.m_iExits;
            m_pGame.CloseProgram();
            Assert.Equal(iExits + 1, m_pGame.m_iExits);
            FileIO pFile = Save("escape_game.dat");
            Assert.Equal(EscapeGameManager.saveGameVersion, pFile.readShort());
            // The mode byte is skipped here; J11 checks it.
            pFile.readByte();
            Assert.Equal((uint)Game.getLevelNum(), pFile.readInt());
            Assert.Equal(1u, pFile.readInt());
            Assert.Equal(iDir, pFile.readByte());
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J14_HelpInAnIntroLevelShowsHowToAndReturnsToTheGame()
        {
            m_pGame.StartIntro();
            m_pGame.Tap(V.VIEW_GAME, "helpBtn");
            Assert.True(m_pGame.IsCurrent(V.VIEW_HOWTO), "how-to page");
            m_pGame.Tap(V.VIEW_HOWTO, "howToMain");
            m_pGame.WaitPlay("back in the game");
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void J15_OptionsToggleSoundKeptAfterARestartAndBackSaves()
        {
            m_pGame.Tap(Game.MainMenu, "options");
            itrHudView pOptions = m_pGame.View(V.VIEW_OPTIONS);
            Assert.True(m_pGame.Current == pOptions, "options");
            // The about text only has to be present; its wording is not checked.
            Assert.False(string.IsNullOrEmpty(m_pGame.Text(pOptions, "aboutText")), "about text");
            string sBefore = m_pGame.Text(pOptions, "soundText");
            m_pGame.Tap(pOptions, "m_btSound");
            string sAfter = m_pGame.Text(pOptions, "soundText");
            // The label toggles between exactly "Sound: On" and "Sound: Off", so one tap must flip
            // it to the other.
            Assert.Equal(sBefore == "Sound: On" ? "Sound: Off" : "Sound: On", sAfter);
            itlAudioManager.eSoundOption eOption = EngineManager.Instance.GetAudioManager().getSoundOption();
            // "Sound: On" must match the AUDIO_MUSIC_GAME option, and any other option must show
            // as Off.
            Assert.Equal(sAfter == "Sound: On", eOption == itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
            // a restart reads the choice back (as EngineManager.SetupLong creates the manager)
            Assert.Equal(eOption, itlAudioManager.createInstance(pak.PAK_gameaudio_dat, EngineManager.Instance.g_szPakFile).getSoundOption());
            // A second tap puts the setting back, so later tests run with the sound choice they
            // started with.
            m_pGame.Tap(pOptions, "m_btSound");
            Assert.Equal(sBefore, m_pGame.Text(pOptions, "soundText"));
            // The options file is removed before Back, so finding it afterwards shows that Back
            // wrote it.
            Delete("dc_options.dat");
            m_pGame.Tap(pOptions, "m_btBack");
            Assert.True(m_pGame.Current == Game.MainMenu, "back to the menu");
            Assert.NotNull(Save("dc_options.dat"));

            // from the pause view too
            m_pGame.StartIntro();
            // Options opened from the pause view must return to the pause view, not to the menu.
            m_pGame.Pause();
            m_pGame.Tap(V.VIEW_PAUSE, "m_btOptions");
            Assert.True(m_pGame.Current == pOptions, "options from pause");
            m_pGame.Tap(pOptions, "m_btBack");
            Assert.True(m_pGame.IsCurrent(V.VIEW_PAUSE), "back to pause");
            // Quitting from pause ends the test on the main menu.
            m_pGame.Tap(V.VIEW_PAUSE, "m_btQuitGame");
        }

        [Fact]
        public void J16_RandomModesInTrialShowTheUpsellAndLaterClosesIt()
        {
            // Without J17's switch, Guide stays in simulated trial mode, so each random mode opens
            // the upsell instead of a level.
            m_pGame.ToSelectMode();
            string[] pButtons = { "m_btnEasy", "m_btnMedium", "m_btnHard" };
            for (int i = 0; i < 3; ++i)
            {
                m_pGame.Tap(V.VIEW_SELECT_MODE, pButtons[i]);
                Assert.True(m_pGame.Current == Game.UpsellPopup, "upsell for " + pButtons[i]);
                // The expected description is TEXT_POPUP_UPSELL_EASY plus the mode index, so the
                // three upsell strings must be consecutive text constants in easy, medium, hard
                // order.
                Assert.Equal(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL_EASY + i), m_pGame.Text(Game.UpsellPopup, "m_txtDescription"));
                m_pGame.Tap(Game.UpsellPopup, "m_btLater");
                Assert.True(m_pGame.IsCurrent(V.VIEW_SELECT_MODE), "Later closes the upsell");
            }
            m_pGame.Tap(V.VIEW_SELECT_MODE, "backBtn");
        }

        [Fact]
        public void J17_BoughtRandomModesGiveSolvableLevelsAndCountWins()
        {
            // Leaving trial mode unlocks the random modes; the finally block turns it back on so
            // later tests, such as J18's trial check, still run in trial.
            Guide.SimulateTrialMode = false;
            try
            {
                string[] pButtons = { "m_btnEasy", "m_btnMedium", "m_btnHard" };
                int[] pMin = { (int)EscapeGameManager.eEasyParams.PARAM_EASY_MIN_TILES, (int)EscapeGameManager.eMediumParams.PARAM_MEDIUM_MIN_TILES, (int)EscapeGameManager.eHardParams.PARAM_HARD_MIN_TILES };
                int[] pMax = { (int)EscapeGameManager.eEasyParams.PARAM_EASY_MAX_TILES, (int)EscapeGameManager.eMediumParams.PARAM_MEDIUM_MAX_TILES, (int)EscapeGameManager.eHardParams.PARAM_HARD_MAX_TILES };
                for (int i = 0; i < 3; ++i)
                {
                    m_pGame.StartRandom(pButtons[i]);
                    // The random modes are consecutive enum values starting at GAME_MODE_EASY,
                    // matching the button order above.
                    EscapeGameManager.eGameMode eMode = EscapeGameManager.eGameMode.GAME_MODE_EASY + i;
                    Assert.Equal(eMode, Game.getGameMode());
                    Board pBoard = Board.Read();
                    // InRange is inclusive at both ends, so the lit count may reach one more than
                    // the mode's maximum tile parameter.
                    Assert.InRange(pBoard.LitCount(), pMin[i], pMax[i] + 1);
                    int[] pScores = { Game.getEasyScore(), Game.getMediumScore(), Game.getHardScore() };
                    List<int> pMoves = pBoard.Answer();
                    // A null answer would mean the generated board has no solution.
                    Assert.NotNull(pMoves);
                    m_pGame.HopAll(pMoves);
                    itrHudView pGame = m_pGame.View(V.VIEW_GAME);
                    m_pGame.UntilOrFail(delegate { return !m_pGame.Button(pGame, "nextBtn").isHidden(); }, "Next");
                    int[] pNow = { Game.getEasyScore(), Game.getMediumScore(), Game.getHardScore() };
                    for (int j = 0; j < 3; ++j)
                    {
                        // Only the played mode's score rises, by exactly one; the other two must
                        // stay unchanged.
                        Assert.Equal(pScores[j] + (i == j ? 1 : 0), pNow[j]);
                    }
                    // Random modes show the bare count, without the intro's out-of-20 suffix.
                    Assert.Equal("Puzzles completed: " + pNow[i], m_pGame.Text(pGame, "completeText"));
                    m_pGame.QuitToMenu();
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void J18_UnlockAndUpgradeAskTheStoreAndTheGameStaysInTrial()
        {
            // Adds both store counters, so either way of asking the store counts. Each purchase
            // tap must raise the sum by exactly one.
            int iAsked = Guide.MarketplaceRequestCount + MarketplaceDetailTask.ShowCount;
            m_pGame.Tap(Game.MainMenu, "m_btPurchase");
            Assert.Equal(iAsked + 1, Guide.MarketplaceRequestCount + MarketplaceDetailTask.ShowCount);

            m_pGame.ToSelectMode();
            m_pGame.Tap(V.VIEW_SELECT_MODE, "m_btnEasy");
            m_pGame.Tap(Game.UpsellPopup, "m_btPurchase");
            Assert.Equal(iAsked + 2, Guide.MarketplaceRequestCount + MarketplaceDetailTask.ShowCount);
            // Buying from the upsell closes it and goes back to mode selection.
            Assert.True(m_pGame.IsCurrent(V.VIEW_SELECT_MODE), "the upsell closes");
            m_pGame.Tap(V.VIEW_SELECT_MODE, "m_btnIntro");
            m_pGame.WaitPlay("the intro level");

            m_pGame.Pause();
            m_pGame.Tap(V.VIEW_PAUSE, "m_btPurchase");
            Assert.Equal(iAsked + 3, Guide.MarketplaceRequestCount + MarketplaceDetailTask.ShowCount);
            // Asking the store does not end trial mode, so the menu's purchase button stays
            // visible.
            Assert.True(Guide.IsTrialMode);
            Assert.False(m_pGame.Button(Game.MainMenu, "m_btPurchase").isHidden());
            m_pGame.Tap(V.VIEW_PAUSE, "m_btQuitGame");
        }

        [Fact]
        public void J19_AfterIntroLevel20SelectModeShowsTheUpsell()
        {
            m_pGame.StartIntro();
            // Steps through the pause menu's Next until the last intro level, 19.
            while (Game.getLevelNum() < 19)
            {
                m_pGame.Pause();
                m_pGame.Tap(V.VIEW_PAUSE, "m_btNext");
                m_pGame.WaitPlay("the next level");
            }
            m_pGame.Pause();
            m_pGame.Tap(V.VIEW_PAUSE, "m_btNext");
            // Next on the last intro level shows the upsell instead of starting a level.
            m_pGame.UntilOrFail(delegate { return m_pGame.Current == Game.UpsellPopup; }, "the upsell");
            m_pGame.Tap(Game.UpsellPopup, "m_btLater");
            Assert.True(m_pGame.IsCurrent(V.VIEW_SELECT_MODE), "select mode");
            // The level number has wrapped to 0 after the last level.
            Assert.Equal(0, Game.getLevelNum());
            m_pGame.Tap(V.VIEW_SELECT_MODE, "backBtn");
        }

        [Fact]
        public void J20_BackKeyOnEachViewAndExitUpsellOnTheMenu()
        {
            m_pGame.Tap(Game.MainMenu, "options");
            m_pGame.Back();
            Assert.True(m_pGame.Current == Game.MainMenu, "options back");
            m_pGame.ToSelectMode();
            m_pGame.Back();
            Assert.True(m_pGame.Current == Game.MainMenu, "select mode back");
            m_pGame.Tap(Game.MainMenu, "howToPlay");
            Assert.True(m_pGame.IsCurrent(V.VIEW_HOWTO));
            m_pGame.Back();
            Assert.True(m_pGame.Current == Game.MainMenu, "how-to back");

            // Back on the main menu opens the upsell as an exit prompt, and its Later button is
            // titled Quit.
            m_pGame.Back();
            Assert.True(m_pGame.Current == Game.UpsellPopup, "exit upsell");
            Assert.Equal("Quit", m_pGame.Button(Game.UpsellPopup, "m_btLater").getTitleText().getString());
            int iExits = m_pGame.m_iExits;
            m_pGame.Tap(Game.UpsellPopup, "m_btLater");
            // Tapping Quit only raises the fixture's exit count, so the test can go on running.
            Assert.Equal(iExits + 1, m_pGame.m_iExits);
            // Closes the popup through the fixture's Do, so the game is not left with it open.
            m_pGame.Do(delegate { Game.UpsellPopup.close(); });
        }

        [Fact]
        public void J21_LeavingPausesReturningRestoresAndPlayGoesOn()
        {
            m_pGame.StartIntro();
            // Activating first makes the next call a real change from active to inactive.
            m_pGame.SetWindowActive(true);
            m_pGame.SetWindowActive(false);
            Assert.True(Game.getPaused(), "paused while away");
            // Leaving stores the game under the TransientState key in the phone service state;
            // returning removes that key.
            Assert.True(PhoneApplicationService.Current.State.ContainsKey("TransientState"), "tombstone stored");
            m_pGame.SetWindowActive(true);
            Assert.False(Game.getPaused(), "unpaused on return");
            Assert.False(PhoneApplicationService.Current.State.ContainsKey("TransientState"), "tombstone restored");
            List<int> pMoves = Board.Read().Answer();
            // A hop after returning shows input still works after the restore.
            m_pGame.Hop(pMoves[0]);
            m_pGame.QuitToMenu();
            // Extra frames make sure nothing brings the game view back after Quit.
            m_pGame.Frames(10);
            Assert.True(m_pGame.Current == Game.MainMenu, "still on the menu after Quit");
        }

        [Fact]
        public void J22_WinsAreKeptInTheScoreFilesAndShownInSelectMode()
        {
            m_pGame.StartIntro();
            m_pGame.NextUntilNotCompleted();
            int iLevel = Game.getLevelNum();
            m_pGame.HopAll(Board.Read().Answer());
            m_pGame.UntilOrFail(delegate { return !m_pGame.Button(m_pGame.View(V.VIEW_GAME), "nextBtn").isHidden(); }, "Next");
            m_pGame.QuitToMenu();

            FileIO pScore = Save("escape_score.dat");
            // The score file is a short version and a uint mode count, then a uint score per mode,
            // starting with the intro score.
            Assert.Equal(EscapeGameManager.saveScoreVersion, pScore.readShort());
            Assert.Equal((uint)EscapeGameManager.eGameMode.GAME_MODE_COUNT, pScore.readInt());
            Assert.Equal((uint)Game.getIntroScore(), pScore.readInt());
            FileIO pIntro = Save("escape_intro_game.dat");
            // The intro file's leading short and int are skipped. skip then passes the earlier
            // levels' entries, so readBool returns this level's completion flag.
            pIntro.readShort();
            pIntro.readInt();
            pIntro.skip((uint)iLevel);
            Assert.True(pIntro.readBool(), "the level's flag");

            m_pGame.ToSelectMode();
            // Mode selection shows the same intro score kept in the score file.
            Assert.Equal(Game.getIntroScore() + "/20", m_pGame.Text(m_pGame.View(V.VIEW_SELECT_MODE), "introText"));
            m_pGame.Tap(V.VIEW_SELECT_MODE, "backBtn");
        }
    }
}
