/*
 * Base class for every HUD element. It holds a name id, center, offset, dimensions, rotation angle
 * and RGBA tint, and it declares empty virtual hooks for rendering, per-frame update, the touch
 * input phases and save/load, which subclasses override. LoadData fills the geometry and tint from
 * a FileIO stream in a fixed order, and getType lets containers tell element kinds apart.
 */
using Escape;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
    public class itrBaseUIObject
    {
        /// <summary>
        /// Type tag returned by getType. itrHudView.LoadData casts integers read from the stream
        /// straight to this enum, so the numeric values are part of the file format.
        /// </summary>
        public enum eUIObjectType
        {
            UI_TYPE_NONE = 0,
            UI_TYPE_BUTTON,
            UI_TYPE_IMAGE,
            UI_TYPE_TEXT,
            UI_TYPE_HUD,
            UI_TYPE_STAR_RATING,
            UI_TYPE_SCROLLVIEW,
            UI_TYPE_TABLEVIEW,
            UI_TYPE_TEXTBOX
        }

        protected itrHudView m_pParent;

        protected uint m_iName;

        protected Vector2 m_vCenter;
        protected Vector2 m_vOffset;
        protected Vector2 m_vDimensions;

        protected bool m_bFlag;
        protected bool m_bHidden;
        protected float m_fRotatedAngle;

        /// <summary>
        /// The tint channels default to 1, which is opaque white, for objects never loaded from a
        /// file.
        /// </summary>
        protected float m_fAlpha = 1.0f;
        protected float m_fRed = 1.0f;
        protected float m_fGreen = 1.0f;
        protected float m_fBlue = 1.0f;

        /// <summary>
        /// m_vOffset is left at its default value of zero.
        /// </summary>
        protected itrBaseUIObject()
        {
            m_vCenter = new Vector2(0.0f, 0.0f);
            m_vDimensions = new Vector2(0.0f, 0.0f);
            m_pParent = null;
        }

        protected itrBaseUIObject(itrHudView pParent)
        {
            m_vCenter = new Vector2(0.0f, 0.0f);
            m_vDimensions = new Vector2(0.0f, 0.0f);
            m_vOffset = new Vector2(0.0f, 0.0f);
            m_pParent = pParent;
        }

        public virtual void Render(BasicEffect pEffect)
        {
        }

        public virtual void Render()
        {
        }

        public virtual void Update(float fTimeElapsed)
        {
        }

        /// <summary>
        /// bValid is passed by reference so a handler can set it to claim the touch. itrHudView
        /// stops offering a began touch to further elements once it is true.
        /// </summary>
        public virtual void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
        }

        public virtual void HandleInputMove(TouchCollection touches)
        {
        }

        public virtual void HandleInputEnd(TouchCollection touches)
        {
        }

        public virtual void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
        }

        public virtual void ResetInput()
        {
        }

        public virtual void LoadData(FileIO pFile)
        {
            LoadData(pFile, null);
        }

        public virtual void LoadData(FileIO pFile, itrHudView pParent)
        {
            // The read order is fixed: name, center X and Y, dimensions X and Y, rotation, then
            // alpha, red, green and blue. Reading in any other order would shift every later
            // field.
            m_iName = pFile.readInt();

            m_vCenter.X = pFile.readFloat();
            m_vCenter.Y = pFile.readFloat();
            m_vDimensions.X = pFile.readFloat();
            m_vDimensions.Y = pFile.readFloat();

            m_fRotatedAngle = pFile.readFloat();

            m_fAlpha = pFile.readFloat();
            m_fRed = pFile.readFloat();
            m_fGreen = pFile.readFloat();
            m_fBlue = pFile.readFloat();
        }

        /// <summary>
        /// Only the dimensions change here, and the center stays where it was. itrHudView overrides
        /// this to recompute its edges as well.
        /// </summary>
        public virtual void setFrame(float x, float y)
        {
            m_vDimensions.X = x;
            m_vDimensions.Y = y;
        }

        public virtual void setAlpha(float alpha)
        {
            m_fAlpha = alpha;
        }

        public virtual void setOffset(Vector2 vOffset)
        {
            m_vOffset = vOffset;
        }

        public virtual eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_NONE;
        }

        public uint getName()
        {
            return m_iName;
        }

        public Vector2 getPosition()
        {
            return m_vCenter;
        }

        public Vector2 getDimensions()
        {
            return m_vDimensions;
        }

        public itrHudView getParent()
        {
            return m_pParent;
        }

        public bool isHidden()
        {
            return m_bHidden;
        }


        
        /// <summary>
        /// Accumulates into iSize. The base adds nothing, so an object without saved state
        /// contributes zero.
        /// </summary>
        public virtual void SaveSize(ref uint iSize)
        {
        }

        public virtual void Save(FileIO pFile)
        {
        }

        public virtual void Load(FileIO pFile)
        {
        }
    }
}
