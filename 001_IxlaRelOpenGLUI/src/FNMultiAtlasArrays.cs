/*
 * Collects textured rectangles from several image atlases in one buffer, remembering each
 * rectangle's atlas in rectAtlas by index. Draw splits the buffer into runs of rectangles that
 * share a texture id. It merges runs with the same id into one temporary array per texture. It
 * then binds each texture, draws its array and disposes the temporaries.
 */
using OpenTK;
using OpenTK.Graphics.ES20;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
	{
	public class FNMultiAtlasArrays : FNArrays
		{
		private List<IFNImageAtlas> rectAtlas = new List<IFNImageAtlas>();

		public static new FNMultiAtlasArrays Create(FNArraysShader shader, BeginMode drawMode = BeginMode.Triangles, int allocInc = DefaultAllocationIncrement)
			{
			// The new instance is registered in the shared arrays table under its id, inside a
			// lock on that table.
			OpenArraysManager(null);
			FNMultiAtlasArrays fnArrays = new FNMultiAtlasArrays(shader, drawMode, allocInc);
			if (fnArrays != null)
				{
				lock (arrays)
					{
					arrays[fnArrays.id] = fnArrays;
					}
				}
			return fnArrays;
			}

		public static new FNMultiAtlasArrays Copy(FNMultiAtlasArrays arr, int start, int length)
			{
			FNArrays fnArrays = Create(arr.Shader, arr.DrawMode, arr.AllocationIncrement);
			FNArrays.Copy(arr, ref fnArrays, start, length);
			(fnArrays as FNMultiAtlasArrays).rectAtlas = arr.rectAtlas.GetRange(start, length);
			return (fnArrays as FNMultiAtlasArrays);
			}

		private FNMultiAtlasArrays(FNArraysShader shader, BeginMode drawMode = BeginMode.Triangles, int allocInc = DefaultAllocationIncrement) :
			base(shader, drawMode, allocInc)
			{
			}

		~FNMultiAtlasArrays()
			{
			Dispose(false);
			}

		public override void Clear()
			{
			rectAtlas.Clear();
			base.Clear();
			}

		public void AddRect(IFNImageAtlas atlas, float vx1, float vy1, float vx2, float vy2, float tx1, float ty1, float tx2, float ty2, Color color)
			{
			// Geometry, colours and atlas are added together so that rectAtlas entry i belongs to
			// rectangle i.
			AddRect(vx1, vy1, vx2, vy2, tx1, ty1, tx2, ty2);
			AddRectColors(color);
			AddAtlas(atlas);
			}

		private void AddAtlas(IFNImageAtlas atlas)
			{
			rectAtlas.Add(atlas);
			}

		public override void Draw(Matrix4 modelViewMatrix)
			{
			Dictionary<int,FNArrays> textureList = new Dictionary<int, FNArrays>();
			int subStart = 0;

			// With no rectangles this is 0, and the loop makes one empty copy under id 0, which is
			// disposed without drawing.
			int currTextureId = rectAtlas.Count > 0 ? rectAtlas[0].TextureId : 0;
			try
				{
				// Runs one step past the end so the last run is flushed. Texture ids 3,3,5,3 give
				// runs [0,2) for 3, [2,3) for 5 and [3,4) for 3. The last run is merged into the
				// first, so there are two draws.
				for (int i = 0; i <= rectAtlas.Count; ++i)
					{
					if (i == rectAtlas.Count || currTextureId != rectAtlas[i].TextureId)
						{
						// texture id changed from last rect, copy the sub-array with the correct texture id
						FNArrays atlasArrays = FNArrays.Copy(this, subStart, i - subStart);
						if (textureList.ContainsKey(currTextureId))
							{
							// texture id already exists, add sub-array to existing atlas array and dispose of sub-array
							textureList[currTextureId].Add(atlasArrays);
							// Its contents were appended to the existing array, so the temporary
							// is released.
							atlasArrays.Dispose();
							}
						else
							{
							// texture id doesn't exists, add new sub-array with texture id to dictionary
							textureList[currTextureId] = atlasArrays;
							}
						if (i < rectAtlas.Count)
							{
							currTextureId = rectAtlas[i].TextureId;
							subStart = i;
							}
						}
					}

				// draw each atlas array with its texture
				foreach (KeyValuePair<int,FNArrays> pair in textureList)
					{
					// Texture ids of 0 or below are not drawn, but their temporary arrays are
					// still disposed.
					if (pair.Key > 0)
						{
						GL.BindTexture(TextureTarget.Texture2D, pair.Key);
						pair.Value.Draw(modelViewMatrix);
						GL.BindTexture(TextureTarget.Texture2D, 0);
						}
					pair.Value.Dispose();
					}
				}
			catch (Exception ex)
				{
				// A failure is logged and the rest of this draw is skipped.
				FNLogger.Error("FNMultiAtlasArrays.Draw EXCEPTION: {0}", ex.ToString());
				}
			}
		}
	}
