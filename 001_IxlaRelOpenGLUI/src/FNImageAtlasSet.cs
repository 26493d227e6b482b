using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// An atlas of texture pages that regions are packed into with FNMaxRects. When the last page
	/// is full it doubles in size (up to MaxPageSize), then a new page is started. A page that
	/// grows loses its pixels and raises AtlasResized with the page as sender, so that the owner
	/// uploads the regions of that page again and re-lays out anything holding their texture
	/// coordinates. Each page is an IFNImageAtlas of its own with its own texture id, which
	/// FNMultiAtlasArrays binds per rect.
	/// </summary>
	public class FNImageAtlasSet : IFNImageAtlas
	{
		/// <summary>
		/// Pages stop growing at this edge length.
		/// </summary>
		const int MaxPageSize = 2048;

		FNCanvas canvas;
		int pageSize;
		int depth;
		bool paused;
		List<Page> pages = new List<Page>();

		public event EventHandler AtlasResized;

		/// <param name="canvas">The canvas the textures are created for.</param>
		/// <param name="size">Edge length of a new page.</param>
		/// <param name="depth">Bytes per pixel: 1 alpha, 3 RGB (LCD glyphs), 4 RGBA.</param>
		/// <param name="paused">Start paused: no texture calls until Resume.</param>
		public FNImageAtlasSet(FNCanvas canvas, int size, int depth, bool paused)
		{
			this.canvas = canvas;
			this.pageSize = size;
			this.depth = depth;
			this.paused = paused;
			pages.Add(new Page(this, size));
		}

		public void Dispose()
		{
			foreach (Page page in pages)
				page.Dispose();
			pages.Clear();
		}

		public bool Paused { get { return paused; } }
		public int Depth { get { return depth; } }
		public Size Size { get { return pages.Count > 0 ? pages[0].Size : Size.Empty; } }
		public int TextureId { get { return pages.Count > 0 ? pages[0].TextureId : 0; } }

		public void Pause()
		{
			paused = true;
		}

		/// <summary>
		/// Makes sure every page has its texture; the owner uploads the regions not yet set.
		/// </summary>
		public void Resume()
		{
			paused = false;
			Refresh();
		}

		/// <summary>
		/// Allocates missing textures; force recreates them, which raises AtlasResized for each page.
		/// </summary>
		public void Refresh(bool force = false)
		{
			foreach (Page page in pages)
				page.Refresh(force);
		}

		public FNImageAtlasRegion CreateRegion(int width, int height)
		{
			while (true)
			{
				Page page = pages[pages.Count - 1];
				Rectangle frame = page.Insert(width, height);
				if (!frame.IsEmpty)
					return new FNImageAtlasRegion(page, frame);
				if (page.Size.Width < MaxPageSize)
					page.Grow();
				else if (page.NumRegions == 0)
					return new FNImageAtlasRegion(this, Rectangle.Empty);	// larger than a page can be
				else
					pages.Add(new Page(this, pageSize));
			}
		}

		public bool SetRegion(FNImageAtlasRegion region, byte[] data, int stride = 0)
		{
			if (data == null)
				return false;
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				return SetRegion(region, handle.AddrOfPinnedObject(), stride);
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Uploads the region's pixels: Height rows of Width * Depth bytes, stride bytes apart (0 means
		/// packed rows). Returns false when nothing was uploaded (paused, no texture, empty region).
		/// </summary>
		public bool SetRegion(FNImageAtlasRegion region, IntPtr data, int stride = 0)
		{
			Page page = region?.Atlas as Page;
			if (page == null || page.Owner != this || data == IntPtr.Zero || region.Width == 0 || region.Height == 0 || !page.Refresh(false))
				return false;

			int rowBytes = region.Width * depth;
			if (stride == 0 || stride == rowBytes)
				return page.Texture.LoadData(data, region.Frame.X, region.Frame.Y, region.Width, region.Height);

			// the texture takes packed rows only, so copy the rows together first
			byte[] packed = new byte[rowBytes * region.Height];
			for (int row = 0; row < region.Height; row++)
				Marshal.Copy(data + row * stride, packed, row * rowBytes, rowBytes);
			return SetRegion(region, packed, 0);
		}

		void FireAtlasResized(Page page)
		{
			AtlasResized?.Invoke(page, EventArgs.Empty);
		}

		/// <summary>
		/// One texture of the set and the packing of its regions.
		/// </summary>
		class Page : IFNImageAtlas
		{
			FNMaxRects maxRects;
			Size size;

			public event EventHandler AtlasResized;

			public Page(FNImageAtlasSet owner, int size)
			{
				Owner = owner;
				this.size = new Size(size, size);
				maxRects = new FNMaxRects(size, size);
				Texture = FNTexture.Load(owner.canvas);
				Refresh(false);
			}

			public void Dispose()
			{
				if (Texture != null)
					FNTexture.Unload(Texture);
				Texture = null;
			}

			public FNImageAtlasSet Owner { get; }
			public FNTexture Texture { get; private set; }
			public int NumRegions { get; private set; }

			public bool Paused { get { return Owner.paused; } }
			public int Depth { get { return Owner.depth; } }
			public Size Size { get { return size; } }
			public int TextureId { get { return Texture != null ? (int)Texture.Id : 0; } }

			public void Pause() { Owner.Pause(); }
			public void Resume() { Owner.Resume(); }

			/// <summary>
			/// Makes sure the texture exists with the page's size (zeroed when made); force remakes
			/// it. Returns whether the texture is allocated.
			/// </summary>
			public bool Refresh(bool force = false)
			{
				if (Owner.paused || Texture == null)
					return false;
				bool remade = force && Texture.Allocated;
				if (Texture.Allocated && (force || Texture.Size != size))
					Texture.Free();
				if (!Texture.Allocated)
					Texture.Allocate(size, Owner.depth, true);
				if (remade)
					FireResized();
				return Texture.Allocated;
			}

			void IFNImageAtlas.Refresh(bool force)
			{
				Refresh(force);
			}

			public Rectangle Insert(int width, int height)
			{
				Rectangle frame = maxRects.Insert(width, height);
				if (frame.IsEmpty)
					return Rectangle.Empty;
				NumRegions++;
				return frame;
			}

			/// <summary>
			/// Doubles the page; the packer continues in the new space, the texture is remade empty.
			/// </summary>
			public void Grow()
			{
				size = new Size(size.Width * 2, size.Height * 2);
				maxRects.Size = size;
				Refresh(false);
				FireResized();
			}

			void FireResized()
			{
				AtlasResized?.Invoke(this, EventArgs.Empty);
				Owner.FireAtlasResized(this);
			}

			public FNImageAtlasRegion CreateRegion(int width, int height) { return Owner.CreateRegion(width, height); }
			public bool SetRegion(FNImageAtlasRegion region, IntPtr data, int stride = 0) { return Owner.SetRegion(region, data, stride); }
			public bool SetRegion(FNImageAtlasRegion region, byte[] data, int stride = 0) { return Owner.SetRegion(region, data, stride); }
		}
	}
}
