using System.Drawing;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace Tests.UI
{
	public class CanvasTests
	{
		/// <summary>A control that draws a red mark over its top-left corner.</summary>
		private class Marked : FNControl
		{
			private readonly FNRectangle mark = new FNRectangle(new Rectangle(0, 0, 10, 10), 0, Color.FromArgb(255, 255, 0, 0));

			public Marked(FNCanvas canvas) : base(canvas, "marked") { }

			public override void DrawOver(FNDrawState drawState)
			{
				base.DrawOver(drawState);
				mark.Draw(Canvas.ModelViewMatrix);
			}
		}

		[Fact]
		public void CanvasStartsAndDrawsItsControls()
		{
			App.Run(canvas =>
			{
				Assert.True(canvas.IsLoaded);
				Assert.Equal(new Size(App.Width, App.Height), canvas.RootControl.Size);
				// The client fills the display below the example's menu bar.
				Assert.Equal(new Rectangle(0, canvas.MenuBar.Height, App.Width, App.Height - canvas.MenuBar.Height), canvas.ClientControl.Frame);

				var box = App.Add(new FNControl(canvas, "box") { BackgroundColor = Color.FromArgb(255, 0, 200, 0) }, new Rectangle(600, 100, 20, 40));
				Point center = App.Center(box);
				Assert.Equal(Color.FromArgb(255, 0, 200, 0), App.Pixel(center.X, center.Y));
				Assert.Equal(Color.FromArgb(255, 230, 230, 230), App.Pixel(center.X + 20, center.Y));
			});
		}

		[Fact]
		public void RotatedControlTurnsWhatItDrawsOverAboutItsOwnCentre()
		{
			App.Run(canvas =>
			{
				// turned half round, the mark over the top-left corner shows in the bottom-right one
				var box = App.Add(new Marked(canvas) { BackgroundColor = Color.FromArgb(255, 0, 200, 0), Rotation = 180 }, new Rectangle(600, 100, 20, 40));
				Point p = canvas.CanvasLocation(box);
				Assert.Equal(Color.FromArgb(255, 255, 0, 0), App.Pixel(p.X + 15, p.Y + 35));
				Assert.Equal(Color.FromArgb(255, 0, 200, 0), App.Pixel(p.X + 5, p.Y + 5));
			});
		}
	}
}
