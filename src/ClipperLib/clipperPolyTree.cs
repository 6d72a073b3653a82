/*
 * Keeps a tree of polygon nodes both as a flat list of every node (m_AllPolys) and as the
 * top-level children inherited from PolyNode; Clear empties both, and GetFirst returns the first
 * top-level child or null.
 */
using System.Collections.Generic;

using Point = ClipperLib.IntPoint;
namespace ClipperLib
{
	public class PolyTree : PolyNode
	{
		internal List<PolyNode> m_AllPolys = new List<PolyNode>();

		public void Clear()
		{
			for (int i = 0; i < m_AllPolys.Count; i++)
				m_AllPolys[i] = null;
			m_AllPolys.Clear();
			m_Childs.Clear();
		}

		public PolyNode GetFirst()
		{
			if (m_Childs.Count > 0)
				return m_Childs[0];
			else
				return null;
		}

		public int Total
		{
			get
			{
				int result = m_AllPolys.Count;
				//with negative offsets, ignore the hidden outer polygon ...
				if (result > 0 && m_Childs[0] != m_AllPolys[0]) result--;
				return result;
			}
		}
	}

	public class IntersectNode
	{
		internal TEdge Edge1, Edge2;
		internal IntPoint Pt;
	}
}
