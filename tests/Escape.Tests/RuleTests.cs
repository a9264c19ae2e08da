/*
 * Runs the shared game through its GameFixture to check game rules end to end: generated boards,
 * solving and rebuilding from a seed, saving and resuming a random level, and reloading scores and
 * intro progress from their files. Boards are read as 144 tiles in rows of 12 with Board.Read, and
 * compared with Key. Each test starts at the menu and ends by quitting back to it, so the next
 * test finds the same state. Tests that start random levels switch trial simulation off and turn
 * it back on in a finally block. Private fields and methods of the game manager are reached by
 * reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using Escape;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using V = Escape.EscapeGameManager.eView;

namespace Escape.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the running game: generated levels, saving and resuming
    /// a level, and the score files read back as a new start reads them.
    /// </summary>
    [Collection(GameCollection.NAME)]
    public class RuleTests
    {
        /// <summary>
        /// The fixture is shared by every class in the same xUnit collection, so these tests run
        /// one at a time against one running game.
        /// </summary>
        private readonly GameFixture m_pGame;

        public RuleTests(GameFixture pFixture)
        {
            m_pGame = pFixture;
            // xUnit builds a new instance for each test, so every test starts from the menu
            // whatever the previous test left on screen.
            m_pGame.ToMenu();
        }

        private EscapeGameManager Game { get { return m_pGame.Game; } }

        [Fact]
        public void GeneratedLevelsStayOnTheBoardAreSolvedByTheirAnswerAndRebuildFromTheSeed()
        {
            // Random levels are played with trial simulation off; the finally block sets it back
            // to true even when an assertion throws.
            Guide.SimulateTrialMode = false;
            try
            {
                string[] pButtons = { "m_btnEasy", "m_btnMedium", "m_btnHard" };
                // One row for each difficulty: the left, right, top and bottom edges of its board
                // area, with right and bottom exclusive, which is why the checks below subtract 1.
                int[,] pBoard = {
                    { (int)EscapeGameManager.eEasyParams.PARAM_EASY_BOARD_LEFT, (int)EscapeGameManager.eEasyParams.PARAM_EASY_BOARD_RIGHT,
                      (int)EscapeGameManager.eEasyParams.PARAM_EASY_BOARD_TOP, (int)EscapeGameManager.eEasyParams.PARAM_EASY_BOARD_BOTTOM },
                    { (int)EscapeGameManager.eMediumParams.PARAM_MEDIUM_BOARD_LEFT, (int)EscapeGameManager.eMediumParams.PARAM_MEDIUM_BOARD_RIGHT,
                      (int)EscapeGameManager.eMediumParams.PARAM_MEDIUM_BOARD_TOP, (int)EscapeGameManager.eMediumParams.PARAM_MEDIUM_BOARD_BOTTOM },
                    { (int)EscapeGameManager.eHardParams.PARAM_HARD_BOARD_LEFT, (int)EscapeGameManager.eHardParams.PARAM_HARD_BOARD_RIGHT,
                      (int)EscapeGameManager.eHardParams.PARAM_HARD_BOARD_TOP, (int)EscapeGameManager.eHardParams.PARAM_HARD_BOARD_BOTTOM } };
                // Index i pairs each difficulty button with its row of board edges.
                for (int i = 0; i < 3; ++i)
                {
                    m_pGame.StartRandom(pButtons[i]);
                    Board pLevel = Board.Read();
                    for (int iTile = 0; iTile < 144; ++iTile)
                    {
                        if (!pLevel.m_bLit[iTile]) continue;
                        // A tile's column is iTile % 12 and its row is iTile / 12; for example,
                        // tile 30 is column 6, row 2.
                        Assert.InRange(iTile % 12, pBoard[i, 0], pBoard[i, 1] - 1);
                        Assert.InRange(iTile / 12, pBoard[i, 2], pBoard[i, 3] - 1);
                    }
                    // The seed is kept before the level is solved so that Retry can be checked
                    // against it.
                    int iSeed = Game.getLevelSeed();

                    m_pGame.Pause();
                    // The Solution button plays the level's answer; UntilOrFail waits until the
                    // player is in the win state and fails with the given text otherwise.
                    m_pGame.Tap(V.VIEW_PAUSE, "m_btSolution");
                    m_pGame.UntilOrFail(delegate { return Game.getPlayer().GetState() == escPlayer.PLAYER_STATE_DEAD_WIN; }, "the answer to win");
                    // Once the answer has been played, exactly one tile is left.
                    Assert.Equal(1, Game.getTilesLeft());

                    m_pGame.Pause();
                    m_pGame.Tap(V.VIEW_PAUSE, "m_btRetry");
                    m_pGame.WaitPlay("the level rebuilt");
                    // Retry must rebuild the same level: the seed is unchanged and the board key
                    // matches the snapshot taken before any move.
                    Assert.Equal(iSeed, Game.getLevelSeed());
                    Assert.Equal(pLevel.Key(), Board.Read().Key());
                    // Going back to the menu lets the next pass start its level with StartRandom.
                    m_pGame.QuitToMenu();
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void ARandomLevelSavedOnQuitResumesWithItsMovesReplayed()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                m_pGame.StartRandom("m_btnMedium");
                int iSeed = Game.getLevelSeed();
                List<int> pMoves = Board.Read().Answer();
                // Only the first three moves of the answer are played, so the save holds a level
                // in progress.
                m_pGame.HopAll(pMoves.GetRange(0, 3));
                string sPlayed = Board.Read().Key();
                m_pGame.QuitToMenu();

                // The file is read in the order it was written: version, game mode, one int that
                // is skipped, the seed, then the move count.
                FileIO pFile = FileIO.createInstance("escape_game.dat");
                Assert.Equal(EscapeGameManager.saveGameVersion, pFile.readShort());
                Assert.Equal((int)EscapeGameManager.eGameMode.GAME_MODE_MEDIUM, pFile.readByte());
                // This int is not checked; it is read only to move on to the seed.
                pFile.readInt();
                Assert.Equal((uint)iSeed, pFile.readInt());
                // Three moves were made before quitting, so the saved count is 3.
                Assert.Equal(3u, pFile.readInt());

                m_pGame.Play();
                // Starting play with a save present shows the previous-data view, and Resume there
                // replays the saved moves.
                m_pGame.Tap(V.VIEW_PREV_DATA, "m_btResume");
                // m_iTilesJumped reaching 3 shows that the replay has finished.
                m_pGame.UntilOrFail(delegate { return m_pGame.InPlay() && Game.getPlayer().m_iTilesJumped == 3; }, "the moves replayed");
                Assert.Equal(sPlayed, Board.Read().Key());
                // After resuming, the save file is one byte long.
                Assert.Equal(1u, FileIO.createInstance("escape_game.dat").getLength());
                // The rest of the answer is played from index 3; for example, a 10-move answer
                // gives GetRange(3, 7).
                m_pGame.HopAll(pMoves.GetRange(3, pMoves.Count - 3));
                m_pGame.UntilOrFail(delegate { return Game.getPlayer().GetState() == escPlayer.PLAYER_STATE_DEAD_WIN; }, "the win");
                m_pGame.QuitToMenu();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void CellsOfEveryIntroModeKeepTheGridsProportions()
        {
            // half-cells are the mode's size times 25 x 18 (escObject.Init)
            m_pGame.StartIntro();
            // Records which game modes the intro levels have shown, so the loop can stop once all
            // three have appeared.
            HashSet<EscapeGameManager.eGameMode> pSeen = new HashSet<EscapeGameManager.eGameMode>();
            // At most 20 intro levels are tried; the loop ends early when three modes have been
            // seen.
            for (int i = 0; i < 20 && pSeen.Count < 3; ++i)
            {
                Microsoft.Xna.Framework.Vector2 vHalf = Game.getPlayer().GetGridHalfSize();
                // The half-cell width and height must keep the grid constants' ratio to 4 decimal
                // places.
                Assert.Equal(escObject.SCREEN_GRID_HALF_WIDTH / (float)escObject.SCREEN_GRID_HALF_HEIGHT, vHalf.X / vHalf.Y, 4);
                pSeen.Add(Game.getGameMode());
                m_pGame.Pause();
                m_pGame.Tap(V.VIEW_PAUSE, "m_btNext");
                m_pGame.WaitPlay("the next level");
            }
            Assert.Equal(3, pSeen.Count);
            m_pGame.QuitToMenu();
        }

        [Fact]
        public void ALongJumpRightPlaysTheSideClipsMirrored()
        {
            // the player's clips (escPlayer.InitAnimState): left and right share 24 in the air
            // and 23 on landing, facing right is the mirror
            m_pGame.StartIntro();
            // The flip flag and the animation controller data are private, so they are read by
            // reflection.
            FieldInfo pFlip = typeof(escPlayer).GetField("m_bFlipRight", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo pData = typeof(escPlayer).GetField("m_pMainAnimControllerData", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int iLevel = 0; iLevel < 20; ++iLevel)
            {
                Board pBoard = Board.Read();
                List<int> pMoves = pBoard.Answer();
                List<int> pTiles = new List<int>();
                for (int i = 0; i < 144; ++i) if (pBoard.m_bLit[i]) pTiles.Add(i);
                // Sorting lit tiles by descending m_iID gives the order the test treats as the
                // path, so move k goes from pTiles[k] to pTiles[k + 1].
                pTiles.Sort((a, b) => pBoard.m_iID[b].CompareTo(pBoard.m_iID[a]));
                int iJump = -1;
                for (int k = 0; k < pMoves.Count && iJump < 0; ++k)
                {
                    // A move to the right across more than two columns counts as a long jump; for
                    // example, column 2 to column 6 gives 4 > 2.
                    if (pTiles[k + 1] % 12 - pTiles[k] % 12 > 2) iJump = k;
                }
                if (iJump >= 0)
                {
                    // The moves before the jump are played, then Swipe(1) makes the jump itself.
                    m_pGame.HopAll(pMoves.GetRange(0, iJump));
                    m_pGame.Swipe(1);
                    escPlayer pPlayer = Game.getPlayer();
                    m_pGame.UntilOrFail(delegate { return pPlayer.GetAnimState() == escPlayer.PLAYER_ANIM_JUMP_AIR; }, "the jump in the air");
                    // Clip 24 must be the active animation while the player is in the air.
                    Assert.Equal(24, ((itlAnimationControllerData)pData.GetValue(pPlayer)).ActiveAnimation());
                    Assert.True((bool)pFlip.GetValue(pPlayer), "mirrored to the right");
                    m_pGame.UntilOrFail(delegate { return pPlayer.GetAnimState() == escPlayer.PLAYER_ANIM_JUMP_END; }, "the landing");
                    Assert.Equal(23, ((itlAnimationControllerData)pData.GetValue(pPlayer)).ActiveAnimation());
                    m_pGame.QuitToMenu();
                    // A level with a long jump settles the test, so no further levels are tried.
                    return;
                }
                m_pGame.Pause();
                m_pGame.Tap(V.VIEW_PAUSE, "m_btNext");
                m_pGame.WaitPlay("the next level");
            }
            // Reached only when none of the 20 intro levels had a long rightward jump.
            Assert.Fail("no intro level with a long jump to the right");
        }

        [Fact]
        public void ScoresAndIntroProgressReadBackAsANewStartReadsThem()
        {
            // a win, so the files hold something
            m_pGame.StartIntro();
            m_pGame.HopAll(Board.Read().Answer());
            m_pGame.UntilOrFail(delegate { return Game.getPlayer().GetState() == escPlayer.PLAYER_STATE_DEAD_WIN; }, "the win");
            m_pGame.QuitToMenu();
            // The scores are captured after the win so they can be compared with what the files
            // give back.
            int[] pScores = { Game.getIntroScore(), Game.getEasyScore(), Game.getMediumScore(), Game.getHardScore() };
            Assert.True(pScores[0] > 0);

            // What SetupLong does at a start: clear, then loadScore and loadIntro (nothing else
            // reaches them).
            BindingFlags eFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            m_pGame.Do(delegate
            {
                // Zeroing the score array and the 20 intro flags first means any value that
                // matches afterwards can only have come from loadScore and loadIntro.
                typeof(EscapeGameManager).GetField("m_iGameModeScore", eFlags).SetValue(Game, new int[(int)EscapeGameManager.eGameMode.GAME_MODE_COUNT]);
                typeof(EscapeGameManager).GetField("m_bLevelIntroCompleted", eFlags).SetValue(Game, new bool[20]);
                typeof(EscapeGameManager).GetMethod("loadScore", eFlags).Invoke(Game, null);
                typeof(EscapeGameManager).GetMethod("loadIntro", eFlags).Invoke(Game, null);
            });
            // All four scores must come back from the files unchanged.
            Assert.Equal(pScores, new[] { Game.getIntroScore(), Game.getEasyScore(), Game.getMediumScore(), Game.getHardScore() });
            bool[] pDone = (bool[])typeof(EscapeGameManager).GetField("m_bLevelIntroCompleted", eFlags).GetValue(Game);
            // The intro score must equal the number of intro levels marked completed.
            Assert.Equal(pScores[0], System.Array.FindAll(pDone, b => b).Length);

            m_pGame.ToSelectMode();
            // The intro count is shown out of 20; for example, a score of 1 shows "1/20".
            Assert.Equal(pScores[0] + "/20", m_pGame.Text(m_pGame.View(V.VIEW_SELECT_MODE), "introText"));
            Assert.Equal(pScores[2].ToString(), m_pGame.Text(m_pGame.View(V.VIEW_SELECT_MODE), "mediumText"));
            // Back returns to the menu, where the next test expects to start.
            m_pGame.Tap(V.VIEW_SELECT_MODE, "backBtn");
        }
    }
}
