/*
 * Provides a table-view cell that registers itself with its parent table and turns a single-finger
 * tap inside its bounds into a selection. Its edge fields come from the centre and dimensions with
 * X and Y swapped, matching the rotated touch mapping in PointInside's callers. Moving the cell or
 * adding a subview recomputes offsets for image, button and text children. The handlers share one
 * tracked touch. HandleInputBegan records the first press inside, HandleInputMove drops it if it
 * leaves, and HandleInputEnd sets m_bSelected when it is released inside, which TouchUp returns.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
	public class itrUIObjectTableViewCell : itrHudView
	{
		public int m_iIndex = -1;
		public int m_iTag;
		public uint m_iCellIdentifier;
		public bool m_bInUse;
		/// <summary>
		/// Holds at most one touch, because HandleInputBegan clears it before adding and adds only
		/// when it is empty.
		/// </summary>
		private List<TouchLocation> m_vPressDownIds;
		protected bool m_bSelected;
		protected bool m_bHighlight;
		/// <summary>
		/// Row and Section stay -1 until set through their properties.
		/// </summary>
		protected int m_iRow = -1;
		public int Row
		{
			set { m_iRow = value; }
			get { return m_iRow; }
		}

		protected int m_iSection = -1;
		public int Section
		{
			set { m_iSection = value; }
			get { return m_iSection; }
		}

		/// <summary>
		/// Stored and returned by the two overrides below; nothing else in this class reads it.
		/// </summary>
		protected Vector2 m_vLocalScrollViewCentre = Vector2.Zero;
		// init
		protected itrUIObjectTableViewCell(itrUIObjectTableView pParent, uint iCellIdentifier):base(pParent)
		{
			// Registers with the parent before computing edges. Width comes from m_vDimensions.Y
			// and height from .X. For example, centre (100,50) with dimensions (40,200) gives left
			// 0, right 200, bottom 30, top 70.
			m_iCellIdentifier = iCellIdentifier;
			if(pParent != null) {
				pParent.addCell(iCellIdentifier, this);
			}
			m_fLeft = (m_vCenter.X - m_vDimensions.Y / 2f);
			m_fRight = (m_vCenter.X + m_vDimensions.Y / 2f);
			m_fBottom = (m_vCenter.Y - m_vDimensions.X / 2f);
			m_fTop = (m_vCenter.Y + m_vDimensions.X / 2f);

			m_vPressDownIds = new List<TouchLocation>();
		}

		public new static itrUIObjectTableViewCell createInstance(itrUIObjectTableView pParent, uint iCellIdentifier)
		{
			itrUIObjectTableViewCell pCell = new itrUIObjectTableViewCell(pParent, iCellIdentifier);
			if(pCell == null)
			{
				return null;
			}

			return pCell;
		}
		// set the position in screen space coords
		public override void setFrame(float x, float y)
		{
			base.setFrame(x, y);
			// The edges are recomputed after base.setFrame has updated the centre and dimensions.
			m_fLeft = (m_vCenter.X - m_vDimensions.Y / 2f);
			m_fRight = (m_vCenter.X + m_vDimensions.Y / 2f);
			m_fBottom = (m_vCenter.Y - m_vDimensions.X / 2f);
			m_fTop = (m_vCenter.Y + m_vDimensions.X / 2f);
		}

		public virtual void setShouldHighlight(bool bHighlight)
		{
			m_bHighlight = bHighlight;
		}

		public override void setLocalScrollViewCenter(float x, float y)
		{
			m_vLocalScrollViewCentre.X = x;
			m_vLocalScrollViewCentre.Y = y;
		}

		public override Vector2 getLocalScrollViewCenter()
		{
			return m_vLocalScrollViewCentre;
		}

		public override void setPosition(float x, float y)
		{
			// An unchanged position returns early, so child offsets are not recomputed.
			if(m_vCenter.X == x && m_vCenter.Y == y)
			{
				return;
			}

			m_vCenter.X = x;
			m_vCenter.Y = y;

			m_fLeft = (m_vCenter.X - m_vDimensions.Y / 2f);
			m_fRight = (m_vCenter.X + m_vDimensions.Y / 2f);
			m_fBottom = (m_vCenter.Y - m_vDimensions.X / 2f);
			m_fTop = (m_vCenter.Y + m_vDimensions.X / 2f);

			// Each child offset is upperRight − 2 × its position. For example, right 200, top 70
			// and a child at (10,5) give (180,60). Children of other types are not touched.
			Vector2 upperRightBounds = new Vector2(m_fRight, m_fTop);

			int count = m_listOfElementsRender.Count;
			for(int i = 0; i < count; ++i)
			{
				itrBaseUIObject base_ = m_listOfElementsRender[i];
				if(base_.getType() == eUIObjectType.UI_TYPE_IMAGE)
				{
					itrUIObjectImage pImage = (itrUIObjectImage)base_;

					Vector2 position = pImage.getPosition();
					pImage.setOffset(upperRightBounds - (position + position));
				}
				else if(base_.getType() == eUIObjectType.UI_TYPE_BUTTON)
				{
					itrUIObjectButton pButton = (itrUIObjectButton)base_;

					Vector2 position = pButton.getPosition();
					pButton.setOffset(upperRightBounds - (position + position));
				}
				else if(base_.getType() == eUIObjectType.UI_TYPE_TEXT)
				{
					itrUIObjectText pText = (itrUIObjectText)base_;

					Vector2 position = pText.getPosition();
					pText.setOffset(upperRightBounds - (position + position));
				}
			}
		}

		public override void Render()
		{
			base.Render();
		}

		public override void AddSubview(itrBaseUIObject pView, Boolean bRender, Boolean bInput)
		{
			// Every view goes into the general list, but only views added to the render list get
			// offsets from the loop below.
			PushView(pView);
			if(bRender == true)
			{
				PushViewRender(pView);
			}
			if(bInput == true)
			{
				PushViewInput(pView);
			}

			Vector2 upperRightBounds = new Vector2(m_fRight, m_fTop);

			int count = m_listOfElementsRender.Count;
			for(int i = 0; i < count; ++i)
			{
				itrBaseUIObject base_ = m_listOfElementsRender[i];
				if(base_.getType() == eUIObjectType.UI_TYPE_IMAGE)
				{
					itrUIObjectImage pImage = (itrUIObjectImage)base_;

					Vector2 position = pImage.getPosition();
					pImage.setOffset(upperRightBounds - (position + position));
				}
				else if(base_.getType() == eUIObjectType.UI_TYPE_BUTTON)
				{
					itrUIObjectButton pButton = (itrUIObjectButton)base_;

					Vector2 position = pButton.getPosition();
					pButton.setOffset(upperRightBounds - (position + position));
				}
				else if(base_.getType() == eUIObjectType.UI_TYPE_TEXT)
				{
					itrUIObjectText pText = (itrUIObjectText)base_;

					Vector2 position = pText.getPosition();
					pText.setOffset(upperRightBounds - (position + position));
				}
			}
		}

		public override void ResetInput()
		{
			base.ResetInput();
			// Also forgets the tracked touch, so a release after a reset cannot select the cell.
			m_vPressDownIds.Clear();
		}

		public bool PointInside(float x1, float y1)
		{
			// y1 is measured from the top and is turned into bottom-up by subtracting it from the
			// screen height. Callers pass (width − touch.Y, touch.X); for example, at 800×480,
			// touch (300,100) is tested as x 700 and y 480 − 300 = 180.
			return (m_fLeft <= x1 && x1 <= m_fRight && m_fBottom <= (MainApp.getInstance.getActualScreenHeight() - y1) && (MainApp.getInstance.getActualScreenHeight() - y1) <= m_fTop);
		}

		// handle input functions
		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
			// Every new press clears the selection and the tracked touch first. If a child already
			// claimed the input (bValid true), the cell tracks nothing.
			m_bSelected = false;
			ResetInput();
			base.HandleInputBegan(touches, ref bValid);
			if(bValid == true)
			{
				return;
			}

			int count = touches.Count;
			Vector2 touchLocation;
			for(int i = 0; i < count; ++i)
			{
				TouchLocation touch = touches[i];
				if(touch.State != TouchLocationState.Pressed)
				{
					continue;
				}
				touchLocation = touch.Position;
				// Only visible cells track a press.
				if(m_bHidden == false 
					&& PointInside(MainApp.getInstance.getActualScreenWidth() - touchLocation.Y, touchLocation.X))
				{
					if(m_vPressDownIds.Count == 0)
					{
						// whichever first finger enters the area we're interested in is the touch we listen to
						m_vPressDownIds.Add(touch);
						bValid = true;
					}
				}
			}
		}

		public override void HandleInputMove(TouchCollection touches)
		{
			base.HandleInputMove(touches);

			int count = touches.Count;
			for(int i = 0; i < count; ++i)
			{
				TouchLocation touch = touches[i];
				if(touch.State != TouchLocationState.Moved)
				{
					continue;
				}
				Vector2 touchLocation = touch.Position;
				if(m_bHidden == false
					&& PointInside(MainApp.getInstance.getActualScreenWidth() - touchLocation.Y, touchLocation.X))
				{
					int j = 0;
					int k = m_vPressDownIds.Count;
					while(j < k)
					{
						if(touch.Id == m_vPressDownIds[j].Id)
						{
							break;
						}

						j++;
					}
				}
				else
				{
					// A tracked touch that moves outside the cell is dropped, so its release can
					// no longer select the cell.
					int index = -1;
					int j = 0;
					int k = m_vPressDownIds.Count;
					while(j < k)
					{
						if(touch.Id == m_vPressDownIds[j].Id)
						{
							index = j;
							break;
						}

						j++;
					}
					if(index != -1)
					{
						m_vPressDownIds.RemoveAt(index);
					}
				}
			}
		}

		public override void HandleInputEnd(TouchCollection touches)
		{
			base.HandleInputEnd(touches);
			// Selection is cleared on every end event and set again only by a qualifying release
			// in this call.
			m_bSelected = false;

			int count = touches.Count;
			for(int i = 0; i < count; ++i)
			{
				int j = 0;
				int k = 0;
				TouchLocation touch = touches[i];
				if(touch.State != TouchLocationState.Released)
				{
					continue;
				}
				Vector2 vTouchPos = touch.Position;
				int index = -1;
				if(PointInside(MainApp.getInstance.getActualScreenWidth() - vTouchPos.Y, vTouchPos.X) == true)
				{
					j = 0;
					k = m_vPressDownIds.Count;
					while(j < k)
					{
						if(touch.Id == m_vPressDownIds[j].Id)
						{
							index = j;
							break;
						}
						j++;
					}
				}
				// A release outside the cell leaves its touch in the list until the next
				// HandleInputBegan or ResetInput clears it.
				if(index != -1)
				{
					m_vPressDownIds.RemoveAt(index);
					// Selecting needs three things: no tracked touches left, a visible cell, and
					// the release point inside.
					if(m_vPressDownIds.Count == 0 && m_bHidden == false && PointInside(MainApp.getInstance.getActualScreenWidth() - vTouchPos.Y, vTouchPos.X) == true)
					{
						m_bSelected = true;
					}
				}
			}
		}

		public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
			base.HandleInputPersist(touches, ref bValid);
		}

		public bool TouchUp(TouchCollection touches)
		{
			// Calling this twice with the same touches returns false the second time, because the
			// first call removed the tracked id.
			HandleInputEnd(touches);
			return m_bSelected;
		}

		public override Boolean ShouldHandleInput()
		{
			// Whether the cell handles input depends entirely on its parent table.
			return m_pParent.ShouldHandleInput();
		}
	}
}
