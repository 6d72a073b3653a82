// Stand-in for ClipperLib (Clipper 6): Clipper, ClipperOffset, IntPoint, PolyNode and the enums, doing the polygon work through Clipper2.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
	public enum PolyType { ptSubject, ptClip }
	public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
	public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
	public enum JoinType { jtSquare, jtRound, jtMiter }
	public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

	public struct IntPoint
	{
		public long X, Y;
		public IntPoint(long x, long y) { X = x; Y = y; }
		// Clipper 6 truncates doubles.
		public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
	}

	// The edge record of Clipper 6's sweep; only named here (IntersectNode in src holds two).
	internal class TEdge { }

	public class PolyNode
	{
		internal PolyNode m_Parent;
		internal List<IntPoint> m_polygon = new List<IntPoint>();
		internal List<PolyNode> m_Childs = new List<PolyNode>();

		public List<IntPoint> Contour { get { return m_polygon; } }
		public List<PolyNode> Childs { get { return m_Childs; } }
		public int ChildCount { get { return m_Childs.Count; } }
		public PolyNode Parent { get { return m_Parent; } }
		public bool IsHole { get { bool hole = true; for (PolyNode n = m_Parent; n != null; n = n.m_Parent) hole = !hole; return hole; } }
	}

	static class Convert2
	{
		internal static C2.Path64 To(List<IntPoint> path)
		{
			C2.Path64 p = new C2.Path64(path.Count);
			foreach (IntPoint pt in path) p.Add(new C2.Point64(pt.X, pt.Y));
			return p;
		}

		internal static void From(C2.Paths64 paths, List<List<IntPoint>> solution)
		{
			solution.Clear();
			foreach (C2.Path64 p in paths)
			{
				List<IntPoint> l = new List<IntPoint>(p.Count);
				foreach (C2.Point64 pt in p) l.Add(new IntPoint(pt.X, pt.Y));
				solution.Add(l);
			}
		}
	}

	public class Clipper
	{
		readonly C2.Paths64 subjects = new C2.Paths64(), clips = new C2.Paths64();

		/// <summary>
		/// InitOptions is ignored, while Clipper 6 uses it to reverse the solution, keep it
		/// strictly simple or preserve collinear points.
		/// </summary>
		public Clipper(int InitOptions = 0) { }

		public bool AddPath(List<IntPoint> pg, PolyType polyType, bool Closed)
		{
			// Only closed paths are clipped here (Clipper 6 needs a PolyTree for open ones).
			if (!Closed || pg.Count < 3) return false;
			(polyType == PolyType.ptClip ? clips : subjects).Add(Convert2.To(pg));
			return true;
		}

		public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
		{
			bool added = false;
			foreach (List<IntPoint> pg in ppg) added |= AddPath(pg, polyType, closed);
			return added;
		}

		public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType FillType = PolyFillType.pftEvenOdd)
		{
			return Execute(clipType, solution, FillType, FillType);
		}

		public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
		{
			C2.Clipper64 c = new C2.Clipper64();
			c.AddSubject(subjects);
			c.AddClip(clips);
			C2.Paths64 result = new C2.Paths64();
			// Only subjFillType reaches Clipper2, which applies one fill rule to subject and clip
			// paths alike; Clipper 6 fills clip paths by clipFillType instead.
			bool ok = c.Execute((C2.ClipType)((int)clipType + 1), (C2.FillRule)subjFillType, result);
			Convert2.From(result, solution);
			return ok;
		}
	}

	public class ClipperOffset
	{
		readonly C2.ClipperOffset offset;

		public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
		{
			offset = new C2.ClipperOffset(miterLimit, arcTolerance, false, false);
		}

		public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
		{
			C2.JoinType j = joinType == JoinType.jtSquare ? C2.JoinType.Square : joinType == JoinType.jtRound ? C2.JoinType.Round : C2.JoinType.Miter;
			offset.AddPath(Convert2.To(path), j, (C2.EndType)endType);
		}

		public void Execute(ref List<List<IntPoint>> solution, double delta)
		{
			C2.Paths64 result = new C2.Paths64();
			offset.Execute(delta, result);
			Convert2.From(result, solution);
		}
	}
}
