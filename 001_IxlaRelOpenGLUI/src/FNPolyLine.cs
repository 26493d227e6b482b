/*
 * Holds a polyline's points, with single or per-point colours and weights, and turns them into
 * vertex arrays for drawing. Any change sets needsRefresh. Draw calls Refresh, which frees the old
 * arrays, optionally smooths the points through FNBezierPath, closes the loop if asked and drops
 * repeated points. Refresh then asks FNPolyPoints.GetPolyline for new arrays. lineArrays is
 * swapped, drawn and freed only while holding lockLines.
 */
using OpenTK;
using OpenTK.Graphics.ES20;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
	{
	public class FNPolyLine : IDisposable
		{
		protected FNLineJoin lineJoin;
		protected FNLineCap lineCap;
		protected bool smooth;
		protected bool closed;
		protected List<Vector2> points = new List<Vector2>();
		protected FNPolyColorList colors = new FNPolyColorList();
		/// <summary>
		/// The first constructor seeds colors and weights with one entry each; Add overloads that
		/// take a colour or weight append one entry per call.
		/// </summary>
		protected FNPolyWeightList weights = new FNPolyWeightList();
		protected bool capStart = true;
		protected bool capEnd = true;

		protected bool needsRefresh = true;

		protected FNPolyPoints polyPoints = new FNPolyPoints();
		protected FNArraysList lineArrays = new FNArraysList();
		protected readonly object lockLines = new object();

		public FNPolyLine(Color color, float weight, FNLineJoin lineJoin = FNLineJoin.Bevel, FNLineCap lineCap = FNLineCap.Butt, bool closed = false)
			{
			colors.Add(color);
			weights.Add(weight);
			this.lineJoin = lineJoin;
			this.lineCap = lineCap;
			this.closed = closed;
			}

		public FNPolyLine(FNLineJoin lineJoin = FNLineJoin.Bevel, FNLineCap lineCap = FNLineCap.Butt, bool closed = false)
			{
			this.lineJoin = lineJoin;
			this.lineCap = lineCap;
			this.closed = closed;
			}

		public void Dispose()
			{
			Dispose(true);
			GC.SuppressFinalize(this);
			}

		protected virtual void Dispose(bool disposing)
			{
			if (disposing)
				{
				FreeArrays();
				}
			// After disposal lineArrays is null, which FreeArrays and Draw check for.
			lineArrays = null;
			}

		public float Weight
			{
			// Returns the first entry, or 0 when the list is empty.
			get { return (weights.Count > 0 ? weights[0] : 0); }
			set
				{
				// Replaces all per-point weights with one value unless the list already holds
				// exactly that single value.
				if (weights.Count != 1 || weights[0] != value)
					{
					weights.Clear();
					weights.Add(value);
					SetNeedsRefresh();
					}
				}
			}

		public Color Color
			{
			get { return (colors.Count > 0 ? colors[0] : Color.Empty); }
			set
				{
				if (colors.Count != 1 || colors[0] != value)
					{
					colors.Clear();
					colors.Add(value);
					SetNeedsRefresh();
					}
				}
			}

		public bool CapStart
			{
			get	{ return capStart; }
			set
				{
				if (capStart != value)
					{
					capStart = value;
					SetNeedsRefresh();
					}
				}
			}

		public bool CapEnd
			{
			get { return capEnd; }
			set
				{
				if (capEnd != value)
					{
					capEnd = value;
					SetNeedsRefresh();
					}
				}
			}

		public bool Smooth
			{
			get	{ return smooth; }
			set
				{
				if (smooth != value)
					{
					smooth = value;
					SetNeedsRefresh();
					}
				}
			}

		public bool Closed
			{
			get { return closed; }
			set
				{
				if (closed != value)
					{
					closed = value;
					SetNeedsRefresh();
					}
				}
			}

		public List<Vector2> Points
			{
			// The list is returned directly; changes made through it do not set needsRefresh, so
			// SetNeedsRefresh has to be called afterwards.
			get { return points; }
			}

		public FNPolyColorList Colors
			{
			get { return colors; }
			}

		public FNPolyWeightList Weights
			{
			get { return weights; }
			}

		public void Add(float x, float y)
			{
			points.Add(new Vector2(x, y));
			SetNeedsRefresh();
			}

		public void Add(Point point)
			{
			Add(point.X, point.Y);
			}

		public void Add(float x, float y, Color color)
			{
			points.Add(new Vector2(x, y));
			colors.Add(color);
			SetNeedsRefresh();
			}

		public void Add(Point point, Color color)
			{
			Add(point.X, point.Y, color);
			}

		public void Add(float x, float y, float weight)
			{
			points.Add(new Vector2(x, y));
			weights.Add(weight);
			SetNeedsRefresh();
			}

		public void Add(Point point, float weight)
			{
			Add(point.X, point.Y, weight);
			}

		public void Add(float x, float y, Color color, float weight)
			{
			points.Add(new Vector2(x, y));
			colors.Add(color);
			weights.Add(weight);
			SetNeedsRefresh();
			}

		public void Add(Point point, Color color, float weight)
			{
			Add(point.X, point.Y, color, weight);
			}

		public void Clear()
			{
			points.Clear();
			// A single colour or weight is treated as a line-wide setting and survives Clear,
			// while per-point lists are emptied.
			bool oneColor = (colors.Count == 1);
			Color color = Color;
			colors.Clear();
			if (oneColor) colors.Add(color);
			bool oneWeight = (weights.Count == 1);
			float weight = Weight;
			weights.Clear();
			if (oneWeight) weights.Add(weight);
			SetNeedsRefresh();
			}

		private void Refresh(bool force = false)
			{
			if (needsRefresh || force)
				{
				FreeArrays();

				List<Vector2> points;
				if (smooth && this.points.Count > 2)
					{
					// Thins points closer than about 6.3 units (squared tolerance 40), fits
					// quadratic Bezier curves through the rest, then thins again at about 4.5
					// units (squared 20).
					points = FNBezierPath.ReducePoints(this.points, 40, 0);
					points = FNBezierPath.GetPoints(points);
					points = FNBezierPath.ReducePoints(points, 20, 0);
					}
				else
					{
					// A copy, so closing and duplicate removal below leave the stored points
					// unchanged.
					points = new List<Vector2>(this.points);
					}
				if (points.Count >= 2)
					{
					if (closed && points.Count > 0) points.Add(points[0]);
					// Consecutive equal points are removed so that no zero-length segment reaches
					// GetPolyline; a closing point equal to its predecessor is removed the same
					// way.
					for (int i = 1; i < points.Count; )
						{
						if (points[i] == points[i - 1])
							{
							points.RemoveAt(i);
							}
						else
							{
							++i;
							}
						}
					try
						{
						// The new list is built outside the lock and swapped in under it, so Draw
						// never sees it half built. If building throws, the error is logged and
						// lineArrays stays as the emptied list.
						FNArraysList newLineArrays = polyPoints.GetPolyline(points, colors, weights, lineJoin, lineCap, capStart, capEnd);
						lock (lockLines)
							{
							lineArrays = newLineArrays;
							}
						}
					catch (Exception ex)
						{
						FNLogger.Error(ex.ToString());
						}
					}
				// Cleared even after a failure or with fewer than two points, so Refresh does not
				// retry until something else changes.
				needsRefresh = false;
				}
			}

		private void FreeArrays()
			{
			lock (lockLines)
				{
				if (lineArrays != null)
					{
					// Each array is disposed before the list is emptied, so old geometry is
					// released before new arrays are built.
					foreach (FNArrays fnLineArray in lineArrays)
						{
						fnLineArray.Dispose();
						}
					lineArrays.Clear();
					}
				}
			}

		public void SetNeedsRefresh()
			{
			needsRefresh = true;
			}

		public virtual void Draw(Matrix4 modelViewMatrix)
			{
			Refresh();
			lock (lockLines)
				{
				if (lineArrays != null) lineArrays.Draw(modelViewMatrix);
				}
			}
		}

	/// <summary>
	/// A plain list of polylines with no extra members.
	/// </summary>
	public class FNPolyLineList : List<FNPolyLine>
		{
		public FNPolyLineList()
			{
			}
		}
	}
