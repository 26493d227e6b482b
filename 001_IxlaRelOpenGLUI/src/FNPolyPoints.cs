using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Turns the points of a poly-line into color-shader triangles: a quad per segment, a join at
	/// each inner point and a cap at each open end. Each point's weight is the line's full width
	/// there and its color is given to every vertex built around it. A line whose last point
	/// repeats the first is closed: it is joined there and gets no caps.
	/// </summary>
	public class FNPolyPoints
	{
		// Indices are 16 bit, so a long line is split over several arrays.
		private const int MaxVertices = 65000;
		// Joins longer than this many half widths are beveled instead of mitered.
		private const float MiterLimit = 4;

		private FNArraysList list;
		private FNArrays arrays;

		public FNPolyPoints()
		{
		}

		public FNArraysList GetPolyline(List<Vector2> points, FNPolyColorList colors, FNPolyWeightList weights, FNLineJoin lineJoin, FNLineCap lineCap, bool capStart, bool capEnd)
		{
			list = new FNArraysList();
			arrays = null;
			int n = points.Count;
			bool closed = n > 2 && points[0] == points[n - 1];

			for (int i = 0; i + 1 < n; i++)
			{
				Vector2 normal = Normal(Direction(points[i], points[i + 1]));
				Vector2 n0 = normal * (weights[i] / 2);
				Vector2 n1 = normal * (weights[i + 1] / 2);
				Reserve(4);
				uint el = arrays.AddVertex(points[i].X + n0.X, points[i].Y + n0.Y, colors[i]);
				Vertex(points[i + 1] + n1, colors[i + 1]);
				Vertex(points[i + 1] - n1, colors[i + 1]);
				Vertex(points[i] - n0, colors[i]);
				arrays.AddRectIndices(el);
			}

			for (int i = closed ? 0 : 1; i + 1 < n; i++)
				AddJoin(points[i == 0 ? n - 2 : i - 1], points[i], points[i + 1], colors[i], weights[i] / 2, lineJoin);

			if (!closed && n >= 2)
			{
				if (capStart)
					AddCap(points[0], Direction(points[1], points[0]), colors[0], weights[0] / 2, lineCap);
				if (capEnd)
					AddCap(points[n - 1], Direction(points[n - 2], points[n - 1]), colors[n - 1], weights[n - 1] / 2, lineCap);
			}

			FNArraysList result = list;
			list = null;
			arrays = null;
			return result;
		}

		/// <summary>
		/// Fills the gap on the outer side of the turn at point; the inner sides of the two
		/// segment quads overlap already.
		/// </summary>
		private void AddJoin(Vector2 prev, Vector2 point, Vector2 next, Color color, float halfWidth, FNLineJoin lineJoin)
		{
			Vector2 d0 = Direction(prev, point);
			Vector2 d1 = Direction(point, next);
			float cross = d0.X * d1.Y - d0.Y * d1.X;
			float dot = Vector2.Dot(d0, d1);
			if (Math.Abs(cross) < 1e-4f && dot > 0)
				return;
			// the outer side is right of a left turn and left of a right turn
			float side = cross > 0 ? -1 : 1;
			Vector2 o0 = Normal(d0) * side;
			Vector2 o1 = Normal(d1) * side;

			if (lineJoin == FNLineJoin.Round)
			{
				// a line that turns right back is rounded through its own direction
				double a0 = Math.Atan2(o0.Y, o0.X);
				double sweep = Math.Abs(cross) < 1e-4f ? 2 * Wrap(Math.Atan2(d0.Y, d0.X) - a0) : Wrap(Math.Atan2(o1.Y, o1.X) - a0);
				AddFan(point, color, halfWidth, a0, sweep);
				return;
			}

			Reserve(4);
			uint center = Vertex(point, color);
			uint v0 = Vertex(point + o0 * halfWidth, color);
			uint v1 = Vertex(point + o1 * halfWidth, color);
			Vector2 miter = o0 + o1;
			float cos = miter.Length / 2;
			if (lineJoin == FNLineJoin.Miter && 1 / cos <= MiterLimit)
			{
				// the tip lies where the two outer edges meet, halfWidth / cos(half the turn) out
				uint tip = Vertex(point + miter.Normalized() * (halfWidth / cos), color);
				Triangle(center, v0, tip);
				Triangle(center, tip, v1);
			}
			else
			{
				Triangle(center, v0, v1);
			}
		}

		/// <summary>
		/// Direction points out of the line at its end.
		/// </summary>
		private void AddCap(Vector2 point, Vector2 direction, Color color, float halfWidth, FNLineCap lineCap)
		{
			Vector2 normal = Normal(direction) * halfWidth;
			if (lineCap == FNLineCap.Square)
			{
				Vector2 ext = direction * halfWidth;
				Reserve(4);
				uint el = Vertex(point + normal, color);
				Vertex(point + normal + ext, color);
				Vertex(point - normal + ext, color);
				Vertex(point - normal, color);
				arrays.AddRectIndices(el);
			}
			else if (lineCap == FNLineCap.Round)
			{
				// half a turn from one side of the line through the direction to the other
				double a0 = Math.Atan2(normal.Y, normal.X);
				AddFan(point, color, halfWidth, a0, 2 * Wrap(Math.Atan2(direction.Y, direction.X) - a0));
			}
		}

		private void AddFan(Vector2 center, Color color, float radius, double start, double sweep)
		{
			// the chord stays within about an eighth of a pixel of the arc
			int segments = Math.Min(Math.Max((int)Math.Ceiling(Math.Abs(sweep) * Math.Sqrt(Math.Max(radius, 1))), 2), 64);
			Reserve(segments + 2);
			uint c = Vertex(center, color);
			for (int i = 0; i <= segments; i++)
			{
				double angle = start + sweep * i / segments;
				Vertex(new Vector2(center.X + radius * (float)Math.Cos(angle), center.Y + radius * (float)Math.Sin(angle)), color);
				if (i > 0)
					Triangle(c, c + (uint)i, c + (uint)i + 1);
			}
		}

		private void Reserve(int vertices)
		{
			if (arrays == null || arrays.NumVertices + vertices > MaxVertices)
			{
				arrays = FNArrays.Create(FNShader.ColorShader, BeginMode.Triangles, 256);
				list.Add(arrays);
			}
		}

		private uint Vertex(Vector2 p, Color color)
		{
			return arrays.AddVertex(p.X, p.Y, color);
		}

		private void Triangle(uint a, uint b, uint c)
		{
			arrays.AddIndex(a);
			arrays.AddIndex(b);
			arrays.AddIndex(c);
		}

		/// <summary>
		/// The same angle within -pi..pi.
		/// </summary>
		private static double Wrap(double angle)
		{
			return angle > Math.PI ? angle - 2 * Math.PI : angle < -Math.PI ? angle + 2 * Math.PI : angle;
		}

		private static Vector2 Direction(Vector2 from, Vector2 to)
		{
			Vector2 d = to - from;
			return d.Length > 0 ? d.Normalized() : Vector2.UnitX;
		}

		private static Vector2 Normal(Vector2 direction)
		{
			return new Vector2(-direction.Y, direction.X);
		}
	}
}
