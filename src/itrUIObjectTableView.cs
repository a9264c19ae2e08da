using System.Collections.Generic;

namespace Escape
{
    /// <summary>
    /// A list of rows filled by an itrUIObjectTableViewDelegate. Cells register themselves through
    /// addCell when created and are reused by identifier on each reloadData. Rows are stacked from
    /// the top edge down, with no scrolling.
    /// </summary>
    public class itrUIObjectTableView : itrHudView
    {
        protected itrUIObjectTableViewDelegate m_pDelegate;
        private List<itrUIObjectTableViewCell> m_listOfCells = new List<itrUIObjectTableViewCell>();

        protected itrUIObjectTableView(itrHudView pParent)
            : base(pParent)
        {
        }

        public void setDelegate(itrUIObjectTableViewDelegate pDelegate)
        {
            m_pDelegate = pDelegate;
        }

        public void addCell(uint iCellIdentifier, itrUIObjectTableViewCell pCell)
        {
            m_listOfCells.Add(pCell);
        }

        /// <summary>
        /// A cell with this identifier that the current reloadData has not placed yet, or null.
        /// </summary>
        public itrUIObjectTableViewCell dequeueReusableCell(uint iCellIdentifier)
        {
            for (int i = 0; i < m_listOfCells.Count; ++i)
            {
                if (m_listOfCells[i].m_iCellIdentifier == iCellIdentifier && !m_listOfCells[i].m_bInUse)
                {
                    return m_listOfCells[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Asks the delegate for every section and row and lays the cells out from the top. The
        /// height runs along dimensions X, as in itrHudView.setFrame.
        /// </summary>
        public virtual void reloadData()
        {
            m_listOfElements.Clear();
            m_listOfElementsRender.Clear();
            m_listOfElementsInput.Clear();

            for (int i = 0; i < m_listOfCells.Count; ++i)
            {
                m_listOfCells[i].m_bInUse = false;
            }

            float fY = m_fTop;
            int iIndex = 0;

            for (int iSection = 0, c = m_pDelegate.numberOfSectionsInTableView(); iSection < c; ++iSection)
            {
                itrBaseUIObject pHeader = m_pDelegate.viewForHeaderInSection(iSection);
                if (pHeader != null)
                {
                    AddSubview(pHeader, true, false);
                }

                for (int iRow = 0, r = m_pDelegate.numberOfRowsInSection(iSection); iRow < r; ++iRow)
                {
                    itrUIObjectTableViewCell pCell = m_pDelegate.cellForRowAtIndexPath(iRow, iSection);
                    float fHeight = m_pDelegate.heightForRowAtIndexPath(iRow, iSection);

                    pCell.m_bInUse = true;
                    pCell.m_iIndex = iIndex++;
                    pCell.Row = iRow;
                    pCell.Section = iSection;
                    pCell.setFrame(fHeight, m_vDimensions.Y);
                    pCell.setPosition(m_vCenter.X, fY - fHeight / 2.0f);

                    AddSubview(pCell, true, true);

                    fY -= fHeight;
                }
            }
        }

        /// <summary>
        /// The table lies inside a view, so it takes touches when that view does.
        /// </summary>
        public override bool ShouldHandleInput()
        {
            return m_pParent.ShouldHandleInput();
        }
    }
}
