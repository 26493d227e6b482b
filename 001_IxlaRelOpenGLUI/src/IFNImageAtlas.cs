/*
 * Declares an image atlas backed by a texture. CreateRegion takes a width and height and returns
 * an FNImageAtlasRegion, which SetRegion fills from a pointer or byte array with an optional
 * stride. Pause, Resume, Refresh and a resize event complete the contract.
 */
using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Image atlas interface.
	/// </summary>
	public interface IFNImageAtlas : IDisposable
	{
		event EventHandler AtlasResized;

		void Refresh(bool force = false);
		void Resume();
		void Pause();

		bool Paused { get; }
		int Depth { get; }
		Size Size { get; }
		int TextureId { get; }

		bool SetRegion(FNImageAtlasRegion region, IntPtr data, int stride = 0);
		bool SetRegion(FNImageAtlasRegion region, byte[] data, int stride = 0);
		FNImageAtlasRegion CreateRegion(int width, int height);
	}
}
