/*
 * A HUD view is itself a UI object that owns three element lists: m_listOfElements for lookup by
 * name, m_listOfElementsRender for drawing and update order, and m_listOfElementsInput for touch
 * dispatch. It also keeps a per-view map from function id to FUNC_PTR callbacks, which falls back
 * to the engine-wide map. LoadData builds text, image and button children from a FileIO stream;
 * each goes into the lookup and render lists, and buttons also go into the input list. Render sets
 * an orthographic projection and the HUD rotation, then draws from the topmost opaque child view
 * upward, while input reaches children only when ViewManager reports this view as current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Escape;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
    public class itrHudView : itrBaseUIObject
    {
        /// <summary>
        /// Edges are derived from the center and dimensions in setFrame and setPosition. Left and
        /// right use the Y dimension and bottom and top the X dimension, matching the swapped axes
        /// of the projection in Render.
        /// </summary>
        protected float m_fLeft;
        protected float m_fRight;
        protected float m_fBottom;
        protected float m_fTop;
        protected Vector2 m_vLocalScrollViewCenter = Vector2.Zero;
        /// <summary>
        /// Callbacks keyed by function id; getFunction looks here before the engine table.
        /// </summary>
        private Dictionary<uint, FUNC_PTR> m_pFunctionMap = new Dictionary<uint, FUNC_PTR>();
        /// <summary>
        /// One object can sit in several lists at once; RemoveSubview takes it out of all three.
        /// </summary>
        protected List<itrBaseUIObject> m_listOfElementsInput = new List<itrBaseUIObject>();
        protected List<itrBaseUIObject> m_listOfElementsRender = new List<itrBaseUIObject>();
        protected List<itrBaseUIObject> m_listOfElements = new List<itrBaseUIObject>();
        protected List<uint> m_listOfActionNames = new List<uint>();
        protected List<uint> m_listOfSpritesetNames = new List<uint>();
        protected bool m_bShouldLoadImages = true;

        public bool ShouldLoadImages
        {
            get { return m_bShouldLoadImages; }
        }

        public itrHudView()
        {
        }

        public itrHudView(itrHudView pParent)
            : base(pParent)
        {
        }

        /// <summary>
        /// Only the view that ViewManager reports as current processes touches, so background views
        /// ignore input even when their handlers are called.
        /// </summary>
        public virtual bool ShouldHandleInput()
        {
            return ViewManager.getInstance().getCurrentView() == this;
        }

        public override void Render()
        {
            // Half the screen size gives bounds that are symmetric around the origin.
            Vector2 vHalfScreen = new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf());

            Vector2 vLowerBounderies = -vHalfScreen;
            Vector2 vUpperBounderies = vHalfScreen;

            // Left and right take the Y half-extent and bottom and top take the X half-extent, so
            // the projection has its axes swapped. The depth range runs from 0 to 10.
            MainApp.getInstance.getHudEffect.Projection = Matrix.CreateOrthographicOffCenter(vLowerBounderies.Y, vUpperBounderies.Y, vLowerBounderies.X, vUpperBounderies.X, 0.0f, 10.0f);
            
            // First translates by minus half the screen, then applies the rotation matrix held by
            // PhysicsView. Coordinates measured from the corner are therefore centered before they
            // are rotated.
            Matrix world = Matrix.Multiply(Matrix.CreateTranslation(-MainApp.getInstance.getActualScreenWidthHalf(), -MainApp.getInstance.getActualScreenHeightHalf(), 0.0f), PhysicsView.getInstance().m_hudRotMat);
            MainApp.getInstance.getHudEffect.World = world; 

            // Scans down from the top of the render list for a start index. Transparent
            // itrBaseView entries are skipped, and the first opaque one becomes the start, so
            // nothing beneath it is drawn. Any element that is not an itrBaseView ends the scan
            // with a start of 0, as does a list of only transparent views. For example, [image,
            // opaqueView, transparentView] starts drawing at 1.
            int nTransparentRenderIndex = 0;
            if (m_listOfElementsRender.Count > 0)
            {
                for (int i = m_listOfElementsRender.Count - 1; i >= 0; --i)
                {
                    if (m_listOfElementsRender[i] is itrBaseView)
                    {
                        if (!((itrBaseView)m_listOfElementsRender[i]).m_bOpaque)
                        {
                            continue;
                        }

                        nTransparentRenderIndex = i;
                        break;
                    }
                    else
                    {
                        nTransparentRenderIndex = 0;
                        break;
                    }
                }
            }

            for (int i = nTransparentRenderIndex; i < m_listOfElementsRender.Count; ++i)
            {
                // Child HUD views other than the PhysicsView singleton call the parameterless
                // Render, such as this method, which sets its own matrices. Everything else,
                // including PhysicsView, draws with the shared HUD effect.
                if (m_listOfElementsRender[i].getType() == eUIObjectType.UI_TYPE_HUD && m_listOfElementsRender[i] != PhysicsView.getInstance())
                {
                    m_listOfElementsRender[i].Render();
                }
                else
                {
                    m_listOfElementsRender[i].Render(MainApp.getInstance.getHudEffect);
                }
            }
        }

        public override void Update(float fTimeElapsed)
        {
            // Every element in the render list is updated, including those below an opaque view
            // that Render skips.
            for (int i = 0; i < m_listOfElementsRender.Count; ++i)
            {
                m_listOfElementsRender[i].Update(fTimeElapsed);
            }
        }

        public virtual void Reset()
        {
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            if (!ShouldHandleInput())
            {
                return;
            }

            // Walks from the last element added, so later elements see the touch first. The first
            // element to set bValid stops the walk.
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].HandleInputBegan(touches, ref bValid);

                if (bValid)
                {
                    return;
                }
            }
        }

        public override void HandleInputMove(TouchCollection touches)
        {
            if (!ShouldHandleInput())
            {
                return;
            }

            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].HandleInputMove(touches);
            }
        }

        public override void HandleInputEnd(TouchCollection touches)
        {
            if (!ShouldHandleInput())
            {
                return;
            }

            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                // Guards against the list shrinking during a handler call. Once the index is past
                // the end, the remaining elements are skipped.
                if (i >= m_listOfElementsInput.Count)
                {
                    return;
                }

                m_listOfElementsInput[i].HandleInputEnd(touches);
            }
        }

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
            if (!ShouldHandleInput())
            {
                return;
            }

            // Unlike the began phase, the persist phase reaches every element regardless of
            // bValid.
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].HandleInputPersist(touches, ref bValid);
            }
        }

        public override void ResetInput()
        {
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].ResetInput();
            }
        }

        /// <summary>
        /// Drops the element and id lists but leaves the function map untouched.
        /// </summary>
        public virtual void ClearObjects()
        {
            m_listOfSpritesetNames.Clear();
            m_listOfActionNames.Clear();
            m_listOfElementsInput.Clear();
            m_listOfElementsRender.Clear();
            m_listOfElements.Clear();
        }

        public override void SaveSize(ref uint iSize)
        {
            // Walks the input list and then the render list, the same order Save and Load use. An
            // object that sits in both lists, such as a button from LoadData, is visited twice.
            for (int i = 0; i < m_listOfElementsInput.Count; ++i)
            {
                m_listOfElementsInput[i].SaveSize(ref iSize);
            }

            for (int i = 0; i < m_listOfElementsRender.Count; ++i)
            {
                m_listOfElementsRender[i].SaveSize(ref iSize);
            }
        }

        public override void Save(FileIO pFile)
        {
            for (int i = 0; i < m_listOfElementsInput.Count; ++i)
            {
                m_listOfElementsInput[i].Save(pFile);
            }

            for (int i = 0; i < m_listOfElementsRender.Count; ++i)
            {
                m_listOfElementsRender[i].Save(pFile);
            }
        }

        public override void Load(FileIO pFile)
        {
            // Both lists must have the same order and membership as when Save ran, because each
            // element reads its own part of the stream in turn.
            for (int i = 0; i < m_listOfElementsInput.Count; ++i)
            {
                m_listOfElementsInput[i].Load(pFile);
            }

            for (int i = 0; i < m_listOfElementsRender.Count; ++i)
            {
                m_listOfElementsRender[i].Load(pFile);
            }
        }

        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Record layout: name, one skipped byte, an element count, then for each element a
            // type integer followed by that element's own data. After the elements come the sprite
            // set ids and then the action ids, each list prefixed by its count.
            m_iName = pFile.readInt();

            pFile.readByte();

            int nCount = (int)pFile.readInt();

            for (int i = 0; i < nCount; ++i)
            {
                eUIObjectType uiType = (eUIObjectType)pFile.readInt();

                // For any type other than text, image or button nothing more is read, so the bytes
                // that follow are taken as the next type.
                switch (uiType)
                {
                    case eUIObjectType.UI_TYPE_TEXT:
                        {
                            itrUIObjectText pText = itrUIObjectText.createInstance(pFile, this);
                            m_listOfElements.Add(pText);
                            PushViewRender(pText);
                        }
                        break;

                    case eUIObjectType.UI_TYPE_IMAGE:
                        {
                            itrUIObjectImage pImage = itrUIObjectImage.createInstance(pFile, this);
                            m_listOfElements.Add(pImage);
                            PushViewRender(pImage);
                        }
                        break;

                    case eUIObjectType.UI_TYPE_BUTTON:
                        {
                            // Buttons are the only loaded type that is also added to the input
                            // list.
                            itrUIObjectButton pButton = itrUIObjectButton.createInstance(pFile, this);
                            m_listOfElements.Add(pButton);
                            PushViewRender(pButton);
                            PushViewInput(pButton);
                        }
                        break;

                    default:
                        break;
                }
            }

            nCount = (int)pFile.readInt();

            for (int i = 0; i < nCount; ++i)
            {
                m_listOfSpritesetNames.Add(pFile.readInt());
            }

            nCount = (int)pFile.readInt();

            for (int i = 0; i < nCount; ++i)
            {
                m_listOfActionNames.Add(pFile.readInt());
            }
        }

        public virtual void PushCommonElementsFront()
        {
        }

        public virtual void PushCommonElementsBack()
        {
        }

        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_HUD;
        }

        public itrUIObjectText getTextByName(uint iName)
        {
            itrBaseUIObject pBaseObject = null;
            itrUIObjectImage pImage = null;

            // Linear search that returns the first match, so a duplicated name resolves to the
            // earliest element.
            for (int c = m_listOfElements.Count, i = 0; i < c; ++i)
            {
                pBaseObject = m_listOfElements[i];

                if (pBaseObject.getType() == eUIObjectType.UI_TYPE_TEXT && pBaseObject.getName() == iName)
                {
                    return (itrUIObjectText)pBaseObject;
                }

                // Buttons are cast to itrUIObjectImage here, so the title text of a button is
                // found as well as that of an image.
                if (pBaseObject.getType() == eUIObjectType.UI_TYPE_IMAGE || pBaseObject.getType() == eUIObjectType.UI_TYPE_BUTTON)
                {
                    pImage = (itrUIObjectImage)pBaseObject;

                    if (pImage.getTitleText().getName() == iName)
                    {
                        return pImage.getTitleText();
                    }
                }
            }

            return null;
        }

        public itrUIObjectImage getImageByName(uint iName)
        {
            itrBaseUIObject pBaseObject = null;

            for (int c = m_listOfElements.Count, i = 0; i < c; ++i)
            {
                pBaseObject = m_listOfElements[i];

                // Matches the IMAGE type only, so a button with the same name is not returned.
                if (pBaseObject.getType() == eUIObjectType.UI_TYPE_IMAGE && pBaseObject.getName() == iName)
                {
                    return (itrUIObjectImage)pBaseObject;
                }
            }

            return null;
        }

        public itrUIObjectButton getButtonByName(uint iName)
        {
            itrBaseUIObject pBaseObject = null;

            for (int c = m_listOfElements.Count, i = 0; i < c; ++i)
            {
                pBaseObject = m_listOfElements[i];

                if (pBaseObject.getType() == eUIObjectType.UI_TYPE_BUTTON && pBaseObject.getName() == iName)
                {
                    return (itrUIObjectButton)pBaseObject;
                }
            }

            return null;
        }

        public void PushViewInput(itrBaseUIObject pView)
        {
            m_listOfElementsInput.Add(pView);
        }

        /// <summary>
        /// Inserts right after pViewBefore. If pViewBefore is null, not found, or already last, the
        /// view is appended, which in the last case gives the same position. No duplicate check is
        /// made.
        /// </summary>
        public void PushViewInputAfter(itrBaseUIObject pView, itrBaseUIObject pViewBefore)
        {
            int iPosition = -1;

            if (pViewBefore != null)
            {
                for (int i = 0, iSize = m_listOfElementsInput.Count; i < iSize; ++i)
                {
                    if (m_listOfElementsInput[i] == pViewBefore)
                    {
                        if (i != iSize - 1)
                        {
                            iPosition = i + 1;
                        }

                        break;
                    }
                }
            }

            if (iPosition != -1)
            {
                m_listOfElementsInput.Insert(iPosition, pView);
            }
            else
            {
                m_listOfElementsInput.Add(pView);
            }
        }

        /// <summary>
        /// Inserts at pViewAfter's index, which shifts pViewAfter up by one; if pViewAfter is null
        /// or not found, the view is appended instead.
        /// </summary>
        public void PushViewInputBefore(itrBaseUIObject pView, itrBaseUIObject pViewAfter)
        {
            int iPosition = -1;

            if (pViewAfter != null)
            {
                for (int i = 0, iSize = m_listOfElementsInput.Count; i < iSize; ++i)
                {
                    if (m_listOfElementsInput[i] == pViewAfter)
                    {
                        iPosition = i;

                        break;
                    }
                }
            }

            if (iPosition != -1)
            {
                m_listOfElementsInput.Insert(iPosition, pView);
            }
            else
            {
                m_listOfElementsInput.Add(pView);
            }
        }

        public void PushViewRender(itrBaseUIObject pView)
        {
            // A view already in the render list is ignored. The Before and After variants below
            // make no such check.
            if (!m_listOfElementsRender.Contains(pView))
            {
                m_listOfElementsRender.Add(pView);
            }
        }

        public void PushViewRenderAfter(itrBaseUIObject pView, itrBaseUIObject pViewBefore)
        {
            int iPosition = -1;

            if (pViewBefore != null)
            {
                for (int i = 0, iSize = m_listOfElementsRender.Count; i < iSize; ++i)
                {
                    if (m_listOfElementsRender[i] == pViewBefore)
                    {
                        if (i != iSize - 1)
                        {
                            iPosition = i + 1;
                        }

                        break;
                    }
                }
            }

            if (iPosition != -1)
            {
                m_listOfElementsRender.Insert(iPosition, pView);
            }
            else
            {
                m_listOfElementsRender.Add(pView);
            }
        }

        public void PushViewRenderBefore(itrBaseUIObject pView, itrBaseUIObject pViewAfter)
        {
            int iPosition = -1;

            if (pViewAfter != null)
            {
                for (int i = 0, iSize = m_listOfElementsRender.Count; i < iSize; ++i)
                {
                    if (m_listOfElementsRender[i] == pViewAfter)
                    {
                        iPosition = i;

                        break;
                    }
                }
            }

            if (iPosition != -1)
            {
                m_listOfElementsRender.Insert(iPosition, pView);
            }
            else
            {
                m_listOfElementsRender.Add(pView);
            }
        }

        public void PushView(itrBaseUIObject pView)
        {
            m_listOfElements.Add(pView);
        }

        public void setFunction(FUNC_PTR pFunction, uint iFuncName)
        {
            if (m_pFunctionMap.ContainsKey(iFuncName))
            {
                m_pFunctionMap[iFuncName] = pFunction;
            }
            else
            {
                m_pFunctionMap.Add(iFuncName, pFunction);
            }
        }

        public FUNC_PTR getFunction(uint iFuncName)
        {
            if (m_pFunctionMap.ContainsKey(iFuncName))
            {
                return m_pFunctionMap[iFuncName];
            }

            // Ids not registered on this view fall back to the engine-wide table.
            return EngineManager.Instance.getFunction(iFuncName);
        }

        public virtual void AddSubview(itrBaseUIObject pView, bool bRender, bool bInput)
        {
            // Lookup membership is unconditional, while render and input membership are chosen by
            // the two flags.
            PushView(pView);

            if (bRender)
            {
                PushViewRender(pView);
            }

            if (bInput)
            {
                PushViewInput(pView);
            }
        }

        public void RemoveSubview(itrBaseUIObject pView)
        {
            m_listOfElements.Remove(pView);
            m_listOfElementsRender.Remove(pView);
            m_listOfElementsInput.Remove(pView);
        }

        public override void setFrame(float x, float y)
        {
            base.setFrame(x, y);

            // Example: center (0,0) and dimensions (100,200) give left -100, right 100, bottom -50
            // and top 50.
            m_fLeft = m_vCenter.X - m_vDimensions.Y / 2.0f;
            m_fRight = m_vCenter.X + m_vDimensions.Y / 2.0f;
            m_fBottom = m_vCenter.Y - m_vDimensions.X / 2.0f;
            m_fTop = m_vCenter.Y + m_vDimensions.X / 2.0f;
        }

        public virtual void setLocalScrollViewCenter(float x, float y)
        {
            m_vLocalScrollViewCenter.X = x;
            m_vLocalScrollViewCenter.Y = y;
        }

        public virtual Vector2 getLocalScrollViewCenter()
        {
            return m_vLocalScrollViewCenter;
        }

        public virtual void setPosition(float x, float y)
        {
            // Returns early when the position is unchanged, so child offsets are recomputed only
            // on a real move.
            if (m_vCenter.X == x && m_vCenter.Y == y)
            {
                return;
            }

            m_vCenter.X = x;
            m_vCenter.Y = y;

            m_fLeft = m_vCenter.X - m_vDimensions.Y / 2.0f;
            m_fRight = m_vCenter.X + m_vDimensions.Y / 2.0f;
            m_fBottom = m_vCenter.Y - m_vDimensions.X / 2.0f;
            m_fTop = m_vCenter.Y + m_vDimensions.X / 2.0f;

            // Image, button and text children get an offset of this corner (right, top) minus
            // twice their own center; other child types keep their offsets. For example, corner
            // (100,50) and child center (10,5) give an offset of (80,40).
            Vector2 vFinal = new Vector2(m_fRight, m_fTop);

            for (int c = m_listOfElementsRender.Count, i = 0; i < c; ++i)
            {
                itrBaseUIObject pElement = m_listOfElementsRender[i];

                if (pElement.getType() == eUIObjectType.UI_TYPE_IMAGE)
                {
                    itrUIObjectImage pImage = (itrUIObjectImage)pElement;
                    Vector2 vCenter = pImage.getPosition();
                    pImage.setOffset(vFinal - (vCenter + vCenter));
                }
                else if (pElement.getType() == eUIObjectType.UI_TYPE_BUTTON)
                {
                    itrUIObjectButton pButton = (itrUIObjectButton)pElement;
                    Vector2 vCenter = pButton.getPosition();
                    pButton.setOffset(vFinal - (vCenter + vCenter));
                }
                else if (pElement.getType() == eUIObjectType.UI_TYPE_TEXT)
                {
                    itrUIObjectText pText = (itrUIObjectText)pElement;
                    Vector2 vCenter = pText.getPosition();

                    pText.setOffset(vFinal - (vCenter + vCenter));
                }
            }
        }
    }
}
