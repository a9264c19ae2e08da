/*
 * Draws expanding, fading elliptical rings around a point: one ring for a jump and three for a
 * landing. Start sets the center, ring count, growth rate, starting sizes and colors, taking the
 * game mode from EscapeGameManager and, for landings, the step stored earlier by the static
 * setPos. Each Update grows every ring and moves its color toward white, and the ripple turns
 * itself off once a ring becomes white. Render scales a shared unit circle for each ring and draws
 * it as a line strip, then draws the player's shadow if this is the last rendered ripple.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

#endregion

namespace Escape
{
    /**
    * Ripple Effect for game
    */
    public class escRipple : itrBaseUIObject
    {
        #region Constants

        public const int RIPPLE_JUMP = 1;
        public const int RIPPLE_LAND = 2;

        public const int NUM_RINGS_LAND = 3;

        public const int SEGMENTS_RIPPLE = 64;

        public const float EASY_WIDTH = 21.0f;
        public const float EASY_HEIGHT = 17.5f;

        public const float MEDIUM_WIDTH = 17.5f;
        public const float MEDIUM_HEIGHT = 14.0f;

        public const float HARD_WIDTH = 14.0f;
        public const float HARD_HEIGHT = 11.5f;

        public const float EASY_VELOCITY = 1.0f;
        public const float MEDIUM_VELOCITY = 0.75f;
        public const float HARD_VELOCITY = 0.5f;

        public const int BASE_COLOR = 0x7CCE;
        public const int TINT_COLOR = 0x40301;
        #endregion

        #region Static Variables
        /// <summary>
        /// These are shared by every ripple: setPos writes them, and Start reads them to size a
        /// landing ripple from the last step taken.
        /// </summary>
        private static int m_curX = 0;
        private static int m_curY = 0;
        private static int m_nextX = 0;
        private static int m_nextY = 0;
        #endregion

        #region Variables

        private bool m_bActive = false;
        private int m_x = 0;
        private int m_y = 0;

        private byte m_iType = 0;
        private byte m_iRings = 0;

        private float m_fVel = 0.0f;

        /// <summary>
        /// Indexed by ring. A jump uses only slot 0, while a landing uses all NUM_RINGS_LAND slots.
        /// </summary>
        private float[] m_fWidth = new float[NUM_RINGS_LAND];
        private float[] m_fHeight = new float[NUM_RINGS_LAND];

        private int[] m_color = new int[NUM_RINGS_LAND];

        /// <summary>
        /// The unit circle is built once per object and never changes. Render writes transformed
        /// copies into m_vCircleRender for each ring.
        /// </summary>
        private Vector2[] m_vCircle = new Vector2[SEGMENTS_RIPPLE];
        private VertexPositionColor[] m_vCircleRender = new VertexPositionColor[SEGMENTS_RIPPLE];

        private elvevioMatrix2 m_matTransform = new elvevioMatrix2();

        private Color m_rippleColour = new Color();

        #endregion

        #region Constructor

        private escRipple()
        {
            /* Generate Circle */
            float fAngle = 0.0f;
            // With 64 points each step is 2*PI/63, about 0.0997 rad, so points 0..62 stop one
            // step short of a full turn.
            float fSegment = (float)((2.0 * System.Math.PI) / (SEGMENTS_RIPPLE - 1));

            for (int i = 0; i < SEGMENTS_RIPPLE - 1; ++i)
            {
                m_vCircle[i].X = (float)System.Math.Cos((double)fAngle);
                m_vCircle[i].Y = (float)System.Math.Sin((double)fAngle);

                fAngle += fSegment;
            }

            // The last point repeats the first so that the line strip closes the loop instead of
            // leaving a gap.
            m_vCircle[SEGMENTS_RIPPLE - 1] = m_vCircle[0];

            for (int i = 0; i < SEGMENTS_RIPPLE; ++i)
            {
                m_vCircleRender[i] = new VertexPositionColor();
            }
        }

        #endregion

        #region Create

        public static escRipple createInstance()
        {
            escRipple pRipple = new escRipple();
            if (pRipple == null)
            {
                return null;
            }
            return pRipple;
        }

        #endregion

        #region Interface

        public override void Render(BasicEffect pEffect)
        {
            if (m_bActive)
            {
                Vector2 vOut;

                for (int i = 0; i < m_iRings; i++)
                {
                    m_rippleColour.R = (byte)(m_color[i] >> 16 & 0xFF);
                    m_rippleColour.G = (byte)(m_color[i] >> 8 & 0xFF);
                    m_rippleColour.B = (byte)(m_color[i] & 0xFF);
                    m_rippleColour.A = (byte)0xFF;

                    m_matTransform.Identity();
                    // Halving turns the stored width and height into radii for the unit circle, so
                    // m_fWidth and m_fHeight hold full diameters.
                    m_matTransform.Scale((m_fWidth[i] * 0.5f), (m_fHeight[i] * 0.5f));
                    m_matTransform.Transform((float)m_x, (float)m_y);

                    for (int j = 0; j < SEGMENTS_RIPPLE; ++j)
                    {
                        vOut = m_matTransform.Mult(m_vCircle[j]);

                        m_vCircleRender[j].Position.X = vOut.X;
                        m_vCircleRender[j].Position.Y = vOut.Y;
                    }

                    // One vertex buffer is reused for every ring. This works because DrawPolygon
                    // issues the draw before the next ring overwrites the positions.
                    DrawPolygon(m_vCircleRender, SEGMENTS_RIPPLE, m_rippleColour);
                }
            }

            // Ripple is last rendered object - render shadow on top of ripple
            if (this == EscapeGameManager.getInstance().getLastRenderedRipple())
            {
                EscapeGameManager.getInstance().getPlayer().RenderShadow();
            }
        }

        public override void Update(float fTimeElapsed)
        {
            if (m_bActive == false)
            {
                return;
            }

            // Widths grow 1.5 times as fast as heights. For a jump in easy mode, with m_fVel at
            // 0.5, each update adds 0.75 to the width and 0.5 to the height.
            for (byte i = 0; i < m_iRings; ++i)
            {
                switch (EscapeGameManager.getInstance().getGameMode())
                {
                    case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                    case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                        {
                            m_fWidth[i] += (EASY_VELOCITY * m_fVel) * 1.5f;
                            m_fHeight[i] += (EASY_VELOCITY * m_fVel);

                            break;
                        }

                    case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                    case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                        {
                            m_fWidth[i] += (MEDIUM_VELOCITY * m_fVel) * 1.5f;
                            m_fHeight[i] += (MEDIUM_VELOCITY * m_fVel);

                            break;
                        }

                    case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                    default:
                        {
                            m_fWidth[i] += (HARD_VELOCITY * m_fVel) * 1.5f;
                            m_fHeight[i] += (HARD_VELOCITY * m_fVel);

                            break;
                        }
                }

                // Red needs no mask, because the packed value never exceeds 0xFFFFFF.
                int r = m_color[i] >> 16;
                int g = (m_color[i] >> 8) & 0xFF;
                int b = (m_color[i] & 0xFF);

                // Red rises fastest, then green, then blue, and each is clamped at 255. The
                // channels therefore reach full value after different numbers of updates, and the
                // ring drifts toward white.
                r += 3;
                g += 2;
                b += 1;

                if (r > 0xFF)
                {
                    r = 0xFF;
                }

                if (g > 0xFF)
                {
                    g = 0xFF;
                }

                if (b > 0xFF)
                {
                    b = 0xFF;
                }

                m_color[i] = (r << 16) + (g << 8) + (b);

                // A single ring becoming fully white ends the whole ripple, even if other rings
                // still have color.
                if (m_color[i] == 0xFFFFFF)
                {
                    m_bActive = false;
                }
            }
        }

#region Input Handlers

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {}

        public override void HandleInputMove(TouchCollection touches)
        {}

        public override void HandleInputEnd(TouchCollection touches)
        {}

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {}

#endregion

#region Operations

        public void Start(Vector2 center, byte type)
        {
            m_bActive = true;
            m_iType = type;

            m_x = (int)center.X;
            m_y = (int)center.Y;

            if (m_iType == RIPPLE_LAND)
            {
                m_iRings = NUM_RINGS_LAND;
                // A landing grows at half the Manhattan length of the last step recorded by
                // setPos. A step from (10,10) to (30,20) gives (20 + 10) * 0.5 = 15.
                m_fVel = (float)((System.Math.Abs(m_curX - m_nextX) + System.Math.Abs(m_curY - m_nextY)) * 0.5f);
            }
            else if (m_iType == RIPPLE_JUMP)
            {
                m_iRings = 1;
                m_fVel = 0.5f;
            }

            // For any type other than these two, the ring count and velocity keep their earlier
            // values, which on a new object means zero rings.
            for (byte i = 0; i < m_iRings; ++i)
            {
                switch (EscapeGameManager.getInstance().getGameMode())
                {
                    case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                    case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                        {
                            // Inner rings start smaller: in easy mode, the three landing rings
                            // start at widths 21, 10.5 and 7.
                            m_fWidth[i] = EASY_WIDTH / (i + 1);
                            m_fHeight[i] = EASY_HEIGHT / (i + 1);

                            break;
                        }

                    case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                    case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                        {
                            m_fWidth[i] = MEDIUM_WIDTH / (i + 1);
                            m_fHeight[i] = MEDIUM_HEIGHT / (i + 1);

                            break;
                        }

                    case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                    default:
                        {
                            m_fWidth[i] = HARD_WIDTH / (i + 1);
                            m_fHeight[i] = HARD_HEIGHT / (i + 1);

                            break;
                        }
                }
                
                // Each later ring starts one TINT_COLOR step further along in its packed RGB
                // value.
                m_color[i] = BASE_COLOR + (TINT_COLOR * i);
            }
        }

        public override void ResetInput()
        {
            m_bActive = false;
        }

        public static void setPos(Vector2 current, Vector2 next)
        {
            // A call with equal positions leaves the earlier pair in place, so a landing without
            // movement still uses the previous step's length.
            if (current.X != next.X || current.Y != next.Y)
            {
                m_curX = (int)current.X;
                m_curY = (int)current.Y;
                m_nextX = (int)next.X;
                m_nextY = (int)next.Y;
            }
        }
#endregion

#region Draw

        /// <summary>
        /// A line strip of n vertices has n - 1 segments, so the 64 circle vertices give 63 lines
        /// that end back at the start point.
        /// </summary>
        protected void DrawPolygon(VertexPositionColor[] vertices, int vertexCount, Color color)
        {
            // Get Effect handler
            BasicEffect pEffect = MainApp.getInstance.getHudEffect;

            // Set vertex color
            pEffect.TextureEnabled = false;
            // Texturing is turned off before the pass is applied, so the lines draw with vertex
            // colors only. It is turned back on after the draw so the shared HUD effect returns to
            // its textured state.
            pEffect.CurrentTechnique.Passes[0].Apply();

            // Every vertex in the array is colored, not only the first vertexCount of them.
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].Color = color;
            }

            // Draw as line strip
            MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, vertices, 0, (vertexCount - 1));
            pEffect.TextureEnabled = true;
        }

#endregion
#endregion
    }
}
