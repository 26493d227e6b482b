/*
 * Builds triangle geometry on the CPU in one interleaved vertex array plus a 16-bit index array,
 * uploads both to OpenGL ES buffer objects when they have changed, and draws them with an
 * FNArraysShader. Instances are made through Create, which opens a static id-keyed registry;
 * Dispose takes them out again, and static counters track allocated and used slots across every
 * instance for GetInfo. The Add* methods keep separate position, texcoord, color and index
 * counters that share the one vertex array, so rect helpers must be called in step to keep them
 * aligned. Draw uploads pending changes before drawing. InvalidateContext and Recontext let the
 * owner drop and later rebuild the GPU buffers. FNArraysList and FNArraysDict dispose or draw
 * groups of instances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using OpenTK;
using OpenTK.Graphics.ES20;

// FNArrays class
//  FNArrays is a standardized means of drawing a set of triangles (primitives), given lists of vertices, indices, tex coords, and colors;
//  Each vertex entry has the vertex x,y,u,v,r,g,b,a contiguous so that VBOs can be created out of them;
//  The owner of an FNArrays (such as an FNImgFont) is responsible for allocating these lists and filling them in;
//  FNArrays contains convenience functions for adding geometry specific to the UI package;
//  Using VBOs (vertex buffer objects), the data is downloaded to the video card, so that Draw only requires enabling attributes
//  and making the draw call, greatly reducing the overhead when drawing the same geometry repeatedly.

namespace IxlaRel.OpenGL.UI
{
	public class FNArrays: IDisposable
	{
		// public statics

		public static bool OpenArraysManager(string path = null)
		{
			// Repeated calls keep the existing registry, and the result is true on every path.
			if (arrays == null)
				arrays = new FNArraysDict();
			return true;
		}

		public static void CloseArraysManager()
		{
			if (arrays != null)
			{
				// Destroy disposes each entry, and each Dispose locks and removes itself again;
				// this works because a Monitor lock can be re-entered by the thread that holds it.
				lock (arrays)
				{
					arrays.Destroy();
				}
				arrays = null;
			}
		}

		/// <summary>
		/// Opens the registry first, since the constructor looks up ids in it, then registers the
		/// new object under its id.
		/// </summary>
		public static FNArrays Create(FNArraysShader shader, OpenTK.Graphics.ES20.BeginMode drawMode = BeginMode.Triangles, int allocInc = DefaultAllocationIncrement)
		{
			OpenArraysManager();
			FNArrays arr = new FNArrays(shader, drawMode, allocInc);
			if (arr != null)
			{
				lock (arrays)
				{
					arrays[arr.id] = arr;
				}
			}

			return arr;
		}

		/// <summary>
		/// Makes an empty replacement with the same shader, draw mode and growth step, and disposes
		/// the old one. With null it falls back to ColorShader, Triangles and the default
		/// increment.
		/// </summary>
		public static FNArrays Create(FNArrays arr)
		{
			FNArraysShader shader = FNShader.ColorShader;
			BeginMode drawMode = BeginMode.Triangles;
			int allocInc = DefaultAllocationIncrement;
			if (arr != null)
			{
				shader = arr.Shader;
				drawMode = arr.DrawMode;
				allocInc = arr.AllocationIncrement;
			}
			Destroy(arr);
			return Create(shader, drawMode, allocInc);
		}
		
		/// <summary>
		/// start and length count rects, not vertices, so this only fits geometry built four
		/// vertices and six indices per rect.
		/// </summary>
		public static FNArrays Copy(FNArrays arr, int start, int length)
		{
			FNArrays copy = Create(arr.Shader, arr.DrawMode, arr.AllocationIncrement);
			Copy(arr, ref copy, start, length);
			return copy;
		}

		protected static void Copy(FNArrays source, ref FNArrays dest, int start, int length)
		{
			// Example: start 2, length 3 gives vertStart 8, indStart 12, and copies 12 vertices
			// and 18 indices.
			int vertStart = start * 4;
			int indStart = start * 6;
			int vertLength = length * 4;
			int indLength = length * 6;

			dest.Alloc(vertLength, vertLength, vertLength, indLength);
			dest.numVertices = (uint) vertLength;
			dest.numTexCoords = (uint) vertLength;
			dest.numColors = (uint) vertLength;
			dest.numIndices = (uint) indLength;
			usedVertices += vertLength;
			usedTexCoords += vertLength;
			usedColors += vertLength;
			usedIndices += indLength;
			
			Array.Copy(source.buffer, vertStart, dest.buffer, 0, vertLength);
			Array.Copy(source.indices, indStart, dest.indices, 0, indLength);
			// Rebases the copied indices onto the new array: with vertStart 8, index 8 of the
			// first copied rect becomes 0.
			for (int i = 0; i < indLength; i++)
				dest.indices[i] -= (ushort) (vertStart);
		}

		/// <summary>
		/// Does nothing once the manager is closed, because CloseArraysManager has already disposed
		/// every registered object.
		/// </summary>
		public static void Destroy(FNArrays arr)
		{
			if (arrays != null && arr != null)
				arr.Dispose();
		}

		/// <summary>
		/// Reads the registry's Count, so the manager must be open when this is called.
		/// </summary>
		public static void GetInfo(out int allocVertices, out int allocIndices, out int numArrays,
									out int usedVertices, out int usedTexCoords, out int usedColors, out int usedIndices)
		{
			allocVertices = FNArrays.allocVertices;
			allocIndices = FNArrays.allocIndices;
			numArrays = arrays.Count;
			usedVertices = FNArrays.usedVertices;
			usedTexCoords = FNArrays.usedTexCoords;
			usedColors = FNArrays.usedColors;
			usedIndices = FNArrays.usedIndices;
		}

		/// <summary>
		/// Only flags every object as changed; the next Draw of each one uploads its data again.
		/// </summary>
		public static void Recontext()
		{
			lock (arrays)
			{
				foreach (FNArrays arr in arrays.Values)
					arr.changed = true;
			}
		}

		/// <summary>
		/// Deletes GPU buffers without touching CPU data or the changed flag, so the ids go back to
		/// 0 and nothing is uploaded again until changed is set, for example by Recontext.
		/// </summary>
		public static void InvalidateContext()
		{
			lock (arrays)
			{
				foreach (FNArrays arr in arrays.Values)
				{
					if (arr != null)
					{
						if (arr.arrayId != 0)
						{
							arr.DeleteBuffer(arr.arrayId);
							arr.arrayId = 0;
						}
						if (arr.indexId != 0)
						{
							arr.DeleteBuffer(arr.indexId);
							arr.indexId = 0;
						}
					}
				}
			}
		}

		public static void BeginTrace()
		{
		}

		public static void EndTrace()
		{
		}

		/// <summary>
		/// Tracing has no effect here: BeginTrace and EndTrace do nothing and this always reports
		/// false.
		/// </summary>
		public static bool IsTracing
		{
			get { return false; }
		}

		// protected

		protected FNArrays(FNArraysShader shader, OpenTK.Graphics.ES20.BeginMode drawMode = BeginMode.Triangles, int allocInc = DefaultAllocationIncrement)
		{
			// Interlocked makes the increment atomic, and the loop skips any id still in the
			// registry. The registry must already exist, which Create ensures.
			do
				id = Interlocked.Increment(ref idCounter);
			while (arrays.ContainsKey(id));
			
			this.shader = shader;
			this.drawMode = drawMode;
			this.allocInc = allocInc;
			Clear();
		}

		~FNArrays()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// private methods

		protected virtual void Dispose(bool disposing)
		{
			// DeleteBuffer returns 0 on every path, so both ids end up 0 even when the GL call
			// throws.
			arrayId = DeleteBuffer(arrayId);
			arrayId = 0;
			indexId = DeleteBuffer(indexId);
			indexId = 0;

			// Clear then takes this object's counts back out of the global totals. Once the
			// manager is closed there is no registry left to leave.
			if (arrays != null)
				lock (arrays)
					arrays.Remove(id);
			Clear();
		}

		/// <summary>
		/// Under .NET Framework this attribute lets the catch below also receive corrupted-state
		/// exceptions such as access violations from the driver, so they are logged rather than
		/// ending the process.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		private int DeleteBuffer(int bufferId)
		{
			if (bufferId != 0)
			{
				try
				{
					GL.DeleteBuffers(1, ref bufferId);
				}
				catch (Exception ex)
				{
					FNLogger.Error("FNArrays.DeleteBuffer EXCEPTION: {0}", ex.ToString());
				}
				finally
				{
					// Clears only the local copy; callers store the returned 0 into their own
					// field.
					bufferId = 0;
				}
			}
			return bufferId;
		}
		
		private void SetVboData()
		{
			// Nothing reaches the GPU unless data changed since the last upload. Each buffer is
			// created when its count becomes non-zero and deleted when it drops to zero.
			if (changed)
			{
				// update array data

				if (arrayId == 0 && numVertices > 0)
					GL.GenBuffers(1, out arrayId);
				else if (arrayId != 0 && numVertices == 0)
					arrayId = DeleteBuffer(arrayId);

				if (numVertices != 0)
				{
					GL.BindBuffer(BufferTarget.ArrayBuffer, arrayId);
					// The byte size is one FNVertex's marshalled size times numVertices, so unused
					// slots past the count are not uploaded.
					GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(Marshal.SizeOf(buffer[0]) * numVertices), buffer, BufferUsage.StaticDraw);
					GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
				}

				// update index data

				if (indexId == 0 && numIndices > 0)
					GL.GenBuffers(1, out indexId);
				else if (indexId != 0 && numIndices == 0)
					indexId = DeleteBuffer(indexId);

				if (numIndices != 0)
				{
					GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexId);
					GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(Marshal.SizeOf(indices[0]) * numIndices), indices, BufferUsage.StaticDraw);
					GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
				}
			}
			changed = false;
		}

		// FNArrays public methods

		// allocate all the arrays up front, if eg. it is known ahead of time how many vertices/indices will be needed

		public void Alloc(int numVertices, int numTexCoords, int numColors, int numIndices)
		{
			// Clear first takes the old array sizes out of the global totals. The new array is
			// left with all counts at zero.
			Clear();
			// Positions, texcoords and colors share one interleaved array, so it is sized for the
			// largest of the three requests.
			int n = Math.Max(Math.Max(numVertices, numTexCoords), numColors);
			this.buffer = new FNVertex[n];
			allocVertices += n;
			this.indices = new ushort[numIndices];
			allocIndices += numIndices;
		}

		public void AllocRects(int numRects, bool withTextures, bool withColors)
		{
			// Rect layout is four vertices and six indices each; the texcoord and color flags only
			// change that size when they add nothing beyond the four vertices.
			Alloc(numRects * 4, withTextures ? numRects * 4 : 0, withColors ? numRects * 4 : 0, numRects * 6);
		}

		public virtual void Clear()
		{
			// Subtracts this object's sizes and counts from the static totals before dropping the
			// arrays, so the totals stay equal to the sum over live objects.
			int n = buffer != null ? buffer.Length : 0;
			allocVertices -= n;
			allocIndices -= indices != null ? indices.Length : 0;
			usedVertices -= (int) numVertices;
			usedTexCoords -= (int) numTexCoords;
			usedColors -= (int) numColors;
			usedIndices -= (int) numIndices;
			buffer = null;
			indices = null;
			numVertices = 0;
			numTexCoords = 0;
			numColors = 0;
			numIndices = 0;
			// Setting changed here makes the next SetVboData delete the GPU buffers, since every
			// count is now zero.
			changed = true;
		}

		// append the contents of another arrays structure to this one

		public void Add(FNArrays append)
		{
			// New vertices go after the longest of the three counts. For example, with 8 vertices
			// here, an appended index of 2 becomes 10. An empty arrays has nothing to add.
			if (append.buffer == null)
				return;
			uint n = Math.Max(Math.Max(numVertices, numTexCoords), numColors);
			if (buffer == null)
				buffer = new FNVertex[append.buffer.Length];
			else
				Array.Resize(ref buffer, buffer.Length + append.buffer.Length);
			// The vertex array grows by the appended array's whole allocated length, not just its
			// used count, so the copy starting at slot n always fits.
			allocVertices += append.buffer.Length;
			Array.Copy(append.buffer, 0, buffer, n, append.buffer.Length);
			
			if (indices == null)
				indices = new ushort[append.indices.Length];
			else
				Array.Resize(ref indices, indices.Length + append.indices.Length);
			allocIndices += append.indices.Length;
			Array.Copy(append.indices, 0, indices, numIndices, append.indices.Length);
			// Only the newly appended indices are shifted; existing indices keep their values.
			for (uint i = numIndices; i < (numIndices + append.numIndices); i++)
				indices[i] += (ushort) n;

			numVertices += append.numVertices;
			numTexCoords += append.numTexCoords;
			numColors += append.numColors;
			numIndices += append.numIndices;

			usedVertices += (int) append.numVertices;
			usedTexCoords += (int) append.numTexCoords;
			usedColors += (int) append.numColors;
			usedIndices += (int) append.numIndices;
			changed = true;
		}

		// add elements to the list structures

		public uint AddVertex(float x, float y)
		{
			// The array starts at allocInc slots and grows by allocInc when this counter reaches
			// its length. With the default 64, the 65th vertex grows it to 128.
			if (buffer == null)
			{
				buffer = new FNVertex[allocInc];
				allocVertices += allocInc;
			} 
			else if (numVertices == buffer.Length)
			{
				Array.Resize(ref buffer, buffer.Length + allocInc);
				allocVertices += allocInc;
			}

			// Writes only the position fields of the slot; texcoord and color in the same slot
			// come from their own counters.
			buffer[numVertices].x = x;
			buffer[numVertices].y = y;
			++numVertices;
			++usedVertices;
			changed = true;
			return numVertices - 1;
		}
		
		public uint AddVertex(float x, float y, byte r, byte g, byte b, byte a)
		{
			// The color is added before the position; it lands in the same slot only if the color
			// and vertex counts were equal beforehand.
			AddColor(r, g, b, a);
			return AddVertex(x, y);
		}

		public uint AddVertex(float x, float y, Color color)
		{
			return AddVertex(x, y, color.R, color.G, color.B, color.A);
		}

		/// <summary>
		/// Corner order is (x1,y1), (x2,y1), (x2,y2), (x1,y2), and AddRectIndices and
		/// GetRectVertices both depend on it.
		/// </summary>
		public uint AddRectVertices(float x1, float y1, float x2, float y2)
		{
			uint el = AddVertex(x1, y1);
			AddVertex(x2, y1);
			AddVertex(x2, y2);
			AddVertex(x1, y2);
			return el;
		}
		
		public void GetRectVertices(int index, out float x1, out float y1, out float x2, out float y2)
		{
			if (index < 0 || index >= NumRects)
			{
				x1 = y1 = x2 = y2 = 0;
				return;
			}
			// Four vertices per rect. x2 comes from the second corner and y2 from the third,
			// matching the corner order of AddRectVertices.
			index *= 4;
			x1 = buffer[index+0].x;
			y1 = buffer[index+0].y;
			x2 = buffer[index+1].x;
			y2 = buffer[index+2].y;
		}

		public uint AddTexCoord(float x, float y)
		{
			if (buffer == null)
			{
				buffer = new FNVertex[allocInc];
				allocVertices += allocInc;
			} 
			else if (numTexCoords == buffer.Length)
			{
				Array.Resize(ref buffer, buffer.Length + allocInc);
				allocVertices += allocInc;
			}

			buffer[numTexCoords].s = x;
			buffer[numTexCoords].t = y;
			++numTexCoords;
			++usedTexCoords;
			changed = true;
			return numTexCoords - 1;
		}

		public uint AddRectTexCoords(float x1, float y1, float x2, float y2)
		{
			uint el = AddTexCoord(x1, y1);
			AddTexCoord(x2, y1);
			AddTexCoord(x2, y2);
			AddTexCoord(x1, y2);
			return el;
		}

		public uint AddColor(byte r, byte g, byte b, byte a)
		{
			if (buffer == null)
			{
				buffer = new FNVertex[allocInc];
				allocVertices += allocInc;
			} 
			else if (numColors == buffer.Length)
			{
				Array.Resize(ref buffer, buffer.Length + allocInc);
				allocVertices += allocInc;
			}

			// Bytes become 0 to 1 floats, e.g. 255 becomes 1.0 and 128 about 0.502.
			buffer[numColors].r = r / 255.0f;
			buffer[numColors].g = g / 255.0f;
			buffer[numColors].b = b / 255.0f;
			buffer[numColors].a = a / 255.0f;
			++numColors;
			++usedColors;
			changed = true;
			return numColors - 1;
		}
		
		public uint AddColor(Color color)
		{
			return AddColor(color.R, color.G, color.B, color.A);
		}

		public uint AddRectColors(byte r, byte g, byte b, byte a)
		{
			uint el = AddColor(r, g, b, a);
			AddColor(r, g, b, a);
			AddColor(r, g, b, a);
			AddColor(r, g, b, a);
			return el;
		}

		public uint AddRectColors(Color color)
		{
			return AddRectColors(color.R, color.G, color.B, color.A);
		}

		public uint AddRectColors(Color topColor, Color bottomColor)
		{
			// The first two corners lie on the y1 edge and the last two on the y2 edge, so the
			// colors blend between the two edges.
			uint el = AddColor(topColor.R, topColor.G, topColor.B, topColor.A);
			AddColor(topColor.R, topColor.G, topColor.B, topColor.A);
			AddColor(bottomColor.R, bottomColor.G, bottomColor.B, bottomColor.A);
			AddColor(bottomColor.R, bottomColor.G, bottomColor.B, bottomColor.A);
			return el;
		}

		/// <summary>
		/// Indices are stored as 16-bit values, matching the UnsignedShort type Draw uses, so only
		/// vertex numbers up to 65535 can be addressed.
		/// </summary>
		public uint AddIndex(uint el)
		{
			if (indices == null)
			{
				indices = new ushort[allocInc];
				allocIndices += allocInc;
			} 
			else if (numIndices == indices.Length)
			{
				Array.Resize(ref indices, indices.Length + allocInc);
				allocIndices += allocInc;
			}

			indices[numIndices] = (ushort) el;
			++numIndices;
			++usedIndices;
			changed = true;
			return numIndices - 1;
		}

		public uint AddRectIndices(uint el)
		{
			// Two triangles from the four corners: with el 4 the indices are 6,7,5 and 7,5,4.
			uint rect = AddIndex(el + 2);
			AddIndex(el + 3);
			AddIndex(el + 1);
			AddIndex(el + 3);
			AddIndex(el + 1);
			AddIndex(el);
			return rect;
		}

		public void AddRect(float vx1, float vy1, float vx2, float vy2,
							  float tx1, float ty1, float tx2, float ty2)
		{
			uint rect = AddRectVertices(vx1, vy1, vx2, vy2);
			AddRectTexCoords(tx1, ty1, tx2, ty2);
			AddRectIndices(rect);
		}
		
		public void AddRect(float vx1, float vy1, float vx2, float vy2,
							  float tx1, float ty1, float tx2, float ty2,
							  Color color)
		{
			// Colors are appended after the indices, which is harmless because indices use a
			// separate counter.
			AddRect(vx1, vy1, vx2, vy2, tx1, ty1, tx2, ty2);
			AddRectColors(color);
		}
		
		public void AddRect(float vx1, float vy1, float vx2, float vy2, Color color)
		{
			uint rect = AddRectVertices(vx1, vy1, vx2, vy2);
			AddRectColors(color);
			AddRectIndices(rect);
		}

		public void AddRect(float vx1, float vy1, float vx2, float vy2, Color topColor, Color bottomColor)
		{
			uint rect = AddRectVertices(vx1, vy1, vx2, vy2);
			AddRectColors(topColor, bottomColor);
			AddRectIndices(rect);
		}

		// modify existing vertices

		public void OffsetVertices(PointF offset)
		{
			for (int i = 0; i < numVertices; i++)
			{
				buffer[i].x += offset.X;
				buffer[i].y += offset.Y;
			}
			changed = true;
		}

		public void TranslateXTo(int value)
		{
			if (numVertices >= 1)
			{
				// Shifts every vertex so the first one lands on value: first x 10 and value 30
				// adds 20 to all.
				float x = value - buffer[0].x;
				for (int i = 0; i < numVertices; i++)
					buffer[i].x += x;
			}
			changed = true;
		}
		
		public void TranslateYTo(int value)
		{
			if (numVertices >= 1)
			{
				float y = value - buffer[0].y;
				for (int i = 0; i < numVertices; i++)
					buffer[i].y += y;
			}
			changed = true;
		}

		public void SetVertexColors(byte r, byte g, byte b, byte a, uint start = 0, uint length = 0)
		{
			// A start at or past the color count leaves colors unchanged.
			if (start < 0 || start >= numColors || length < 0)
				return;
			// length 0 means through the last color. With 8 colors, start 2 and length 0 recolor
			// slots 2 to 7; a longer length is cut at numColors.
			if (length == 0)
				length = numColors - start;

			float fr = r / 255.0f;
			float fg = g / 255.0f;
			float fb = b / 255.0f;
			float fa = a / 255.0f;
			for (uint i = start, end = Math.Min(start + length, numColors); i < end; i++)
			{
				buffer[i].r = fr;
				buffer[i].g = fg;
				buffer[i].b = fb;
				buffer[i].a = fa;
			}
			changed = true;
		}
		
		public void SetVertexColors(Color color, uint start = 0, uint length = 0)
		{
			SetVertexColors(color.R, color.G, color.B, color.A, start, length);
		}
		
		public void SetRectColors(byte r, byte g, byte b, byte a, uint start = 0, uint length = 0)
		{
			// Here start and length count rects of four colors. length 0 means every rect, and a
			// span past the last whole rect returns without changes.
			if (length == 0)
				length = numColors / 4;
			if (start + length > (numColors / 4))
				return;

			float fr = r / 255.0f;
			float fg = g / 255.0f;
			float fb = b / 255.0f;
			float fa = a / 255.0f;
			// Example: start 1 and length 2 recolor vertex slots 4 to 11.
			for (uint i = start * 4, end = (start + length) * 4; i < end; i += 4)
			{
				for (int j = 0; j < 4; j++)
				{
					buffer[i+j].r = fr;
					buffer[i+j].g = fg;
					buffer[i+j].b = fb;
					buffer[i+j].a = fa;
				}
			}
			changed = true;
		}

		public void SetRectColors(Color color, uint start = 0, uint length = 0)
		{
			SetRectColors(color.R, color.G, color.B, color.A, start, length);
		}

		// FNArrays public properties

		public uint NumVertices
		{
			get { return numVertices; }
		}

		public uint NumTexCoords
		{
			get { return numTexCoords; }
		}

		public uint NumColors
		{
			get { return numColors; }
		}

		public uint NumIndices
		{
			get { return numIndices; }
		}

		public uint NumRects
		{
			// Counts whole rects by six indices each, whatever the vertex count.
			get { return numIndices / 6; }
		}

		public FNArraysShader Shader
		{
			get { return shader; }
			set { shader = value; }
		}

		public OpenTK.Graphics.ES20.BeginMode DrawMode
		{
			get { return drawMode; }
			set { drawMode = value; }
		}
		
		public int AllocationIncrement
		{
			get { return allocInc; }
			set { allocInc = value; }
		}

		// drawing

		public virtual void Draw(OpenTK.Matrix4 modelViewMatrix)
		{
			try
			{
				// Uploads pending changes before drawing, so edits made since the last frame
				// appear in this draw.
				SetVboData();

				// give up if no drawing is needed
				if (numVertices == 0 && numTexCoords == 0 && numColors == 0)
					return;

				// set up shader
				shader.Bind();

				// set uniforms
				GL.UniformMatrix4(shader.ModelViewMatrixLoc, false, ref modelViewMatrix);
				// The sampler is pointed at texture unit 0 only when the shader has one.
				if (shader.TextureLoc != -1)
					GL.Uniform1(shader.TextureLoc, 0);

				// set up for vertex attributes
				if (numVertices != 0)
					GL.EnableVertexAttribArray(shader.VertexLoc);
				if (numTexCoords != 0 && shader.TexCoordLoc != -1)
					GL.EnableVertexAttribArray(shader.TexCoordLoc);
				if (numColors != 0)
					GL.EnableVertexAttribArray(shader.ColorLoc);

				// bind buffer to give attributes
				GL.BindBuffer(BufferTarget.ArrayBuffer, arrayId);
				// Stride is the size of one interleaved FNVertex, so each attribute advances one
				// whole vertex per element.
				int stride = Marshal.SizeOf(buffer[0]);

				// set vertex data
				if (numVertices != 0)
					GL.VertexAttribPointer(shader.VertexLoc, 2, VertexAttribPointerType.Float, false, stride, (IntPtr)0);
				// Texcoords start just past x and y, and colors just past s and t. The attribute
				// pointers rely on this field order in FNVertex.
				int offset = Marshal.SizeOf(buffer[0].x) + Marshal.SizeOf(buffer[0].y);

				// set texture coordinate data
				if (numTexCoords != 0 && shader.TexCoordLoc != -1)
					GL.VertexAttribPointer(shader.TexCoordLoc, 2, VertexAttribPointerType.Float, false, stride, (IntPtr)offset);
				offset += Marshal.SizeOf(buffer[0].s) + Marshal.SizeOf(buffer[0].t);

				// set vertex color data
				if (numColors != 0)
					GL.VertexAttribPointer(shader.ColorLoc, 4, VertexAttribPointerType.Float, false, stride, (IntPtr)offset);

				// With indices, the element buffer is bound only for the DrawElements call;
				// without indices, vertices are drawn in order.
				if (numIndices != 0)
				{
					// drawing using indices
					GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexId);
					GL.DrawElements(drawMode, (int)numIndices, DrawElementsType.UnsignedShort, (IntPtr)0);
					GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
				}
				else
				{
					GL.DrawArrays(drawMode, 0, (int)numVertices);
				}

				// clean up
				GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
				// Attributes are disabled even if they were not enabled above, so no attribute
				// state is left on for the next object.
				GL.DisableVertexAttribArray(shader.VertexLoc);
				if (shader.ColorLoc != -1)
					GL.DisableVertexAttribArray(shader.ColorLoc);
				if (shader.TexCoordLoc != -1)
					GL.DisableVertexAttribArray(shader.TexCoordLoc);
				shader.Unbind();
			}
			catch (Exception ex)
			{
				// Errors are logged rather than rethrown, so one failing object does not stop a
				// list from drawing the rest.
				FNLogger.Error("FNArrays.Draw EXCEPTION: {0}", ex.ToString());
			}
		}

		public void Dump(string text)
		{
			System.Console.WriteLine("FNArrays " + text);
			if (numVertices != 0)
			{
				System.Console.Write("   Vertices(" + numVertices.ToString() + "):");
				for (int i = 0; i < numVertices; i++)
					System.Console.Write("  " + buffer[i].x.ToString() + "," + buffer[i].y.ToString());
				System.Console.WriteLine();
			}
			if (numTexCoords != 0)
			{
				System.Console.Write("   TexCoords(" + numTexCoords.ToString() + "):");
				for (int i = 0; i < numTexCoords; i++)
					System.Console.Write("  " + buffer[i].s.ToString() + "," + buffer[i].t.ToString());
				System.Console.WriteLine();
			}
			if (numColors != 0)
			{
				System.Console.Write("   Colors(" + numColors.ToString() + "):");
				for (int i = 0; i < numColors; i++)
					System.Console.Write("  " + buffer[i].r.ToString() + "," + buffer[i].g.ToString() + "," + buffer[i].b.ToString() + "," + buffer[i].a.ToString());
				System.Console.WriteLine();
			}
			if (numIndices != 0)
			{
				System.Console.Write("   Indices(" + numIndices.ToString() + "):");
				for (int i = 0; i < numIndices; i++)
					System.Console.Write("  " + indices[i].ToString());
				System.Console.WriteLine();
			}
		}

		public override string ToString()
		{
			// Comma-separated in this order: id, vertex buffer, index buffer, shader id, draw
			// mode, then the four counts and changed.
			return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}", id, arrayId, indexId, shader.Id, drawMode, numIndices, numVertices, numTexCoords, numColors, changed);
		}

		// statics
		private static int idCounter = 0;
		public const int DefaultAllocationIncrement = 64;
		/// <summary>
		/// Registry of live objects by id; null while the manager is closed. Changes to it are made
		/// under a lock on this instance.
		/// </summary>
		protected static FNArraysDict arrays;
		/// <summary>
		/// Slot totals across all live objects, kept in step by Alloc, Clear, Add and the Add*
		/// methods, and read by GetInfo.
		/// </summary>
		protected static int allocVertices = 0;
		protected static int allocIndices = 0;
		protected static int usedVertices = 0;
		protected static int usedTexCoords = 0;
		protected static int usedColors = 0;
		protected static int usedIndices = 0;

		// members
		protected FNArraysShader shader;
		protected OpenTK.Graphics.ES20.BeginMode drawMode;
		protected int allocInc;
		/// <summary>
		/// Interleaved vertex data; each counter below gives how many slots hold valid data for its
		/// own part of FNVertex.
		/// </summary>
		protected FNVertex[] buffer;
		protected ushort[] indices;
		protected uint numVertices = 0;
		protected uint numTexCoords = 0;
		protected uint numColors = 0;
		protected uint numIndices = 0;
		/// <summary>
		/// OpenGL buffer names; 0 means no GPU buffer exists yet.
		/// </summary>
		protected int arrayId = 0;
		protected int indexId = 0;
		/// <summary>
		/// True when CPU data differs from what was last uploaded; SetVboData clears it.
		/// </summary>
		protected bool changed = true;
		protected int id;
	}
	
	// simple list of FNArrays
	public class FNArraysList: List<FNArrays>
	{
		/// <summary>
		/// Disposes every element, then empties the list.
		/// </summary>
		public void Destroy()
		{
			for (int i = 0; i < Count; i++)
				this[i].Dispose();
			Clear();
		}

		public virtual void Draw(OpenTK.Matrix4 modelViewMatrix)
		{
			foreach (FNArrays arr in this)
				arr.Draw(modelViewMatrix);
		}
	}
	
	// dictionary of FNArrays
	public class FNArraysDict: Dictionary<int, FNArrays>
	{
		public void Destroy()
		{
			// Takes a copy of the values first, because each Dispose may remove its own entry from
			// the registry, which would change the collection while it is being enumerated.
			FNArrays[] arrayValues = new FNArrays[Values.Count];
			Values.CopyTo(arrayValues, 0);
			for (int i = 0; i < arrayValues.Length; i++)
				arrayValues[i].Dispose();
			Clear();
		}

		/// <summary>
		/// Draws every entry in whatever order the dictionary enumerates them.
		/// </summary>
		public virtual void Draw(OpenTK.Matrix4 modelViewMatrix)
		{
			foreach (FNArrays arr in Values)
				arr.Draw(modelViewMatrix);
		}
	}
}
