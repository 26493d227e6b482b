using System.Drawing;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace Tests.UI
{
	public class CanvasTests
	{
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
	}
}
