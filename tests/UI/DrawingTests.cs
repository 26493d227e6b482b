using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Views;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using OpenTK;
using Xunit;
using ES20 = OpenTK.Graphics.ES20;

namespace Tests.UI
{
	public class DrawingTests
	{
		/// <summary>A white control that runs the test's GL drawing in its own coordinates and counts its draws.</summary>
		private class Painter : FNControl
		{
			public Action<Matrix4> Paint;
			public int Draws;

			public Painter(FNCanvas canvas) : base(canvas, "painter", Rectangle.Empty, Color.White) { }

			public override void DrawOver(FNDrawState drawState)
			{
				Draws++;
				Paint?.Invoke(Canvas.ModelViewMatrix);
			}
		}

		private static void Near(Color expected, Color actual, int tolerance = 12)
		{
			Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance
				&& Math.Abs(expected.B - actual.B) <= tolerance, $"expected {expected}, got {actual}");
		}

		/// <summary>The colour at a point of a control, in the control's coordinates.</summary>
		private static Color At(FNControl control, int x, int y)
		{
			Point p = CanvasPoint(control, x, y);
			return App.Pixel(p.X, p.Y);
		}

		private static Point CanvasPoint(FNControl control, int x, int y)
		{
			Point p = App.Canvas.CanvasLocation(control);
			return new Point(p.X + x, p.Y + y);
		}

		[Fact]
		public void ControlTreeOrdersHitsAndDraws()
		{
			App.Run(canvas =>
			{
				var list = canvas.ClientControl.Controls;
				int n = list.Count;
				var a = App.Add(new FNControl(canvas, "a") { BackgroundColor = Color.Red }, new Rectangle(30, 200, 60, 60));
				var b = App.Add(new FNControl(canvas, "b") { BackgroundColor = Color.Blue }, new Rectangle(60, 210, 60, 60));
				int tapsA = 0, tapsB = 0;
				a.Tapped += (s, e) => tapsA++;
				b.Tapped += (s, e) => tapsB++;
				Point both = CanvasPoint(a, 45, 30);
				var c = new FNControl(canvas, "c");
				canvas.Insert(b, c);
				Assert.Equal(new[] { a, c, b }, list.Skip(n));
				Assert.True(canvas.Remove(c));
				Assert.Null(c.Parent);
				Assert.False(canvas.Remove(c));

				// the last added is on top: it is hit, tapped and drawn
				Assert.Same(b, canvas.RootControl.HitTest(both));
				App.Tap(both);
				Assert.Equal((0, 1), (tapsA, tapsB));
				Near(Color.Blue, App.Pixel(both.X, both.Y));
				canvas.BringToFront(a);
				Assert.Same(a, list[list.Count - 1]);
				Assert.Same(a, canvas.RootControl.HitTest(both));
				Near(Color.Red, App.Pixel(both.X, both.Y));
				// (back under the example's controls only for a moment: App.Run removes what is above them)
				canvas.SendToBack(a);
				var back = (list[0], canvas.RootControl.HitTest(both));
				canvas.BringToFront(a);
				Assert.Equal((a, b), back);

				// hidden or touch-disabled controls are passed over; a disabled one takes the tap and drops it
				a.Visible = false;
				Assert.Same(b, canvas.RootControl.HitTest(both));
				a.Visible = true;
				a.TouchEnabled = false;
				App.Tap(both);
				Assert.Equal((0, 2), (tapsA, tapsB));
				a.TouchEnabled = true;
				a.Enabled = false;
				App.Tap(both);
				Assert.Equal((0, 2), (tapsA, tapsB));
				a.Enabled = true;
				App.Tap(both);
				Assert.Equal((1, 2), (tapsA, tapsB));

				// the same on a control: children in its coordinates, drawn over its background
				var box = App.Add(new FNControl(canvas, "box") { BackgroundColor = Color.White }, new Rectangle(150, 20, 200, 180));
				var p = new FNControl(canvas, "p", new Rectangle(10, 10, 60, 60), 15, Color.Lime);
				var q = new FNControl(canvas, "q", new Rectangle(40, 40, 60, 60), Color.Yellow, Color.Blue);
				var r = new FNControl(canvas, "r", new Rectangle(120, 10, 60, 60)) { BackgroundImage = new FNBitmap(new Size(8, 8), Color.Magenta) };
				box.Add(p);
				box.Add(q);
				box.Insert(0, r);
				Assert.Equal(new[] { r, p, q }, box.Controls);
				Assert.Same(box, q.Parent);
				Point inBox = new Point(box.X + 55, box.Y + 55);
				Assert.Same(q, box.HitTest(inBox));
				box.Controls.BringToFront(p);
				Assert.Same(p, box.HitTest(inBox));
				Near(Color.Lime, At(p, 45, 45));
				Near(Color.White, At(p, 1, 1));         // rounded corner shows the box
				Near(Color.Lime, At(p, 30, 1));
				Near(Color.Yellow, At(q, 58, 1), 30);
				Near(Color.Blue, At(q, 58, 58), 30);
				Near(Color.Magenta, At(r, 30, 30));
				Assert.True(box.Remove(p));
				Assert.Null(p.Parent);
				Assert.Same(q, box.HitTest(inBox));
				Near(Color.Yellow, At(q, 15, 2), 30);
			});
		}

		[Fact]
		public void AnimationsMoveFramesAndCompleteOrAbort()
		{
			App.Run(canvas =>
			{
				var box = App.Add(new FNControl(canvas, "mover") { BackgroundColor = Color.Red }, new Rectangle(30, 200, 40, 40));
				var from = box.Frame;
				var to = new Rectangle(300, 180, 60, 80);
				canvas.Animate(new FNControlAnimation(0.3f, box, FNAnimationFlags.Show, from, to));
				Assert.True(canvas.Animating && box.Animating);
				Assert.True(App.WaitFor(() => box.X > from.X && box.X < to.X && box.Height > from.Height && box.Height < to.Height));
				Assert.True(App.WaitFor(() => !canvas.Animating));
				Assert.Equal(to, box.Frame);
				Near(Color.Red, At(box, 30, 70));

				// completing jumps to the end
				int id = canvas.Animate(new FNControlAnimation(10, box, FNAnimationFlags.Hide, to, from));
				Assert.True(App.WaitFor(() => box.X < to.X));
				canvas.CompleteAnimation(id);
				Assert.Equal(from, box.Frame);
				Assert.False(canvas.Animating);

				// begin once, animate with the share done, end on completion
				int begun = 0, ended = 0;
				float percent = -1;
				id = canvas.Animate(new FNAnimation(10, box, FNAnimationFlags.None, (an, pc) => percent = pc, an => begun++, an => ended++));
				Assert.True(App.WaitFor(() => percent > 0));
				Assert.True(percent < 0.5f);
				canvas.CompleteAnimation(id);
				Assert.Equal((1, 1, 1f), (begun, ended, percent));

				// aborting leaves the frame where it was and ends nothing
				id = canvas.Animate(new FNControlAnimation(10, box, FNAnimationFlags.None, from, to));
				var endless = new FNAnimation(10, box, FNAnimationFlags.None, null, null, an => ended++);
				int id2 = canvas.Animate(endless);
				Assert.True(App.WaitFor(() => box.X > from.X));
				canvas.AbortAnimation(id);
				canvas.AbortAnimation(id2);
				var stopped = box.Frame;
				App.Pump(100);
				Assert.Equal(stopped, box.Frame);
				Assert.NotEqual(to, stopped);
				Assert.Equal(1, ended);
				Assert.False(canvas.Animating);

				// fading an image: half its colour over the background, then none
				var image = App.Add(new FNImage(canvas, "fader", new FNBitmap(new Size(8, 8), Color.Magenta), true), new Rectangle(610, 300, 20, 20));
				Near(Color.Magenta, At(image, 10, 10));
				image.Alpha = 0.5f;
				Near(Color.FromArgb(242, 115, 242), At(image, 10, 10));
				canvas.Animate(new FNAnimation(0.2f, image, FNAnimationFlags.None, (an, pc) => image.Alpha = 1 - pc));
				Assert.True(App.WaitFor(() => !canvas.Animating));
				Near(Color.FromArgb(230, 230, 230), At(image, 10, 10));
			});
		}

		[Fact]
		public void DrawingPartsDrawPackAndCountTheirResources()
		{
			App.Run(canvas =>
			{
				// poly-lines: butt, square and round caps; miter, bevel and round joins; colours and weights per point
				var lines = new List<FNPolyLine>();
				FNPolyLine Line(FNLineJoin join, FNLineCap cap, params Point[] points)
				{
					var line = new FNPolyLine(Color.Red, 10, join, cap);
					foreach (var pt in points)
						line.Add(pt);
					lines.Add(line);
					return line;
				}
				Line(FNLineJoin.Miter, FNLineCap.Butt, new Point(20, 20), new Point(60, 20), new Point(60, 60));
				Line(FNLineJoin.Bevel, FNLineCap.Square, new Point(100, 20), new Point(140, 20), new Point(140, 60));
				Line(FNLineJoin.Round, FNLineCap.Round, new Point(180, 20), new Point(220, 20), new Point(220, 60));
				var shaded = new FNPolyLine(FNLineJoin.Bevel, FNLineCap.Butt);
				shaded.Add(20, 100, Color.Red, 2);
				shaded.Add(220, 100, Color.Blue, 30);
				lines.Add(shaded);
				var painter = App.Add(new Painter(canvas), new Rectangle(100, 20, 300, 200));
				var border = new FNBorder(painter, 4, Color.Black);
				var plain = FNArrays.Create(FNShader.ColorShader);
				plain.AddRect(250, 20, 280, 50, Color.Green);
				plain.GetRectVertices(0, out float x1, out float y1, out float x2, out float y2);
				Assert.Equal((250f, 20f, 280f, 50f), (x1, y1, x2, y2));

				// two atlas pages' textures, drawn by one multi-atlas arrays
				var red = new FNImageAtlasSet(canvas, 16, 4, false);
				var blue = new FNImageAtlasSet(canvas, 16, 4, false);
				var multi = FNMultiAtlasArrays.Create(FNShader.ImageShader);
				void Quad(FNImageAtlasSet atlas, Color color, int x)
				{
					var region = atlas.CreateRegion(4, 4);
					Assert.True(atlas.SetRegion(region, Enumerable.Repeat(new[] { color.R, color.G, color.B, color.A }, 16).SelectMany(v => v).ToArray()));
					// sample the region's middle only, so filtering stays inside it
					float u = 0.5f / atlas.Size.Width, v = 0.5f / atlas.Size.Height;
					multi.AddRect(region.Atlas, x, 130, x + 30, 160, region.TopLeft.X + 1.5f * u, region.TopLeft.Y + 1.5f * v, region.BottomRight.X - 1.5f * u, region.BottomRight.Y - 1.5f * v, Color.White);
				}
				Quad(red, Color.Red, 20);
				Quad(blue, Color.Blue, 60);
				Quad(red, Color.Red, 100);

				painter.Paint = m =>
				{
					foreach (var line in lines)
						line.Draw(m);
					border.Draw(m);
					plain.Draw(m);
					multi.Draw(m);
				};
				Near(Color.Red, At(painter, 40, 20));
				Near(Color.White, At(painter, 40, 26));
				Near(Color.White, At(painter, 17, 20));     // butt: no cap
				Near(Color.Red, At(painter, 97, 15));       // square cap
				Near(Color.Red, At(painter, 176, 20));      // round cap
				Near(Color.White, At(painter, 176, 15));
				Near(Color.Red, At(painter, 64, 15));       // miter corner
				Near(Color.White, At(painter, 143, 16));    // bevelled corner
				Near(Color.Red, At(painter, 222, 16));      // rounded corner
				Near(Color.White, At(painter, 224, 15));
				Assert.True(At(painter, 24, 100).R > 200 && At(painter, 216, 100).B > 200);
				Near(Color.White, At(painter, 24, 104));    // thin start, thick end
				Assert.True(At(painter, 216, 112).B > 200);
				Near(Color.Black, At(painter, 1, 100));
				Near(Color.Black, At(painter, 298, 100));
				Near(Color.Black, At(painter, 150, 198));
				Near(Color.White, At(painter, 6, 100));
				Near(Color.Green, At(painter, 265, 35));
				Near(Color.Red, At(painter, 35, 145));
				Near(Color.Blue, At(painter, 75, 145));
				Near(Color.Red, At(painter, 115, 145));

				// arrays changed after being drawn are drawn anew: moved, then added to (an empty arrays adds nothing)
				plain.TranslateYTo(60);
				Near(Color.Green, At(painter, 265, 75));
				Near(Color.White, At(painter, 265, 35));
				plain.TranslateXTo(160);
				Near(Color.Green, At(painter, 175, 75));
				Near(Color.White, At(painter, 265, 75));
				var more = FNArrays.Create(FNShader.ColorShader);
				plain.Add(more);
				more.AddRect(250, 150, 280, 180, Color.Blue);
				plain.Add(more);
				more.Dispose();
				Near(Color.Blue, At(painter, 265, 165));
				Near(Color.Green, At(painter, 175, 75));

				// a texture made while a frame is drawn leaves what the frame has drawn so far
				painter.Paint = m =>
				{
					plain.Draw(m);
					var made = FNTexture.Load(canvas);
					made.Allocate(new Size(4, 4), 4);
					FNTexture.Unload(made);
				};
				Near(Color.Green, At(painter, 175, 75));
				Near(Color.White, At(painter, 150, 30));
				painter.Paint = null;
				foreach (var line in lines)
					line.Dispose();
				border.Dispose();
				plain.Dispose();
				multi.Dispose();
				red.Dispose();
				blue.Dispose();

				// bezier paths: close points dropped (the last kept), straight runs reduced, corners curved
				var pts = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(10, 0), new Vector2(20, 0), new Vector2(21, 0) };
				Assert.Equal(new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 0), new Vector2(21, 0) }, FNBezierPath.ReducePoints(pts, 40, 0));
				Assert.Equal(new[] { new Vector2(0, 0), new Vector2(21, 0) }, FNBezierPath.ReducePoints(pts, 0, 1));
				var corner = new List<Vector2> { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(20, 10) };
				var curve = FNBezierPath.GetPoints(corner);
				Assert.Equal(11, curve.Count);
				Assert.Equal(corner[0], curve[0]);
				Assert.Equal(corner[3], curve[10]);
				Assert.Equal(new Vector2(10, 5), curve[5]);
				Assert.Contains(curve, c => c.X > 0 && c.X < 10 && c.Y > 0 && c.Y < 5);

				// max-rects packing: no overlaps, inside the sheet, then full
				var packer = new FNMaxRects(64, 64);
				var packed = new List<Rectangle>();
				Rectangle next;
				while (!(next = packer.Insert(20, 20)).IsEmpty)
					packed.Add(next);
				Assert.Equal(9, packed.Count);
				Assert.All(packed, x => Assert.True(new Rectangle(0, 0, 64, 64).Contains(x)));
				Assert.DoesNotContain(packed, x => packed.Any(y => y != x && y.IntersectsWith(x)));
				Assert.Equal(Rectangle.Empty, new FNMaxRects(64, 64).Insert(100, 10));

				// texture manager: shared by name, counted; paused it makes no GL calls, resumed it frees what lost its last reference
				FNTexture.GetInfo(out int textures, out int bytes);
				var tex = FNTexture.Load(canvas, "drawingTestTexture");
				Assert.True(tex.Allocate(new Size(8, 4), 4, true));
				Assert.Same(tex, FNTexture.Load(canvas, "drawingTestTexture"));
				FNTexture.GetInfo(out int textures1, out int bytes1);
				Assert.Equal((textures + 1, bytes + 128), (textures1, bytes1));
				FNTexture.Unload(tex);
				Assert.True(tex.Allocated);
				FNTexture.Pause();
				var other = FNTexture.Load(canvas, "drawingTestTexture2");
				Assert.False(other.Allocate(new Size(4, 4), 1));
				FNTexture.Unload(tex);
				Assert.True(tex.Allocated);
				FNTexture.Resume();
				Assert.False(tex.Allocated);
				FNTexture.GetInfo(out textures1, out bytes1);
				Assert.Equal((textures, bytes), (textures1, bytes1));
				FNTexture.Unload(other);
			});
		}

		[Fact]
		public void PauseResumeAndLostContextRedraw()
		{
			App.Run(canvas =>
			{
				var painter = App.Add(new Painter(canvas) { BackgroundImage = new FNBitmap(new Size(8, 8), Color.Magenta), Paint = m => canvas.IsDirty = true },
					new Rectangle(600, 100, 40, 40));
				Assert.True(App.WaitFor(() => painter.Draws > 3));
				canvas.Pause();
				int draws = painter.Draws;
				App.Pump(150);
				Assert.Equal(draws, painter.Draws);
				canvas.Resume();
				Assert.True(App.WaitFor(() => painter.Draws > draws + 3));

				// the label and the painter's image, as the last frame drawn shows them
				var label = App.Activity.Label;
				Rectangle area = Rectangle.Union(new Rectangle(canvas.CanvasLocation(label), label.Size), new Rectangle(canvas.CanvasLocation(painter), painter.Size));
				byte[] before = Snapshot(area), shown = null;
				Assert.True(before.Distinct().Count() > 4);
				painter.Paint = m => shown = Read(area);

				// the canvas leaves its window and comes back (as behind a backgrounded activity): its surface and GL context are made anew
				App.Activity.PerformPause();
				App.Activity.SetContentView(new View(App.Activity));
				Assert.False(canvas.IsCurrent);
				int ready = 0;
				EventHandler onReady = (s, e) => ready++;
				FNCanvas.CanvasReady += onReady;
				App.Activity.SetContentView(canvas);
				App.Activity.PerformResume();
				Assert.True(App.WaitFor(() => ready > 0));
				FNCanvas.CanvasReady -= onReady;
				// frames come from the draw timer alone, until the canvas is no longer dirty
				Assert.True(App.WaitFor(() => !canvas.IsDirty));
				App.Pump(300);
				Assert.True(canvas.IsCurrent);
				Assert.False(canvas.IsDirty);
				Assert.Equal(before, shown);
			});
		}

		[Fact]
		public void TexturesPauseAndResumeWithTheManagerClosed()
		{
			App.Run(canvas =>
			{
				var all = new Rectangle(0, 0, canvas.Width, canvas.Height);
				byte[] before = Snapshot(all);
				// closed, as a disposed canvas leaves it, the texture manager still pauses and resumes
				FNTexture.CloseTextureManager();
				try
				{
					FNTexture.Pause();
					FNTexture.Resume();
				}
				finally
				{
					// opened again and the textures remade as after a lost context, for the tests after this one
					FNTexture.OpenTextureManager(canvas);
					FNFont.Recontext();
					FNControl.ReloadAll();
				}
				Assert.Equal(before, Snapshot(all));
			});
		}

		private static byte[] Snapshot(Rectangle r)
		{
			App.Canvas.Draw(true);
			App.Canvas.MakeCurrent();
			return Read(r);
		}

		/// <summary>The canvas's pixels in a rect, as drawn so far.</summary>
		private static byte[] Read(Rectangle r)
		{
			var rgba = new byte[r.Width * r.Height * 4];
			ES20.GL.ReadPixels(r.X, App.Canvas.Height - r.Bottom, r.Width, r.Height, ES20.PixelFormat.Rgba, ES20.PixelType.UnsignedByte, rgba);
			return rgba;
		}
	}
}
