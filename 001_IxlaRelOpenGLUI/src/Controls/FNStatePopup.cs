using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Diagnostics popup that the canvas shows as a modal when the state key is typed.  It lists
	/// the counts kept by the controls, textures, arrays and resource loader, is updated by the
	/// canvas on every draw and closes when tapped.
	/// </summary>
	public class FNStatePopup : FNControl
	{
		public static int DefaultPadding = FNCanvas.Scale(10);
		public static Color DefaultBackgroundColor = Color.FromArgb(0xE0, 0x20, 0x20, 0x20);
		public static Color DefaultTextColor = Color.White;

		// One label per line, so only the lines whose counts changed are laid out again
		protected FNLabel[] labels = new FNLabel[5];

		/// <summary>
		/// Initializes an instance of FNStatePopup.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNStatePopup.</param>
		public FNStatePopup(FNCanvas canvas)
			: base(canvas, "statePopup", Rectangle.Empty, DefaultBackgroundColor)
		{
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i] = new FNLabel(canvas, "stateLabel" + i);
				labels[i].AutoSize = FNTextAutoSize.WidthHeight;
				labels[i].TextColor = DefaultTextColor;
				Add(labels[i]);
			}

			Tapped += HandleTapped;

			Update();
		}

		/// <summary>
		/// Shows the current counts and fits the popup around them.
		/// </summary>
		public void Update()
		{
			int numTextures, allocTextures;
			int allocVertices, allocIndices, numArrays, usedVertices, usedTexCoords, usedColors, usedIndices;
			int numLoaded, numCached;
			FNTexture.GetInfo(out numTextures, out allocTextures);
			FNArrays.GetInfo(out allocVertices, out allocIndices, out numArrays, out usedVertices, out usedTexCoords, out usedColors, out usedIndices);
			FNResLoaderBase.GetInfo(out numLoaded, out numCached);

			labels[0].Text = string.Format("Controls created: {0}", IdCount);
			labels[1].Text = string.Format("Refreshes: {0}  requested: {1}", RefreshCount, SetNeedsRefreshCount);
			labels[2].Text = string.Format("Textures: {0}  allocated: {1}", numTextures, allocTextures);
			labels[3].Text = string.Format("Arrays: {0}  vertices: {1}/{2}  tex coords: {3}  colors: {4}  indices: {5}/{6}",
				numArrays, usedVertices, allocVertices, usedTexCoords, usedColors, usedIndices, allocIndices);
			labels[4].Text = string.Format("Images loaded: {0}  cached: {1}", numLoaded, numCached);

			// Stack the lines and fit the popup around them
			Size size = Size.Empty;
			foreach (FNLabel label in labels)
			{
				label.Location = new Point(DefaultPadding, DefaultPadding + size.Height);
				size.Width = Math.Max(size.Width, label.Width);
				size.Height += label.Height;
			}
			Size = new Size(size.Width + DefaultPadding * 2, size.Height + DefaultPadding * 2);
		}

		private void HandleTapped(object sender, EventArgs e)
		{
			canvas.HideModal(this);
		}
	}
}
