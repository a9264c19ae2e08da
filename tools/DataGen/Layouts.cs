using System;
using System.Collections.Generic;
using System.Text;
using ELVEVIO;
using Escape;

namespace DataGen
{
    /// <summary>
    /// Writes gameui.dat, the nine layouts (.cfg, as itrHudView.LoadData and the element classes'
    /// LoadData read them) and en.dat (as TextLibrary reads it).
    /// Layouts are placed on the landscape screen as the player sees it: 800 x 480 pixels, u to the
    /// right, v up, origin at the bottom left, (u, v) the element's centre. On the game's 800x480
    /// landscape screen itrHudView.Render maps HUD (X, Y) to the pixel (800 - Y, 480 - X), so
    /// X = v and Y = 800 - u, and texts are turned back a quarter (their angle is negated when
    /// applied, images' is not).
    /// </summary>
    static class Layouts
    {

        const int TYPE_BUTTON = 1;
        const int TYPE_IMAGE = 2;
        const int TYPE_TEXT = 3;
        const uint NO_SPRITE = 255;
        const byte ALIGN_CENTER = 1;        // Font.Alignment.ALIGN_CENTER
        const byte ALIGN_TEXT_CENTER = 1;   // Font.TextAlignment.ALIGN_TEXT_CENTER
        const uint FONT_NORMAL = 0;
        const uint FONT_STROKED = 1;

        static readonly float[] BACKGROUND = { 0.06f, 0.08f, 0.16f };
        static readonly float[] PANEL = { 0.16f, 0.2f, 0.34f };
        static readonly float[] BLACK = { 0.0f, 0.0f, 0.0f };
        static readonly float[] WHITE = { 1.0f, 1.0f, 1.0f };
        static readonly float[] GREEN = { 0.15f, 0.55f, 0.25f };
        static readonly float[] BLUE = { 0.2f, 0.4f, 0.8f };
        static readonly float[] ORANGE = { 0.85f, 0.45f, 0.1f };
        static readonly float[] PURPLE = { 0.55f, 0.25f, 0.7f };
        static readonly float[] RED = { 0.75f, 0.2f, 0.2f };
        static readonly float[] TEAL = { 0.1f, 0.55f, 0.6f };
        static readonly float[] OLIVE = { 0.6f, 0.55f, 0.1f };
        static readonly float[] GREY = { 0.4f, 0.4f, 0.45f };

        /// <summary>
        /// UIConstants order; the names hash to pak.cs values.
        /// </summary>
        static readonly string[] CONFIGS = { "mainMenu.cfg", "howTo.cfg", "modeSelect.cfg", "pauseMenu.cfg",
            "inGameHud.cfg", "optionsMenu.cfg", "resumeScreen.cfg", "GenericPopup.cfg", "UpsellPopup.cfg" };

        /// <summary>
        /// TextConstants order (0 to 41).
        /// </summary>
        static readonly string[] TEXTS = {
            "Off",
            "Game sound",
            "My music",
            "Music",
            "Effects",
            "Background sound",
            "Back",
            "Credits",
            "Options",
            "Achievements",
            "Solution",
            "Resume",
            "New game",
            "Saved game found",
            "Do you want to resume it?",
            "Next",
            "Retry",
            "Quit",
            "Tap to resume",
            "Intro",
            "Easy",
            "Medium",
            "Hard",
            "OK",
            "Cancel",
            "Upgrade",
            "Get the full game",
            "Later",
            "Error",
            "Purchases are disabled on this device.",
            "This feature is not available in the trial version.",
            "Trial version",
            "No network connection is available. Please try again later.",
            "Unlock the full game to play endless Easy, Medium and Hard puzzles.",
            "Unlock full game",
            "Intro complete",
            "You have finished all 20 intro levels. Now try Easy, Medium and Hard!",
            "Easy mode is part of the full game. Unlock it to play endless Easy puzzles.",
            "Medium mode is part of the full game. Unlock it to play endless Medium puzzles.",
            "Hard mode is part of the full game. Unlock it to play endless Hard puzzles.",
            "Play",
            "How to play",
        };

        const string HOWTO_TEXT =
            "Swipe up, down, left or right: the player hops to the nearest lit tile in that line.\n" +
            "The tile left behind goes dark.\n" +
            "Leave only one tile lit to solve the puzzle.\n" +
            "When no hop is left, the puzzle is lost: try again.";

        public static void AddTo(Dictionary<string, byte[]> pEntries)
        {
            FileIO p = FileIO.createInstance((uint)(1 << 16));
            p.writeInt((uint)CONFIGS.Length);
            foreach (string szName in CONFIGS)
            {
                p.writeInt(elvevioHash.hashValue(szName));
            }
            pEntries["gameui.dat"] = p.getBuffer();

            pEntries["mainMenu.cfg"] = mainMenu();
            pEntries["howTo.cfg"] = howTo();
            pEntries["modeSelect.cfg"] = modeSelect();
            pEntries["pauseMenu.cfg"] = pauseMenu();
            pEntries["inGameHud.cfg"] = inGameHud();
            pEntries["optionsMenu.cfg"] = optionsMenu();
            pEntries["resumeScreen.cfg"] = resumeScreen();
            pEntries["GenericPopup.cfg"] = genericPopup();
            pEntries["UpsellPopup.cfg"] = upsellPopup();

            // u16 count, then each text as a u16 length and its UTF-8 bytes (readString(true)).
            p = FileIO.createInstance((uint)(1 << 16));
            p.writeShort((ushort)TEXTS.Length);
            foreach (string szText in TEXTS)
            {
                byte[] pBytes = Encoding.UTF8.GetBytes(szText);
                p.writeShort((ushort)pBytes.Length);
                foreach (byte b in pBytes)
                {
                    p.writeByte(b);
                }
            }
            pEntries["en.dat"] = p.getBuffer();
        }

        #region Screens

        static byte[] mainMenu()
        {
            // Top to bottom in the order of the view's ripples: play, how to, options, purchase.
            return view("mainMenu",
                background(),
                text("title", 400, 400, 0, 1.5f, FONT_STROKED, "ESCAPE"),
                button("play", 400, 280, 280, 56, GREEN, "", "", tap("play")),
                button("howToPlay", 400, 210, 280, 56, ORANGE, "", "", tap("howTo")),
                button("options", 400, 140, 280, 56, BLUE, "", "", tap("options")),
                button("m_btPurchase", 400, 70, 280, 56, PURPLE, "", "", tap("purchase")),
                // The view sets these four from the text library.
                text("m_txtPlay", 400, 280, 0, 0.8f, FONT_NORMAL, TEXTS[40]),
                text("m_txtHowTo", 400, 210, 0, 0.8f, FONT_NORMAL, TEXTS[41]),
                text("m_txtOptions", 400, 140, 0, 0.8f, FONT_NORMAL, TEXTS[8]),
                text("m_txtPurchase", 400, 70, 0, 0.8f, FONT_NORMAL, TEXTS[34]));
        }

        static byte[] howTo()
        {
            return view("howTo",
                background(),
                text("title", 400, 420, 0, 1.1f, FONT_STROKED, TEXTS[41]),
                text("howToText", 400, 240, 700, 0.75f, FONT_NORMAL, HOWTO_TEXT),
                button("howToMain", 400, 60, 220, 56, GREEN, "", TEXTS[6], tap("howToBack")));
        }

        static byte[] modeSelect()
        {
            // Button titles and the four counts are set by the view.
            return view("modeSelect",
                background(),
                text("title", 400, 425, 0, 1.1f, FONT_STROKED, "Select mode"),
                button("m_btnIntro", 330, 340, 300, 58, TEAL, "", TEXTS[19], tap("intro")),
                button("m_btnEasy", 330, 265, 300, 58, GREEN, "", TEXTS[20], tap("easy")),
                button("m_btnMedium", 330, 190, 300, 58, ORANGE, "", TEXTS[21], tap("medium")),
                button("m_btnHard", 330, 115, 300, 58, RED, "", TEXTS[22], tap("hard")),
                text("introText", 570, 340, 0, 0.8f, FONT_NORMAL, "0/20"),
                text("easyText", 570, 265, 0, 0.8f, FONT_NORMAL, "0"),
                text("mediumText", 570, 190, 0, 0.8f, FONT_NORMAL, "0"),
                text("hardText", 570, 115, 0, 0.8f, FONT_NORMAL, "0"),
                button("backBtn", 110, 45, 170, 52, GREY, "", TEXTS[6], tap("modeBack")));
        }

        static byte[] pauseMenu()
        {
            // Titles are set by the view, except the purchase button's.
            return view("pauseMenu",
                background(),
                text("title", 400, 425, 0, 1.1f, FONT_STROKED, "Paused"),
                button("resumeBtn", 250, 340, 260, 60, GREEN, "", TEXTS[11], tap("resume")),
                button("m_btNext", 250, 260, 260, 60, TEAL, "", TEXTS[15], tap("pauseNextLevel")),
                button("m_btRetry", 250, 180, 260, 60, ORANGE, "", TEXTS[16], tap("pauseRetryLevel")),
                button("m_btSolution", 250, 100, 260, 60, OLIVE, "", TEXTS[10], tap("showSolution")),
                button("m_btOptions", 550, 340, 260, 60, BLUE, "", TEXTS[8], tap("pauseOptions")),
                button("m_btQuitGame", 550, 260, 260, 60, RED, "", TEXTS[17], tap("quitGame")),
                button("m_btPurchase", 550, 180, 260, 60, PURPLE, "", TEXTS[34], tap("purchaseGame")));
        }

        static byte[] inGameHud()
        {
            // No background: the board is drawn before these. The view shows Next or Retry and
            // the menu and help buttons as the level goes; the input walk runs from the first
            // element, so the swipe area, last, takes only the touches the buttons leave.
            return view("inGameHud",
                text("completeText", 400, 455, 0, 0.7f, FONT_STROKED, "Puzzles completed"),
                button("menuBtn", 70, 445, 110, 50, BLUE, "", "Menu", tap("showPause")),
                button("helpBtn", 170, 445, 60, 50, ORANGE, "", "?", tap("showHelp")),
                button("retryBtn", 730, 445, 110, 50, RED, "", TEXTS[16], tap("retryLevel")),
                button("nextBtn", 730, 445, 110, 50, GREEN, "", TEXTS[15], tap("nextLevel")),
                button("swipeBtn", 400, 240, 800, 480, BLACK, 0.0f, "", "",
                    new string[] { "swipeBegan", "swipeMove", "swipeEnd", "", "" }));
        }

        static byte[] optionsMenu()
        {
            // soundText is the sound button's title; the view sets it and the about text.
            return view("optionsMenu",
                background(),
                text("title", 400, 425, 0, 1.1f, FONT_STROKED, TEXTS[8]),
                button("m_btSound", 400, 340, 300, 60, TEAL, "soundText", "Sound: On", tap("changeSound")),
                text("aboutText", 400, 195, 680, 0.6f, FONT_NORMAL, ""),
                button("m_btBack", 110, 45, 170, 52, GREY, "", TEXTS[6], tap("exitOptions")));
        }

        static byte[] resumeScreen()
        {
            return view("resumeScreen",
                background(),
                text("m_txtPrevLevel", 400, 330, 0, 1.0f, FONT_STROKED, TEXTS[13]),
                text("m_txtResume", 400, 260, 0, 0.75f, FONT_NORMAL, TEXTS[14]),
                button("m_btResume", 270, 150, 240, 60, GREEN, "", TEXTS[11], tap("resumeSavedGame")),
                button("m_btNewGame", 530, 150, 240, 60, ORANGE, "", TEXTS[12], tap("newGame")));
        }

        static byte[] genericPopup()
        {
            // A popup with one button moves OK to (OK's X, the description's Y): X is v, so OK goes
            // below the description, centred.
            float[] pDesc = { 400, 255, 540 };
            float[] pOk = { 290, 140 };
            float[] pCancel = { 510, 140 };
            return view("GenericPopup",
                image("m_imgBlackBg", 400, 240, 800, 480, BLACK, 0.6f),
                image("m_imgBg", 400, 240, 600, 320, PANEL, 1.0f),
                text("m_txtTitle", 400, 360, 560, 0.9f, FONT_STROKED, ""),
                text("m_txtDescription", pDesc[0], pDesc[1], pDesc[2], 0.6f, FONT_NORMAL, ""),
                button("m_btOk", pOk[0], pOk[1], 180, 56, GREEN, "", TEXTS[23], tap("okPressed")),
                button("m_btCancel", pCancel[0], pCancel[1], 180, 56, GREY, "", TEXTS[24], tap("cancelPressed")));
        }

        static byte[] upsellPopup()
        {
            return view("UpsellPopup",
                image("m_imgBlackBg", 400, 240, 800, 480, BLACK, 0.6f),
                image("m_imgBg", 400, 240, 600, 320, PANEL, 1.0f),
                text("m_txtTitle", 400, 360, 560, 0.9f, FONT_STROKED, TEXTS[26].ToUpper()),
                text("m_txtDescription", 400, 255, 540, 0.6f, FONT_NORMAL, TEXTS[33]),
                button("m_btPurchase", 290, 140, 240, 56, PURPLE, "", TEXTS[34], tap("purchasePressed")),
                button("m_btLater", 510, 140, 240, 56, GREY, "", TEXTS[27], tap("laterPressed")));
        }

        #endregion

        #region Records

        /// <summary>
        /// u32 name; u8 unused; u32 n; the n records (each led by its type); no sprite sets, no
        /// actions.
        /// </summary>
        static byte[] view(string szName, params byte[][] pElements)
        {
            FileIO p = FileIO.createInstance((uint)(1 << 16));
            p.writeInt(elvevioHash.hashValue(szName));
            p.writeByte(0);
            p.writeInt((uint)pElements.Length);
            foreach (byte[] pElement in pElements)
            {
                foreach (byte b in pElement)
                {
                    p.writeByte(b);
                }
            }
            p.writeInt(0);
            p.writeInt(0);
            return p.getBuffer();
        }

        static byte[] background()
        {
            return image("bg", 400, 240, 800, 480, BACKGROUND, 1.0f);
        }

        /// <summary>
        /// A tap: the handler in the end-inside slot (began, move, end, end-inside, end-outside).
        /// </summary>
        static string[] tap(string szHandler)
        {
            return new string[] { "", "", "", szHandler, "" };
        }

        static byte[] text(string szName, float u, float v, float w, float fScale, uint iFont, string szText)
        {
            FileIO p = FileIO.createInstance((uint)(1 << 12));
            p.writeInt(TYPE_TEXT);
            writeText(p, szName, u, v, w, fScale, iFont, szText);
            return p.getBuffer();
        }

        static byte[] image(string szName, float u, float v, float w, float h, float[] pColour, float fAlpha)
        {
            FileIO p = FileIO.createInstance((uint)(1 << 12));
            p.writeInt(TYPE_IMAGE);
            writeImage(p, szName, u, v, w, h, pColour, fAlpha, "", "", 0.0f);
            return p.getBuffer();
        }

        static byte[] button(string szName, float u, float v, float w, float h, float[] pColour,
            string szTitleName, string szTitle, string[] pHandlers)
        {
            return button(szName, u, v, w, h, pColour, 1.0f, szTitleName, szTitle, pHandlers);
        }

        /// <summary>
        /// IMAGE, then the pressed look (alpha, colour, no sprite, not animated), enabled, the
        /// touch size (the drawn size) and offset, and the five handler name hashes.
        /// </summary>
        static byte[] button(string szName, float u, float v, float w, float h, float[] pColour, float fAlpha,
            string szTitleName, string szTitle, string[] pHandlers)
        {
            FileIO p = FileIO.createInstance((uint)(1 << 12));
            p.writeInt(TYPE_BUTTON);
            writeImage(p, szName, u, v, w, h, pColour, fAlpha, szTitleName, szTitle, w - 12);
            p.writeFloat(fAlpha);
            for (int i = 0; i < 3; ++i)
            {
                p.writeFloat(pColour[i] * 0.6f + 0.4f);
            }
            p.writeInt(NO_SPRITE);
            p.writeInt(NO_SPRITE);
            p.writeByte(0);
            p.writeByte(1);
            float[] pSize = hudSize(w, h);
            p.writeFloat(pSize[0]);
            p.writeFloat(pSize[1]);
            p.writeFloat(0.0f);
            p.writeFloat(0.0f);
            foreach (string szHandler in pHandlers)
            {
                p.writeInt(elvevioHash.hashValue(szHandler));
            }
            return p.getBuffer();
        }

        /// <summary>
        /// BASE; no sprite (a flat quad in the colour); not animated; the title text, centred on
        /// the image, white.
        /// </summary>
        static void writeImage(FileIO p, string szName, float u, float v, float w, float h, float[] pColour, float fAlpha,
            string szTitleName, string szTitle, float fTitleWidth)
        {
            float[] pSize = hudSize(w, h);
            writeBase(p, szName, u, v, pSize[0], pSize[1], 0.0f, fAlpha, pColour);
            p.writeInt(NO_SPRITE);
            p.writeInt(NO_SPRITE);
            p.writeByte(0);
            writeText(p, szTitleName, u, v, fTitleWidth, 0.8f, FONT_NORMAL, szTitle);
        }

        /// <summary>
        /// BASE (white); centred lines, centred block; room for the string; scale; font; string.
        /// w is the width lines wrap at (0: no wrapping), in the text's own pixels.
        /// </summary>
        static void writeText(FileIO p, string szName, float u, float v, float w, float fScale, uint iFont, string szText)
        {
            writeBase(p, szName, u, v, w, 0.0f, (float)(Math.PI / 2), 1.0f, WHITE);
            p.writeByte(ALIGN_CENTER);
            p.writeByte(ALIGN_TEXT_CENTER);
            p.writeInt((uint)Math.Max(szText.Length, 24));
            p.writeFloat(fScale);
            p.writeInt(iFont);
            if (Encoding.UTF8.GetByteCount(szText) > 255)
            {
                throw new Exception("text longer than 255 bytes: " + szText);
            }
            p.writeString(szText);
        }

        /// <summary>
        /// u32 name; f32 centre X, Y (HUD); f32 w, h; f32 angle; f32 alpha, red, green, blue.
        /// </summary>
        static void writeBase(FileIO p, string szName, float u, float v, float w, float h, float fAngle, float fAlpha, float[] pColour)
        {
            p.writeInt(elvevioHash.hashValue(szName));
            p.writeFloat(v);
            p.writeFloat(800 - u);
            p.writeFloat(w);
            p.writeFloat(h);
            p.writeFloat(fAngle);
            p.writeFloat(fAlpha);
            p.writeFloat(pColour[0]);
            p.writeFloat(pColour[1]);
            p.writeFloat(pColour[2]);
        }

        /// <summary>
        /// An unrotated quad's size along X and Y.
        /// </summary>
        static float[] hudSize(float w, float h)
        {
            return new float[] { h, w };
        }

        #endregion
    }
}
