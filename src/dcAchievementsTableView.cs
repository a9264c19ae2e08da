/*
 * Lists the achievements in one section, with the table acting as its own delegate. Row counts,
 * pictures and keys are read from the owning EscapeAchievementsView at each query. Cells come from
 * the reuse queue under CELL_ACHIEVEMENT or are built new, then refilled for their row. Every row
 * is ROW_HEIGHT tall, selecting a row does nothing, and there is no header.
 */
using Microsoft.Xna.Framework;

namespace Escape
{
    /// <summary>
    /// The table of EscapeAchievementsView: one row per achievement, its picture and its key.
    /// </summary>
    public class dcAchievementsTableView : itrUIObjectTableView, itrUIObjectTableViewDelegate
    {
        /// <summary>
        /// Reuse identifier shared by dequeueReusableCell and the AchievementCell constructor, so
        /// the cast when dequeuing gets back an AchievementCell.
        /// </summary>
        private const uint CELL_ACHIEVEMENT = 0;
        /// <summary>
        /// Also sizes each cell's contents.
        /// </summary>
        private const float ROW_HEIGHT = 80.0f;

        private EscapeAchievementsView m_pAchievementsView;

        private dcAchievementsTableView(EscapeAchievementsView pView)
            : base(pView)
        {
            m_pAchievementsView = pView;
        }

        public static dcAchievementsTableView createInstance(EscapeAchievementsView pView, Vector2 vSize, Vector2 vCenter)
        {
            dcAchievementsTableView pTable = new dcAchievementsTableView(pView);
            if (pTable == null)
            {
                return null;
            }

            pTable.m_vCenter = vCenter;
            pTable.setFrame(vSize.X, vSize.Y);
            // Makes the base table query this object for row counts, heights and cells.
            pTable.setDelegate(pTable);

            return pTable;
        }

        public void didSelectRowAtIndexPath(int iRow, int iSection)
        {
        }

        public int numberOfRowsInSection(int iSection)
        {
            // iSection is ignored because numberOfSectionsInTableView reports a single section.
            return m_pAchievementsView.getAchievementCount();
        }

        public int numberOfSectionsInTableView()
        {
            return 1;
        }

        /// <summary>
        /// Cells are reused; each shows the row's picture (null until it is built) and key.
        /// </summary>
        public itrUIObjectTableViewCell cellForRowAtIndexPath(int iRow, int iSection)
        {
            AchievementCell pCell = (AchievementCell)dequeueReusableCell(CELL_ACHIEVEMENT);
            if (pCell == null)
            {
                pCell = new AchievementCell(this);
            }

            // A reused cell still holds the picture and key of its last row, so both are set again
            // here. iRow must be valid for both getAchievementImage and getAchievementCollection.
            pCell.m_pImage.setImage(m_pAchievementsView.getAchievementImage(iRow), 255, 255);
            pCell.m_pText.setText(m_pAchievementsView.getAchievementCollection()[iRow].Key);

            return pCell;
        }

        public float heightForRowAtIndexPath(int iRow, int iSection)
        {
            return ROW_HEIGHT;
        }

        public itrBaseUIObject viewForHeaderInSection(int iSection)
        {
            return null;
        }

        /// <summary>
        /// A row: the picture at the cell's upper-right corner and the key beside it, placed as
        /// itrHudView.setPosition places children.
        /// </summary>
        private class AchievementCell : itrUIObjectTableViewCell
        {
            public itrUIObjectImage m_pImage;
            public itrUIObjectText m_pText;

            public AchievementCell(dcAchievementsTableView pParent)
                : base(pParent, CELL_ACHIEVEMENT)
            {
                // With ROW_HEIGHT at 80, the picture is 70x70 and centred at (40, 40), leaving a
                // 5-pixel margin.
                m_pImage = itrUIObjectImage.createInstance(new Vector2(ROW_HEIGHT - 10.0f, ROW_HEIGHT - 10.0f), new Vector2(ROW_HEIGHT / 2.0f, ROW_HEIGHT / 2.0f), this);
                AddSubview(m_pImage, true, false);

                m_pText = itrUIObjectText.createInstance(64, this);
                m_pText.setFont(FontConstants.FONT_VERDANA20STROKED);
                // With ROW_HEIGHT at 80, this centres the text at (40, 90).
                m_pText.setCenter(ROW_HEIGHT / 2.0f, ROW_HEIGHT + 10.0f);
                AddSubview(m_pText, true, false);
            }
        }
    }
}
