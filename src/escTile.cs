using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{
    /// <summary>
    /// Grid tile of the painting puzzle: a paint state (off, on, inactive) plus an animation state
    /// that picks which clip plays and whether the tile is drawn at all.
    /// </summary>
    public class escTile : escObject
    {
        public const int TILE_OFFSET_X = 0;    // Tile X - Graphical X offset 
        public const int TILE_OFFSET_Y = 0;     // Tile Y - Graphical Y offset
        public const int TILE_STATE_OFF = 0;    // State of tile - turned "off" - non-colored tile
        public const int TILE_STATE_ON = 1;     // State of tile - turned "on" - colored tile
        public const int TILE_STATE_INACTIVE = 2;   // State of tile - inactive tile that is not paintable
        public const int TILE_ANIM_NONE = -1;   // Default anim state, tile is not rendered
        public const int TILE_ANIM_START_UP = 0;// When game starts, tiles pop up off the screen 
        public const int TILE_ANIM_LAND_ON = 1; // Landing animation of the tile
        public const int TILE_ANIM_JUMP_OFF = 2;// Jumping off the glowing tile and sliding into place as black tile

        public escTile(): base()
        {
        }

        public int m_iTileID;

        private itlAnimationController m_pMainAnimController;       // Animation controller for main animation
        private itlAnimationControllerData m_pMainAnimControllerData;  // Animation controller data for main animation


        // Create a tile
        public static escTile createInstance()
        {
            // A constructor never yields null, so the check below cannot take its branch; the
            // factory only resets position and offset.
            escTile pInstance = new escTile();
            if (pInstance == null)
            {
                return null;
            }

            pInstance.m_vPos = Vector2.Zero;
            pInstance.m_vOffset.X = escTile.TILE_OFFSET_X;
            pInstance.m_vOffset.Y = escTile.TILE_OFFSET_Y;

            return pInstance;
        }

        // Initialize a tile
        public override void Init(int x, int y)
        {
            // The base runs first so the grid position, state and animation state set below are
            // not overwritten by its defaults.
            base.Init(x, y);

            // Set last anim state == no anim
            // This is used to stop constantly setting the anim when it has 
            // not been modified yet!
            m_eLastAnimState = TILE_ANIM_NONE;

            // Set default anim to none
            m_eAnimState = TILE_ANIM_NONE;

            // Store the game grid pixel position
            m_vGridPos.X = x;
            m_vGridPos.Y = y;
            // Must run after both grid coordinates are set, because the draw position below is
            // copied from the screen position it computes.
            UpdateScreenToGridPos();

            // Set the draw position via the game grid pixel position
            m_vPos.X = m_vGridScreenPos.X;
            m_vPos.Y = m_vGridScreenPos.Y;

            // -1 marks a tile that has no ID assigned yet.
            m_iTileID = -1;

            // By default state is inactive as we need to do animations first
            SetState(TILE_STATE_INACTIVE);

            // By default no animation
            SetAnimState(TILE_ANIM_NONE);
        }

        // Initialize the Assets
        public override void InitAssets()
        {
            // Initialize the Animation to the default state for Main
            switch (EscapeGameManager.getInstance().getGameMode())
            {
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                    // The animation set follows the game mode: intro and easy use controller 5,
                    // intro 2 and medium use 4, and hard or any unlisted mode uses 3. The index
                    // must exist in the physics library's list, or this throws.
                    m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_TILE_AND_RIPPLES2];
                    break;

                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                    m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_TILE_AND_RIPPLES1];
                    break;

                case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                default:
                    m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_TILE_AND_RIPPLES];
                    break;
            }

            // Construct the animation data that can modify during a game
            // The controller data stores who is playing what animation, which frame it is on
            //  and the current animation setting?
            m_pMainAnimControllerData = m_pMainAnimController.ControllerData(0);

            // Set the Anim state to 0, this is the animation when the game starts where the tile
            //  lands and wobbles like ripple
            SetAnimState(TILE_ANIM_START_UP);

            // The paint state decides the starting clip and overrides the START_UP set just above.
            // An inactive tile becomes an off tile and is not drawn. Only an on tile keeps the
            // start-up clip.
            switch (GetState())
            {
                case TILE_STATE_INACTIVE:
                    SetState(TILE_STATE_OFF);
                    SetAnimState(TILE_ANIM_NONE);
                    break;
                case TILE_STATE_OFF:
                    SetAnimState(TILE_ANIM_NONE);
                    break;
                case TILE_STATE_ON:
                    SetAnimState(TILE_ANIM_START_UP);
                    break;
            }

            // Called last, after the controller and its data exist, because setting an animation
            // state needs the controller data.
            base.InitAssets();
        }

        // Render Tile
        public override void Render(BasicEffect pEffect)
        {
            // Skip rendering if there is no animation state
            if (m_eAnimState == TILE_ANIM_NONE)
            {
                // TILE_ANIM_NONE doubles as "do not draw", so off tiles are invisible until an
                // animation state is set on them.
                return;
            }

            Vector2 vDrawPos = m_vPos + m_vOffset;

            // Scale: Change animation size
            m_pMainAnimController.setScale(15.0f);

            // Drawn with rotation Pi (half a turn), white tint and full alpha at scale 15. The
            // scale is set on the shared controller every frame because other tiles may use the
            // same controller.
            m_pMainAnimController.Render(
                false,
                vDrawPos,
                MathHelper.Pi,
                1, 1, 1,
                ref m_pMainAnimControllerData,
                1.0f);
        }

        // Update 
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);

            // Update animation
            if (m_pMainAnimControllerData != null)
            {
                // Skipped until InitAssets has built the controller data. Before that, a tile can
                // be updated but not animated.
                m_pMainAnimController.Update(ref m_pMainAnimControllerData, itlConstants.GAME_ELAPSED_TIME, false);
            }
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
        }

        public override void HandleInputMove(TouchCollection touches)
        {
        }

        public override void HandleInputEnd(TouchCollection touches)
        {
        }

        public override void HandleInputPersist(
            TouchCollection touches,
            ref bool bValid)
        {
        }

        // Initialize the anim state
        protected override bool InitAnimState()
        {
            // Clip IDs: 1026 start-up ripple, 1024 landing, 1025 jumping off. They go through
            // ANI_ANIMID before use.
            int iAnim = -1;

            // Dependant on anim state, START_UP or LAND_ON / JUMP_OFF 
            switch (m_eAnimState)
            {
                // Gameplay not active so just start rippling
                case TILE_ANIM_START_UP:
                    iAnim = 1026;
                    // START_UP also sets the clip again after the switch. Both calls pass the same
                    // ID.
                    m_pMainAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(iAnim));
                    break;
                case TILE_ANIM_LAND_ON:
                    // Landing starts a ripple of kind 2 at the tile's screen position. Jumping off
                    // uses kind 1. This assumes the game view is registered as VIEW_GAME and is an
                    // EscapeGameView, or the cast throws.
                    iAnim = 1024;

                    // Create ripple on tile position
                    ((EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME)).
                        startRipple(m_vGridScreenPos, escRipple.RIPPLE_LAND);
                    break;
                case TILE_ANIM_JUMP_OFF:
                    iAnim = 1025;
                    ((EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME)).
                        startRipple(m_vGridScreenPos, escRipple.RIPPLE_JUMP);
                    break;
                default:
                    // Unknown states, including NONE, return false without touching the controller
                    // data, so no clip is changed and no ripple starts.
                    return false;
            }

            // Set appropriate animation
            m_pMainAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(iAnim));

            // Runs only after the active clip is set, so the base sees the new animation.
            return base.InitAnimState();
        }
    }
}
