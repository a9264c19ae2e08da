using System.Collections.Generic;
using Escape;
using Microsoft.Xna.Framework;

namespace Escape.Tests
{
    /// <summary>
    /// The level as it stands on screen (EscapeGameManager.getGrid, getPlayer), and a search for
    /// hops by the game's rule: a hop goes to the nearest lit tile in the line, the tile left goes
    /// dark, never straight back. Directions as escPlayer's control states: 0 left, 1 right, 2 up,
    /// 3 down.
    /// </summary>
    public class Board
    {
        private static readonly int[] DX = { -1, 1, 0, 0 };
        private static readonly int[] DY = { 0, 0, -1, 1 };

        public readonly bool[] m_bLit = new bool[144];
        public int m_iX, m_iY;

        public static Board Read()
        {
            EscapeGameManager pGame = EscapeGameManager.getInstance();
            Board pBoard = new Board();
            for (int y = 0; y < 12; ++y)
            {
                for (int x = 0; x < 12; ++x)
                {
                    pBoard.m_bLit[y * 12 + x] = pGame.getGrid(x, y).GetState() == escTile.TILE_STATE_ON;
                }
            }
            Vector2 vPos = pGame.getPlayer().GetGridPos();
            pBoard.m_iX = (int)vPos.X;
            pBoard.m_iY = (int)vPos.Y;
            return pBoard;
        }

        public int LitCount()
        {
            int iCount = 0;
            foreach (bool b in m_bLit) if (b) ++iCount;
            return iCount;
        }

        public string Key()
        {
            char[] pKey = new char[144];
            for (int i = 0; i < 144; ++i) pKey[i] = m_bLit[i] ? '#' : '.';
            return new string(pKey) + "@" + m_iX + "," + m_iY;
        }

        private int target(int iX, int iY, int iDir)
        {
            for (int x = iX + DX[iDir], y = iY + DY[iDir]; x >= 0 && x < 12 && y >= 0 && y < 12; x += DX[iDir], y += DY[iDir])
            {
                if (m_bLit[y * 12 + x]) return y * 12 + x;
            }
            return -1;
        }

        /// <summary>
        /// Hops that win (one lit tile left), or that end stuck with more left (bLose).
        /// </summary>
        public List<int> Solve(bool bLose = false)
        {
            List<int> pMoves = new List<int>();
            HashSet<string> pDead = new HashSet<string>();
            int iNodes = 0;
            return search(m_iX, m_iY, 4, bLose, pMoves, pDead, ref iNodes) ? pMoves : null;
        }

        private bool search(int iX, int iY, int iLast, bool bLose, List<int> pMoves, HashSet<string> pDead, ref int iNodes)
        {
            if (++iNodes > 200000) return false;
            bool bAny = false;
            string sKey = null;
            for (int iDir = 0; iDir < 4; ++iDir)
            {
                if (iLast != 4 && (iLast ^ 1) == iDir) continue;
                int iTo = target(iX, iY, iDir);
                if (iTo < 0) continue;
                bAny = true;
                if (sKey == null)
                {
                    sKey = new string(System.Array.ConvertAll(m_bLit, b => b ? '#' : '.')) + iX + "," + iY + "," + iLast;
                    if (pDead.Contains(sKey)) return false;
                }
                m_bLit[iY * 12 + iX] = false;
                pMoves.Add(iDir);
                bool bFound = !bLose && LitCount() == 1
                    || search(iTo % 12, iTo / 12, iDir, bLose, pMoves, pDead, ref iNodes);
                m_bLit[iY * 12 + iX] = true;
                if (bFound) return true;
                pMoves.RemoveAt(pMoves.Count - 1);
            }
            if (!bAny)
            {
                return bLose && LitCount() > 1;
            }
            pDead.Add(sKey);
            return false;
        }
    }
}
