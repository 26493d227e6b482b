/*
 * Simplifies and smooths 2D point paths. ReducePoints thins a list in two optional passes. The
 * first is a distance filter against the last kept point. The second is a recursive
 * Douglas-Peucker split done by SimplifyDP, which records kept points in a shared bool array.
 * GetPoints turns a control polyline into a denser curve by calling AddPoints, which samples a
 * quadratic Bezier from the last emitted point to a midpoint between neighbouring control points.
 */
using OpenTK;

using System;
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI
	{
	public static class FNBezierPath
		{
		public static List<Vector2> ReducePoints(List<Vector2> sourcePoints, float tolerance1, float tolerance2)
			{
			// Lists with fewer than two points are returned as the same instance, not a copy.
			if (sourcePoints.Count < 2) return sourcePoints;

			// remove points that are within tolerance1 of last point
			List<Vector2> reducedPoints;
			if (tolerance1 != 0)
				{
				reducedPoints = new List<Vector2>();
				reducedPoints.Add(sourcePoints[0]);
				int lastIndex = 0;
				for (int i = 1; i < sourcePoints.Count; ++i)
					{
					// tolerance1 is compared with a squared length, so it is a squared distance:
					// with tolerance1 40 a point is kept only when it is at least about 6.3 units
					// from the previously kept one.
					if ((sourcePoints[i] - sourcePoints[lastIndex]).LengthSquared >= tolerance1)
						{
						reducedPoints.Add(sourcePoints[i]);
						lastIndex = i;
						}
					}
				// The last source point is kept even when it lies within tolerance1 of the last
				// kept point, so the end of the path does not move.
				if (lastIndex < sourcePoints.Count - 1) reducedPoints.Add(sourcePoints[sourcePoints.Count - 1]);

				// if tolerance2 is 0 return the reduced points
				if (tolerance2 == 0) return reducedPoints;
				}
			else
				{
				// No copy is made here; SimplifyDP only reads the list, and the result is built as
				// a new list from the marks.
				reducedPoints = sourcePoints;
				}

			// reduce points using Ramer-Douglas-Peucker algorithm
			if (tolerance2 != 0)
				{
				bool[] marked = new bool[reducedPoints.Count];
				marked[0] = marked[reducedPoints.Count - 1] = true;	// must keep end points
				SimplifyDP(reducedPoints, 0, reducedPoints.Count - 1, marked, tolerance2);
				List<Vector2> reducedPoints2 = new List<Vector2>();
				for (int i = 0; i < reducedPoints.Count; ++i)
					{
					if (marked[i]) reducedPoints2.Add(reducedPoints[i]);
					}
				return reducedPoints2;
				}

			// Reached only when both tolerances are zero; the input instance is returned
			// unchanged.
			return sourcePoints;
			}

		public static List<Vector2> GetPoints(List<Vector2> points)
			{
			List<Vector2> newPoints = new List<Vector2>();

			if (points.Count > 0)
				{
				newPoints.Add(points[0]);

				if (points.Count > 2)
					{
					int i = 1;
					// Each curve ends at the midpoint of two consecutive control points, and the
					// final call ends at the last point. With four points p0..p3, the loop runs
					// once for i=1, ending at (p1+p2)/2. The final call then ends at p3 with index
					// 2.
					for (; i < points.Count - 2; ++i)
						{
						Vector2 endPoint = (points[i] + points[i + 1]) / 2;
						AddPoints(points, newPoints, endPoint, i);
						}
					AddPoints(points, newPoints, points[i + 1], i);
					}

				else if (points.Count == 2)
					{
						newPoints.Add(points[1]);
					}
				}

			return newPoints;
			}

		private static void AddPoints(List<Vector2> points, List<Vector2> newPoints, Vector2 endPoint, int index, int numSteps = 5)
			{
			// Starting from the last emitted point makes consecutive curves join; t runs from
			// 1/numSteps to 1, adding five points per curve by default.
			var curve = new BezierCurveQuadric(newPoints[newPoints.Count - 1], endPoint, points[index]);
			for (int i = 1; i <= numSteps; ++i) newPoints.Add(curve.CalculatePoint((float) i / numSteps));
			}

		private static void SimplifyDP(List<Vector2> points, int j, int k, bool[] marked, float tolerance)
			{
			// Adjacent or equal indices leave no interior points to test.
			if (k <= j + 1) return;  // there is nothing to simplify

			int maxIndex = j;
			float maxDist = 0;
			float tolSquared = tolerance * tolerance;
			Vector2 d = points[k] - points[j];
			float cSquared = d.LengthSquared;
			for (int i = j + 1; i < k; ++i)
				{
				// compute distance to the [j..k] segment
				float dist;
				// t is the dot product unscaled by the segment length, so comparing it with
				// cSquared tests whether the projection falls past point k. All distances are
				// squared, which is why tolerance is squared before the final comparison.
				float t = Vector2.Dot(points[i] - points[j], d);
				if (t <= 0)
					{
					dist = (points[i] - points[j]).LengthSquared;
					}
				else if (cSquared <= t)
					{
					dist = (points[i] - points[k]).LengthSquared;
					}
				else
					{
					float b = t / cSquared;
					Vector2 projection = points[j] + b * d;
					dist = (points[i] - projection).LengthSquared;
					}

				// test with current max distance and keep the running max
				if (dist > maxDist)
					{
					maxIndex = i;
					maxDist = dist;
					}
				}

			// Both halves share maxIndex as an end point, which is marked before recursing.
			if (maxDist > tolSquared)
				{
				// split at the point of maximum error, keep that point and simplify again
				marked[maxIndex] = true;
				SimplifyDP(points, j, maxIndex, marked, tolerance);
				SimplifyDP(points, maxIndex, k, marked, tolerance);
				}
			}
		}
	}
