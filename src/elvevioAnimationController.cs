/*
 * Plays sprite-based animations. An itlAnimationController holds what one animation set shares: a
 * scale, two offsets and one transition byte per animation, all read from a file. Each animated
 * object keeps its own itlAnimationControllerData with the active animation, a frame and
 * accumulated time for each animation, and the done, hide and changed flags. A caller creates the
 * controller with createInstance, gets per-object state from ControllerData, then on each tick
 * calls Update or SkipUpdate to add elapsed time and step frames, and Render to draw. Render
 * builds two triangles for each visible sprite in one shared vertex buffer and draws them all in a
 * single call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{
    /// <summary>
    /// Per-object playback state. The frame and duration arrays have one slot per animation in the
    /// set, so an animation that is left through GoPreviousAnim resumes at its stored frame.
    /// </summary>
    public class itlAnimationControllerData
    {
        // This array contains the current frame for each animation
        private SByte[] m_iFrame;

        // This array contains the current frame duration for each animation
        private int[] m_iFrameDuration;

        // This array contains the current depth for each sprite
        private int[] m_iDepth = new int[15];

        // Index of the current animation that is running
        public int m_iActiveAnimation;

        // Non-public variables
        private int m_iLastActiveAnimation;
        /// <summary>
        /// Raised when a PLAY_ONCE_GO_PREVIOUS animation runs off its end. The Update methods
        /// consume it in the same call: they switch back to the previous animation and clear the
        /// flag.
        /// </summary>
        private bool m_bChangedAnimation;
        private bool m_bDoneAnimation;
        /// <summary>
        /// While this is set, Update, SkipUpdate and Render all return at once, so a hidden
        /// animation neither advances nor draws until SetActiveAnimation clears it.
        /// </summary>
        private bool m_bHideAnimation;

        /// <summary>
        /// Writes the slot of the active animation, so the active index must be a valid slot and
        /// not -1. The setters return the value they are given so they can be used inside
        /// expressions.
        /// </summary>
        public SByte setFrame(SByte value)
        {
            m_iFrame[m_iActiveAnimation] = value;
            return value;
        }

        /// <summary>
        /// Holds the time already spent on the active animation's current frame. UpdateAni and
        /// UpdateAniReverse subtract each finished frame's duration from it, so any overshoot
        /// carries into the next frame.
        /// </summary>
        public int setFrameDuration(int value)
        {
            m_iFrameDuration[m_iActiveAnimation] = value;
            return value;
        }

        /// <summary>
        /// Unlike SetActiveAnimation, this only stores the index. The previous animation is not
        /// recorded, and the frame, the time and the flags stay as they are.
        /// </summary>
        public int setActiveAnimation(int value)
        {
            m_iActiveAnimation = value;
            return value;
        }

        public bool setChangedAnimation(bool value)
        {
            m_bChangedAnimation = value;
            return value;
        }

        /// <summary>
        /// Depth slots run from 0 to 14; the array always has 15 entries, whatever the animation
        /// count.
        /// </summary>
        public int setDepth(int index, int value)
        {
            m_iDepth[index] = value;
            return value;
        }

        /// <summary>
        /// These uint overloads address any animation's slot directly, whichever animation is
        /// active.
        /// </summary>
        public SByte setFrame(uint index, SByte value)
        {
            m_iFrame[index] = value;
            return value;
        }

        public int setFrameDuration(uint index, int value)
        {
            m_iFrameDuration[index] = value;
            return value;
        }

        public bool setDoneAnimation(bool value)
        {
            m_bDoneAnimation = value;
            return value;
        }

        public bool setHideAnimation(bool value)
        {
            m_bHideAnimation = value;
            return value;
        }

        public SByte Frame()
        {
            return m_iFrame[m_iActiveAnimation];
        }

        public int FrameDuration()
        {
            return m_iFrameDuration[m_iActiveAnimation];
        }

        public int ActiveAnimation()
        {
            return m_iActiveAnimation;
        }

        public bool ChangedAnimation()
        {
            return m_bChangedAnimation;
        }

        public int Depth(int index)
        {
            return m_iDepth[index];
        }

        public SByte Frame(uint index)
        {
            return m_iFrame[index];
        }

        public int FrameDuration(uint index)
        {
            return m_iFrameDuration[index];
        }

        public bool DoneAnimation()
        {
            return m_bDoneAnimation;
        }

        public bool HideAnimation()
        {
            return m_bHideAnimation;
        }

        public void SetActiveAnimation(int iActiveAnimation)
        {
            // The block runs unless -1 is requested while -1 is already active. Asking again for
            // the animation that is already running therefore restarts it from frame 0 with its
            // flags cleared.
            if (iActiveAnimation != -1 || m_iActiveAnimation != iActiveAnimation)
            {
                // GoPreviousAnim later returns to the animation remembered here, which is what
                // PLAY_ONCE_GO_PREVIOUS relies on.
                m_iLastActiveAnimation = m_iActiveAnimation;
                m_iActiveAnimation = iActiveAnimation;
                // -1 has no frame slot: no animation runs, so there is no frame to restart.
                if (iActiveAnimation != -1)
                {
                    setFrame(0);
                    setFrameDuration(0);
                }

                // Clearing both flags lets a hidden or finished object play again; while hide
                // stays set, Update and Render keep returning early.
                setHideAnimation(false);
                setDoneAnimation(false);
            }
        }

        /// <summary>
        /// Only swaps the active index back. m_iLastActiveAnimation is not updated, so a second
        /// call stays on the same animation. The target keeps its stored frame and time, so it
        /// resumes where it stopped.
        /// </summary>
        public void GoPreviousAnim()
        {
            m_iActiveAnimation = m_iLastActiveAnimation;
        }

        //
        // Private members
        //
        internal itlAnimationControllerData(int iTotalAnimations, float fDepth)
        {
            // Every object starts on animation 0, with 0 also recorded as its previous animation.
            m_iActiveAnimation = 0;
            m_iLastActiveAnimation = 0;

            m_bChangedAnimation = false;
            m_bDoneAnimation = false;
            m_bHideAnimation = false;

            // Create a list for the frames of animation
            m_iFrame = new SByte[iTotalAnimations];
            // One frame index and one time counter per animation. iTotalAnimations is the count
            // that itlAnimationController.createInstance reads as a byte, so it is 0 to 255.
            m_iFrameDuration = new int[iTotalAnimations];

            // Initialize all frames to 0
            for (int iFrame = 0; iFrame < iTotalAnimations; iFrame++)
            {
                m_iFrame[iFrame] = 0;
                m_iFrameDuration[iFrame] = 0;
            }

            for (int i = 0; i < 15; i++)
            {
                // Depths are consecutive integers counted up from the truncated start value.
                // fDepth 3.7 gives 3, 4, 5 and so on up to 17: the cast drops the fraction each
                // time, while the increment keeps it.
                m_iDepth[i] = (int)fDepth;
                fDepth++;
            }
        }

        /// <summary>
        /// Private and empty, so code outside the class cannot make an instance whose frame arrays
        /// are null; ControllerData goes through the internal constructor instead.
        /// </summary>
        private itlAnimationControllerData()
        {

        }
    }

    /// <summary>
    /// Holds only per-set data and no per-object playback state, so one controller can step and
    /// draw many itlAnimationControllerData instances, each passed in by ref.
    /// </summary>
    public class itlAnimationController
    {
        /// <summary>
        /// The numeric values match the transition bytes read from file into m_iTransition.
        /// UpdateAni and UpdateAniReverse switch on them when a pass runs past its end.
        /// </summary>
        public enum AnimationTransition
        {
            PLAY_ONCE_AND_STAY = 0,
            PLAY_LOOP = 1,
            PLAY_ONCE_GO_PREVIOUS = 2,
            PLAY_ONCE_AND_HIDE = 3
        }

        //
        // Private members
        //
        private const int MAX_VERTICES = 6;
        /// <summary>
        /// The vertex buffer at the end of the class has MAX_TRIANGLES * MAX_VERTICES = 24 * 6 =
        /// 144 entries, room for 24 sprite quads of six vertices each in one Render call.
        /// </summary>
        private const int MAX_TRIANGLES = 24;

        // ID for animation set
        private byte m_iAnimationSetId;

        // Type of transition for each animation
        private byte[] m_iTransition;

        // Defines the total animation we have
        private int m_iTotalAnimations;

        // Global scaling factor that applies to all sprites
        private float m_fScale;

        // Global X offset that applies to all sprites
        private float m_fXOffset;

        // Global Y offset that applies to all sprites
        private float m_fYOffset;

        // Texture UVs
        private float m_u1, m_v1, m_u2 = 1.0f, m_v2 = 1.0f;

        // Temporary vertices and UVs
        private Vector2[] m_tempVert = new Vector2[4];
        /// <summary>
        /// Scratch arrays reused for every sprite in Render. They hold one quad's four corners in
        /// local space, their texture coordinates, and the corners after rotation and translation.
        /// </summary>
        private Vector2[] m_tempTexCoords = new Vector2[4];
        private Vector2[] m_tempWorldVert = new Vector2[4];

        //
        // Private members
        //
        private itlAnimationController()
        {

            // createInstance overwrites each of these right after construction, and m_iTransition
            // stays null until it does.
            m_iAnimationSetId = 0;

            m_iTotalAnimations = 0;

            m_fScale = 0.0f;

            m_fXOffset = 0.0f;

            m_fYOffset = 0.0f;


        }

        // Create controller for animation and sprite rendering
        public static itlAnimationController createInstance(FileIO pFile)
        {
            itlAnimationController pNewController = new itlAnimationController();

            // The reads must follow the file layout exactly: three floats (scale, X offset, Y
            // offset), a byte with the animation count, a byte with the set id, then one
            // transition byte per animation.
            pNewController.m_fScale = pFile.readFloat();

            pNewController.m_fXOffset = pFile.readFloat();

            pNewController.m_fYOffset = pFile.readFloat();

            pNewController.m_iTotalAnimations = pFile.readByte();

            pNewController.m_iAnimationSetId = pFile.readByte();

            // With a count of 0 this array is empty, and the update and render methods skip their
            // work on m_iTotalAnimations <= 0.
            pNewController.m_iTransition = new byte[pNewController.m_iTotalAnimations];

            pFile.readStream(pNewController.m_iTransition, (uint)pNewController.m_iTotalAnimations);

            return pNewController;
        }

        /// <summary>
        /// Each animated object needs its own data; fDepth seeds that object's 15 consecutive depth
        /// slots.
        /// </summary>
        public itlAnimationControllerData ControllerData(float fDepth)
        {
            return new itlAnimationControllerData(m_iTotalAnimations, fDepth);
        }


        // Update the array of vertices to match our animation sprites
        private Vector2 RefPoint(bool bTravelLeft, itlAnimationControllerData activeAnimation, int index)
        {
            // get info from animation manager
            elvevioAnimationLibrary animation_library = EngineManager.Instance.GetAnimationLibrary();

            // get specific animation set
            elvevioAnimationData activeanimation_set = animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());

            // fill with live action data	
            if (index < activeanimation_set.getNumPoints(activeAnimation.Frame()))
            {
                // Builds the local-space position of reference point index on the current frame:
                // divide by 10, negate Y, mirror X unless travelling left, add the global offsets,
                // then scale. For point (50, 20) facing right, with offsets (1, 2) and scale 2, X
                // goes 5, -5, -4, -8 and Y goes -2, 0, 0.
                Vector2 refPoint = new Vector2((float)activeanimation_set.getPointX(activeAnimation.Frame(), (SByte)index),
                                        (float)activeanimation_set.getPointY(activeAnimation.Frame(), (SByte)index));
                // world coordinates don't map real well to rendering coordinates
                // ( 1 smallest pixel unit is 0.1f in rendering coordinates ), so adjust here
                refPoint.X /= 10.0f;
                refPoint.Y = -refPoint.Y / 10.0f;

                // Facing right mirrors the point, which matches Render, where sprites facing right
                // are laid out mirrored around the origin.
                if (bTravelLeft == false)
                refPoint.X = -refPoint.X;

                /* adjust for each character object*/
                if (bTravelLeft)
                refPoint.X -= m_fXOffset;
                else
                    refPoint.X += m_fXOffset;

                refPoint.Y += m_fYOffset;

                // adjust all sprite in this elvevioAnimationDataController by global scale parameter that was set at initialization
                refPoint.X *= m_fScale;
                refPoint.Y *= m_fScale;
                return refPoint;
            }

            // An index beyond the frame's point count yields the origin rather than failing.
            return new Vector2(0.0f, 0.0f);
        }


        /// <summary>
        /// Asks the library for the whole length of the active animation, truncated to int; the
        /// result does not depend on the current frame.
        /// </summary>
        public int TotalDuration(itlAnimationControllerData activeAnimation)
        {
            // get info from animation manager
            elvevioAnimationLibrary animation_library = EngineManager.Instance.GetAnimationLibrary();

            // get specific animation set
            elvevioAnimationData activeanimation_set = animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());

            return (int)activeanimation_set.getTotalDuration();
        }

        /// <summary>
        /// Steps one frame backward, carrying the leftover time over; stepping back past frame 0
        /// ends the pass.
        /// </summary>
        public void UpdateAniReverse(ref itlAnimationControllerData activeAnimation, ref elvevioAnimationData animationData)
        {
            // set frame duration
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() - animationData.getDuration(activeAnimation.Frame()));

            // decrement frame
            activeAnimation.setFrame((SByte)(activeAnimation.Frame() - 1));

            // In reverse, a pass ends only when the step goes below frame 0. The cases below
            // either restore a valid frame or wrap around.
            if (activeAnimation.Frame() < 0)
            {
                // The transition is looked up through the public field m_iActiveAnimation, which
                // holds the same value ActiveAnimation returns.
                switch (m_iTransition[activeAnimation.m_iActiveAnimation])
                {
                    case (byte)AnimationTransition.PLAY_ONCE_AND_STAY:    // play once, freeze on last frame of animation
                        // Played backwards, -1 + 1 lands on frame 0, so the freeze is on the first
                        // frame and the done flag is raised.
                        activeAnimation.setFrame((SByte)(activeAnimation.Frame() + 1));
                        activeAnimation.setDoneAnimation(true);
                        break;

                    case (byte)AnimationTransition.PLAY_LOOP:     // play continuous loop
                        // Played backwards, the loop goes on from the last frame.
                        activeAnimation.setFrame((SByte)(animationData.m_iNumOfFrames - 1));
                        break;

                    case (byte)AnimationTransition.PLAY_ONCE_GO_PREVIOUS:     // play once, transition back to previously active animation
                        // The frame goes back to 0 and the flag is left for the Update methods,
                        // which reset this slot and return to the previous animation.
                        activeAnimation.setFrame((SByte)(activeAnimation.Frame() + 1));
                        activeAnimation.setChangedAnimation(true);
                        break;

                    case (byte)AnimationTransition.PLAY_ONCE_AND_HIDE:    // play once, transition to NULL animation
                        // Holds frame 0 and raises both flags; from then on Update and Render
                        // return early.
                        activeAnimation.setFrame((SByte)(activeAnimation.Frame() + 1));
                        activeAnimation.setDoneAnimation(true);
                        activeAnimation.setHideAnimation(true);
                        break;

                    default:                // never touch active animation
                        break;
                }
            }
        }

        /// <summary>
        /// Forward counterpart of UpdateAniReverse. It takes the current frame's duration out of
        /// the accumulated time, so the leftover carries over, then advances one frame; running
        /// past the last frame applies this animation's transition. With 100 per frame, an
        /// accumulated 140 leaves 40 on the next frame.
        /// </summary>
        public void UpdateAni(ref itlAnimationControllerData activeAnimation, ref elvevioAnimationData animationData)
        {
            // set frame duration
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() - animationData.getDuration(activeAnimation.Frame()));

            // increment frame
            activeAnimation.setFrame((SByte)(activeAnimation.Frame() + 1));

            // m_iNumOfFrames is the frame count of this animation, so the last valid frame is
            // m_iNumOfFrames - 1.
            if (activeAnimation.Frame() >= animationData.m_iNumOfFrames)
            {
                switch (m_iTransition[activeAnimation.m_iActiveAnimation])
                {
                    case (byte)AnimationTransition.PLAY_ONCE_AND_STAY:    // play once, freeze on last frame of animation
                        // Steps back to the last frame and keeps it there. Later steps still
                        // subtract that frame's duration and land on it again, so the time drains
                        // while the frame holds.
                        activeAnimation.setFrame((SByte)(activeAnimation.Frame() - 1));
                        activeAnimation.setDoneAnimation(true);
                        break;

                    case (byte)AnimationTransition.PLAY_LOOP:     // play continuous loop
                        // Wraps to the first frame; the leftover time stays in the counter and
                        // counts toward frame 0.
                        activeAnimation.setFrame(0);
                        break;

                    case (byte)AnimationTransition.PLAY_ONCE_GO_PREVIOUS:     // play once, transition back to previously active animation
                        // The frame index stays on the last frame here; the caller resets it to 0
                        // when it sees ChangedAnimation.
                        activeAnimation.setFrame((SByte)(activeAnimation.Frame() - 1));
                        activeAnimation.setChangedAnimation(true);
                        break;

                    case (byte)AnimationTransition.PLAY_ONCE_AND_HIDE:    // play once, transition to NULL animation
                        // Holds the last frame and raises both flags, after which Update,
                        // SkipUpdate and Render return early.
                        activeAnimation.setFrame((SByte)(activeAnimation.Frame() - 1));
                        activeAnimation.setDoneAnimation(true);
                        activeAnimation.setHideAnimation(true);
                        break;

                    default:
                        break;
                }
            }
        }

        // Update all timing elements of the controller -- skip any frames/vertices updates
        public void SkipUpdate(ref itlAnimationControllerData activeAnimation, bool bReverse, int iElapsedTime)
        {
            // cancel out
            if (activeAnimation.HideAnimation() ||
                m_iTotalAnimations <= 0 ||
                activeAnimation.ActiveAnimation() == -1)
                return;

            // setup data animation sets
            elvevioAnimationLibrary animation_library = EngineManager.Instance.GetAnimationLibrary();
            // The set is fetched once. The active animation cannot change inside the loop below,
            // because the switch back to the previous animation happens only after it.
            elvevioAnimationData activeanimation_set = animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());

            // increment duration
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() + iElapsedTime);

            // Unlike Update, this loops until the time fits inside the current frame, so one long
            // gap can skip several frames. With 100 per frame, 90 accumulated and 250 elapsed, the
            // total of 340 steps three frames and leaves 40. Time equal to a frame's duration does
            // not step, because the test is strict.
            while (activeAnimation.FrameDuration() > activeanimation_set.getDuration(activeAnimation.Frame()))
            {
                if (bReverse == true)
                    UpdateAniReverse(ref activeAnimation, ref activeanimation_set);
                else
                    UpdateAni(ref activeAnimation, ref activeanimation_set);
            }

            // update with new active animation if we have reached the end of current animation set and need to revert back to last set
            if (activeAnimation.ChangedAnimation())
            {
                // reset frame duration;
                activeAnimation.setFrame(0);
                // This reset applies to the animation that just finished, because GoPreviousAnim
                // has not yet switched the index. The previous animation then resumes at its own
                // stored frame.
                activeAnimation.setFrameDuration(0);

                activeAnimation.GoPreviousAnim();
                activeAnimation.setChangedAnimation(false);
            }
        }

        // Update all timing elements of the controller
        public void Update(ref itlAnimationControllerData activeAnimation, int iElapsedTime, bool bReverse)
        {
            // cancel out
            if (activeAnimation.HideAnimation() ||
                m_iTotalAnimations <= 0 ||
                activeAnimation.ActiveAnimation() == -1)
                return;

            // setup data animation sets
            elvevioAnimationLibrary animation_library = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData activeanimation_set = animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());

            // increment duration
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() + iElapsedTime);

            // At most one frame step per call, even if the accumulated time covers several frames;
            // the rest stays in the counter for later calls. With 100 per frame and 340
            // accumulated, this call moves one frame and leaves 240.
            if (activeAnimation.FrameDuration() > activeanimation_set.getDuration(activeAnimation.Frame()))
            {
                if (bReverse == true)
                    UpdateAniReverse(ref activeAnimation, ref activeanimation_set);
                else
                    UpdateAni(ref activeAnimation, ref activeanimation_set);
            }

            // update with new active animation if we have reached the end of current animation set and need to revert back to last set
            if (activeAnimation.ChangedAnimation())
            {
                // reset frame duration;
                activeAnimation.setFrame(0);
                // Same order as in SkipUpdate: the finished animation's slot is reset before
                // switching back.
                activeAnimation.setFrameDuration(0);

                activeAnimation.GoPreviousAnim();
                activeAnimation.setChangedAnimation(false);
            }
        }

        // Update all timing elements of the controller
        public void Update(ref itlAnimationControllerData activeAnimation, int iElapsedTime, ref int iAnimationPlayed, bool bReverse)
        {
            // cancel out
            if (activeAnimation.HideAnimation() ||
                m_iTotalAnimations <= 0 ||
                activeAnimation.ActiveAnimation() == -1)
                return;

            // setup data animation sets
            elvevioAnimationLibrary animation_library = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData activeanimation_set = animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());

            // increment duration
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() + iElapsedTime);

            if (activeAnimation.FrameDuration() > activeanimation_set.getDuration(activeAnimation.Frame()))
            {
                if (bReverse == true)
                    UpdateAniReverse(ref activeAnimation, ref activeanimation_set);
                else
                    UpdateAni(ref activeAnimation, ref activeanimation_set);
            }

            // update with new active animation if we have reached the end of current animation set and need to revert back to last set
            if (activeAnimation.ChangedAnimation())
            {
                // reset frame duration;
                activeAnimation.setFrame(0);
                activeAnimation.setFrameDuration(0);

                activeAnimation.GoPreviousAnim();
                activeAnimation.setChangedAnimation(false);

                // Reports the animation returned to only when a switch back happened; otherwise
                // iAnimationPlayed keeps its value.
                iAnimationPlayed = activeAnimation.ActiveAnimation();
            }
        }

        // Update the shape of your sprites
        public void Render(bool bTravelLeft, Vector2 position, float angle, float red, float green, float blue, ref itlAnimationControllerData activeAnimation, float fAlpha)
        {
            // no need to render anything
            if (fAlpha <= 0.0f ||
                activeAnimation.HideAnimation() ||
                activeAnimation.ActiveAnimation() == -1)
                return;

            // get information from animations manager
            elvevioAnimationLibrary animation_library = EngineManager.Instance.GetAnimationLibrary();
            physAABB aabb;
            aabb = new physAABB();
            float halfwidth = (animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation()).ExtendWidth()) / 2;
            float halfheight = (animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation()).ExtendHeight()) / 2;
            aabb.lowerBound = new Vector2((position.X - halfwidth), (position.Y - halfheight));
            aabb.upperBound = new Vector2((position.X + halfwidth), (position.Y + halfheight));

            // A set with no animations draws nothing.
            if (m_iTotalAnimations > 0)
            {
                // One rotation built from angle serves every sprite of this object; physMulT
                // applies it to each corner before the position is added.
                physMat22 Rot = new physMat22(angle);
                // iTotalActiveSprites and iRenderCount both rise by six for each drawn sprite, so
                // they count vertices, not sprites. iRenderCount is the write position in
                // m_pRenderData.
                int iTotalActiveSprites = 0;
                int iRenderCount = 0;

                // get data	
                elvevioSpriteLibrary sprite_library = EngineManager.Instance.GetSpriteLibrary();
                elvevioAnimationData activeanimation_set = animation_library.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
                // The sprite set and its texture are chosen per animation set, not per animation,
                // so every sprite drawn here comes from the same texture.
                byte SpriteSet = animation_library.getSpriteSetId(m_iAnimationSetId);
                byte SpriteID = 0;

                // setup colors based on red, green, and blue
                byte red_255 = (byte)(red * fAlpha * 255.0f);
                // Each channel is scaled by alpha before the byte cast truncates it: 1.0 with
                // fAlpha 0.5 gives 127.5, stored as 127.
                byte green_255 = (byte)(green * fAlpha * 255.0f);
                byte blue_255 = (byte)(blue * fAlpha * 255.0f);
                byte alpha_255 = (byte)(fAlpha * 255.0f);

                // begin rendering loop
                bool bLocalTravelLeft = bTravelLeft;
                // Loops over the set's sprite count, and each slot yields a sprite id for the
                // current frame.
                for (int iSprite = 0; iSprite < activeanimation_set.getNumOfSprites(); iSprite++)
                {
                    SpriteID = activeanimation_set.getSpriteId(activeAnimation.Frame(), (SByte)iSprite);

                    // setup color
                    for (int j = 0; j < MAX_VERTICES; j++)
                    {
                        // Colors are written into the next six slots before the sprite id is
                        // checked. A skipped sprite leaves iRenderCount where it was, so the next
                        // sprite overwrites these slots.
                        this.m_pRenderData[j + iRenderCount].Color.R = red_255;
                        this.m_pRenderData[j + iRenderCount].Color.G = green_255;
                        this.m_pRenderData[j + iRenderCount].Color.B = blue_255;
                        this.m_pRenderData[j + iRenderCount].Color.A = alpha_255;
                    }

                    // Id 255 marks an empty slot in this frame, and no quad is emitted for it.
                    if (SpriteID != 255)
                    {
                        // update texture uvs
                        float fWidth = sprite_library.getSpriteSet(SpriteSet).getSpriteWidth(SpriteID);
                        // Sizes are in sprite pixels and go through the same divide-by-10 and
                        // global scale as the positions below.
                        float fHeight = sprite_library.getSpriteSet(SpriteSet).getSpriteHeight(SpriteID);

                        // Reset for every sprite so that one sprite's flip does not carry over to
                        // the next.
                        bLocalTravelLeft = bTravelLeft;

                        // deal with flipping of sprite sheet
                        int flipped = (int)activeanimation_set.getFlipped(activeAnimation.Frame(), (SByte)iSprite) & 1;
                        // Bit 0 of the flip value mirrors the sprite horizontally. It only swaps
                        // the U coordinates below; the quad is still placed using bTravelLeft.
                        if (flipped == 1)
                        {
                            bLocalTravelLeft = !bLocalTravelLeft;
                        }

                        // get offset 
                        float fXOffset = -activeanimation_set.getXOffset(activeAnimation.Frame(), (SByte)iSprite) / 10.0f;

                        // Offsets from the data are negated, then negated back when travelling
                        // left, so a sprite's X offset mirrors with the facing direction.
                        if (bTravelLeft == true)
                            fXOffset = -fXOffset;

                        float fYOffset = -activeanimation_set.getYOffset(activeAnimation.Frame(), (SByte)iSprite) / 10.0f;


                        // move down half height and half width

                        if (bTravelLeft == true)
                            fXOffset -= m_fXOffset;
                        else
                            fXOffset += m_fXOffset;

                        // The global offsets are added after the divide by 10 but before scaling,
                        // so they are in rendering units and grow with m_fScale.
                        fYOffset += m_fYOffset;


                        // adjust all sprite in this elvevioAnimationDataController by global scale parameter that was set at initialization
                        fWidth = fWidth / 10.0f * m_fScale;
                        // For example, a 40-pixel-wide sprite at scale 1.5 becomes 40 / 10 * 1.5 =
                        // 6 units wide.
                        fHeight = fHeight / 10.0f * m_fScale;
                        fXOffset = fXOffset * m_fScale;
                        fYOffset = fYOffset * m_fScale;

                        // Facing right, the quad spans from x - width to x, the mirror of the
                        // left-facing span from x to x + width.
                        if (bTravelLeft == false)
                            fXOffset -= fWidth;

                        // The corners go around the rectangle in order: 0 is (x, y-h), 1 is (x,
                        // y), 2 is (x+w, y) and 3 is (x+w, y-h). The quad therefore spans fHeight
                        // toward smaller Y from fYOffset.
                        m_tempVert[0] = new Vector2(fXOffset, fYOffset - fHeight);
                        m_tempVert[1] = new Vector2(fXOffset, fYOffset);
                        m_tempVert[2] = new Vector2(fXOffset + fWidth, fYOffset);
                        m_tempVert[3] = new Vector2(fXOffset + fWidth, fYOffset - fHeight);

                        // Rotating in local space and only then adding position turns the sprite
                        // around the object's position, not around the world origin.
                        m_tempWorldVert[0] = MathUtils.physMulT(ref Rot, m_tempVert[0]);
                        m_tempWorldVert[1] = MathUtils.physMulT(ref Rot, m_tempVert[1]);
                        m_tempWorldVert[2] = MathUtils.physMulT(ref Rot, m_tempVert[2]);
                        m_tempWorldVert[3] = MathUtils.physMulT(ref Rot, m_tempVert[3]);

                        m_tempWorldVert[0] += position;
                        m_tempWorldVert[1] += position;
                        m_tempWorldVert[2] += position;
                        m_tempWorldVert[3] += position;

                        // update positions
                        this.m_pRenderData[0 + iRenderCount].Position.X = m_tempWorldVert[0].X;
                        // The quad becomes two triangles, 0-1-2 and 0-2-3, written as six separate
                        // vertices because the draw call below uses a plain triangle list without
                        // indices.
                        this.m_pRenderData[0 + iRenderCount].Position.Y = m_tempWorldVert[0].Y;
                        this.m_pRenderData[1 + iRenderCount].Position.X = m_tempWorldVert[1].X;
                        this.m_pRenderData[1 + iRenderCount].Position.Y = m_tempWorldVert[1].Y;
                        this.m_pRenderData[2 + iRenderCount].Position.X = m_tempWorldVert[2].X;
                        this.m_pRenderData[2 + iRenderCount].Position.Y = m_tempWorldVert[2].Y;

                        this.m_pRenderData[3 + iRenderCount].Position.X = m_tempWorldVert[0].X;
                        this.m_pRenderData[3 + iRenderCount].Position.Y = m_tempWorldVert[0].Y;
                        this.m_pRenderData[4 + iRenderCount].Position.X = m_tempWorldVert[2].X;
                        this.m_pRenderData[4 + iRenderCount].Position.Y = m_tempWorldVert[2].Y;
                        this.m_pRenderData[5 + iRenderCount].Position.X = m_tempWorldVert[3].X;
                        this.m_pRenderData[5 + iRenderCount].Position.Y = m_tempWorldVert[3].Y;

                        // This is the same set that sprite_library.getSpriteSet(SpriteSet)
                        // returned above, fetched again through EngineManager.
                        elvevioSpriteSetData set = EngineManager.Instance.GetSpriteLibrary().getSpriteSet(SpriteSet);
                        float texU1 = set.getScaleU(SpriteID);
                        float texV1 = set.getScaleV(SpriteID);
                        float texTransformU = set.getTransformU(SpriteID);
                        float texTransformV = set.getTransformV(SpriteID);

                        // Maps the range m_u1..m_u2 (0 to 1) into this sprite's area of the sheet
                        // as U = u * scaleU + transformU. With scaleU 0.25 and transformU 0.5, the
                        // sprite spans U 0.5 to 0.75.
                        float texU1Final = m_u1 * texU1 + texTransformU;
                        float texU2Final = m_u2 * texU1 + texTransformU;
                        float texV1Final = m_v1 * texV1 + texTransformV;
                        float texV2Final = m_v2 * texV1 + texTransformV;

                        // Facing right puts the far U edge on corners 0 and 1, which mirrors the
                        // image to match the mirrored quad; bit 0 of the flip value inverts this
                        // choice.
                        if (bLocalTravelLeft == false)
                        {
                            m_tempTexCoords[0].X = texU2Final;
                            m_tempTexCoords[1].X = texU2Final;
                            m_tempTexCoords[2].X = texU1Final;
                            m_tempTexCoords[3].X = texU1Final;
                        }
                        else
                        {
                            m_tempTexCoords[0].X = texU1Final;
                            m_tempTexCoords[1].X = texU1Final;
                            m_tempTexCoords[2].X = texU2Final;
                            m_tempTexCoords[3].X = texU2Final;
                        }

                        // Bit 1 (value 2) flips the sprite vertically by swapping which V edge
                        // goes to corners 1 and 2 and which goes to corners 0 and 3.
                        flipped = (int)activeanimation_set.getFlipped(activeAnimation.Frame(), (SByte)iSprite) & 2;
                        if (flipped != 2)
                        {
                            m_tempTexCoords[0].Y = texV2Final;
                            m_tempTexCoords[1].Y = texV1Final;
                            m_tempTexCoords[2].Y = texV1Final;
                            m_tempTexCoords[3].Y = texV2Final;
                        }
                        else
                        {
                            m_tempTexCoords[0].Y = texV1Final;
                            m_tempTexCoords[1].Y = texV2Final;
                            m_tempTexCoords[2].Y = texV2Final;
                            m_tempTexCoords[3].Y = texV1Final;
                        }

                        // add texture data to vertices
                        this.m_pRenderData[0 + iRenderCount].TextureCoordinate.X = m_tempTexCoords[0].X;
                        // Texture coordinates follow the same corner order as the positions:
                        // 0-1-2, then 0-2-3.
                        this.m_pRenderData[0 + iRenderCount].TextureCoordinate.Y = m_tempTexCoords[0].Y;
                        this.m_pRenderData[1 + iRenderCount].TextureCoordinate.X = m_tempTexCoords[1].X;
                        this.m_pRenderData[1 + iRenderCount].TextureCoordinate.Y = m_tempTexCoords[1].Y;
                        this.m_pRenderData[2 + iRenderCount].TextureCoordinate.X = m_tempTexCoords[2].X;
                        this.m_pRenderData[2 + iRenderCount].TextureCoordinate.Y = m_tempTexCoords[2].Y;

                        this.m_pRenderData[3 + iRenderCount].TextureCoordinate.X = m_tempTexCoords[0].X;
                        this.m_pRenderData[3 + iRenderCount].TextureCoordinate.Y = m_tempTexCoords[0].Y;
                        this.m_pRenderData[4 + iRenderCount].TextureCoordinate.X = m_tempTexCoords[2].X;
                        this.m_pRenderData[4 + iRenderCount].TextureCoordinate.Y = m_tempTexCoords[2].Y;
                        this.m_pRenderData[5 + iRenderCount].TextureCoordinate.X = m_tempTexCoords[3].X;
                        this.m_pRenderData[5 + iRenderCount].TextureCoordinate.Y = m_tempTexCoords[3].Y;

                        // draw new version of vertices
                        iTotalActiveSprites += MAX_VERTICES;
                        // Only a drawn sprite moves both counters on, by six vertices.
                        iRenderCount += MAX_VERTICES;
                    }
                }

                // Set our texture
                itlTexture tex = sprite_library.getTexture(SpriteSet);
                if (tex != null)
                {
                    // Draw the sprite
                    if (iTotalActiveSprites > 0)
                    {
                        MainApp.getInstance.getHudEffect.Texture = tex.m_texture;
                        MainApp.getInstance.getHudEffect.CurrentTechnique.Passes[0].Apply();
                        // The primitive count is vertices / 3, so three sprites give 18 vertices
                        // and 6 triangles. Pass 0 is applied first so that the effect's texture
                        // and states are in place for the draw.
                        MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_pRenderData, 0, iTotalActiveSprites / 3);
                    }
                }
                else
                {
                    MainApp.getInstance.getHudEffect.Texture = null;
                    MainApp.getInstance.getHudEffect.CurrentTechnique.Passes[0].Apply();
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_pRenderData, 0, iTotalActiveSprites / 3);
                }

            }
        }

        /// <summary>
        /// Returns the set id read by createInstance, which every library lookup here uses.
        /// </summary>
        public byte GetSetId()
        {
            return m_iAnimationSetId;
        }

        /// <summary>
        /// Replaces the scale read from file; it takes effect on the next Render or RefPoint call,
        /// since both multiply by m_fScale each time.
        /// </summary>
        public void setScale(float fScale)
        {
            m_fScale = fScale;
        }

        /// <summary>
        /// Shared by all Render calls on this controller; only the entries a call has just written,
        /// up to iTotalActiveSprites, are drawn.
        /// </summary>
        private VertexPositionColorTexture[] m_pRenderData = new VertexPositionColorTexture[MAX_TRIANGLES * MAX_VERTICES];
    
    }
}
