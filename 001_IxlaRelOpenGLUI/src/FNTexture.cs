using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.UI
{
  /// <summary>
  /// Encapsulates OpenGL texture allocations.
  /// </summary>
  public class FNTexture
  {
    #region Public static methods

    /// <summary>
    /// Opens the dictionary used to keep track of textures.
    /// </summary>
    /// <param name="canvas">The canvas the texture is being created for.</param>
    public static void OpenTextureManager(FNCanvas canvas)
    {
      // Only the first call records the canvas; later calls with a different canvas keep the
      // original one until CloseTextureManager sets the dictionary back to null.
      if (textures == null)
      {
        FNTexture.canvas = canvas;
        textures = new Dictionary<string, FNTexture>();
      }
    }

    /// <summary>
    /// Closes the dictionary used to keep track of textures.
    /// </summary>
    public static void CloseTextureManager()
    {
      if (textures != null)
      {
        // GL objects are deleted before the dictionary is dropped, since after clearing there
        // would be no way to reach them.
        DeallocateAll();
        textures.Clear();
        textures = null;
      }
    }

    /// <summary>
    /// Loads or creates a texture with the given name.
    /// </summary>
    /// <param name="canvas">The canvas the texture is being loaded/created for.</param>
    /// <param name="name">The name of the texture.</param>
    public static FNTexture Load(FNCanvas canvas, string name = null)
    {
      OpenTextureManager(canvas);
      // An unnamed texture gets a fresh GUID name, so it is never shared with another caller.
      if (string.IsNullOrEmpty(name)) { name = Guid.NewGuid().ToString(); }

      FNTexture texture;
      lock (textures)
      {
        // A name already present returns the shared instance; each Load adds one reference that a
        // matching Unload must remove.
        if (textures.ContainsKey(name))
        {
          texture = textures[name];
        }
        else
        {
          texture = new FNTexture(name);
          textures[name] = texture;
        }
        texture.IncRefCount();
      }

      return texture;
    }

    /// <summary>
    /// Unloads the specified texture.
    /// </summary>
    public static void Unload(FNTexture texture)

    {
      // While paused only the reference is dropped, with no GL call; Resume then frees the
      // textures whose count reached zero.
      if (texture != null && textures != null)
      {
        lock (textures)
        {
          // DecRefCount stops at zero, so an extra Unload on a freed texture still frees and
          // removes it again without going negative.
          if (texture.DecRefCount() <= 0 && !paused)
          {
            texture.Free();
            textures.Remove(texture.Name);
          }
        }
      }
    }

    /// <summary>
    /// Deallocates and frees all textures in the dictionary.
    /// </summary>
    public static void DeallocateAll()
    {
      // DeallocateAll frees GL objects but leaves the entries in the dictionary, so names stay
      // resolvable and can be allocated again later.
      lock (textures)
      {
        foreach (KeyValuePair<string, FNTexture> item in textures)
        {
          item.Value.Free();
        }
      }
    }

    /// <summary>
    /// Pauses all opengl texture calls.
    /// This is done when losing focus on Android, i.e. the canvas is paused or a dialog window is active.
    /// </summary>
    public static void Pause()
    {
      paused = true;
    }

    /// <summary>
    /// Resumes all opengl texture calls.
    /// This is done when regaining focus on Android, i.e. the canvas is resumed or the dialog window is closed.
    /// </summary>
    public static void Resume()
    {
      if (paused)
      {
        paused = false;
        // unload any textures that have a refcount of 0 (may have happened while paused)
        if (textures != null)
        lock (textures)
        {
          // Candidates are gathered first because Unload removes entries from the dictionary,
          // which would break the enumeration if done inside the loop.
          List<FNTexture> temp = new List<FNTexture>();
          foreach (KeyValuePair<string, FNTexture> item in textures)
          {
            FNTexture texture = item.Value;
            if (texture.RefCount <= 0)
            {
              temp.Add(texture);
            }
          }
          foreach (FNTexture texture in temp)
          {
            // Safe to call under the held lock because C# locks are re-entrant on the same thread;
            // paused is already false here, so Unload proceeds.
            Unload(texture);
          }
        }
      }
    }

    /// <summary>
    /// Gets information about how many textures have allocations and the number of textures allocated.
    /// </summary>
    /// <param name="numTextures">Returns the number of textures that have allocations.</param>
    /// <param name="allocTextures">Returns the number of textures allocated.</param>
    public static void GetInfo(out int numTextures, out int allocTextures)
    {
      numTextures = FNTexture.numTextures;
      allocTextures = FNTexture.allocTextures;
    }

    /// <summary>
    /// The canvas the textures are created for.
    /// </summary>
    private static FNCanvas canvas;

    /// <summary>
    /// Dictionary of all textures being managed.
    /// </summary>
    private static Dictionary<string, FNTexture> textures;

    /// <summary>
    /// Indicates whether to not to issue any open texture calls.
    /// This is done when losing focus on Android, i.e. the canvas is paused or a dialog window is active.
    /// </summary>
    private static bool paused;
    #endregion

    #region FNTexture constructors and methods

    /// <summary>
    /// Creates an FNTexture
    /// </summary>
    /// <param name="name">The name of the texture.</param>
    private FNTexture(string name)
    {
      this.name = name;
    }

    /// <summary>
    /// Resets the properties of the texture.
    /// </summary>
    public void Reset()
    {
      id = 0;
      name = "";
      size = new Size(0, 0);
      loaded = false;
    }

    /// <summary>
    /// Allocates an OpenGL texture object.
    /// </summary>
    /// <param name="size">The size of the data that is to be loaded.</param>
    /// <param name="depth">The number of bytes per pixel,</param>
    /// <param name="zeroMemory">if true then set the texture to all zeros</param>
    /// <returns>true if the texture holds an OpenGL texture id.</returns>
    public bool Allocate(Size size, int depth, bool zeroMemory = false)
    {
      if (!paused)
      {
        // The dictionary doubles as the lock for GL allocation and the counters, so Load and
        // Configure users must not hold a different lock order.
        lock (textures)
        {
          // make sure we don't already have an id
          if (id == 0)
          {
            // make sure the canvas's context is current
            if (canvas != null && !canvas.IsCurrent)
            {
              canvas.MakeCurrent();
            }
            // get the maximum texture size
            if (maxTextureSize == 0)
            {
              // Queried once and cached; a value of zero means it has not been read yet.
              OpenTK.Graphics.ES20.GL.GetInteger(GetPName.MaxTextureSize, out maxTextureSize);
            }
            // ask opengl for a texture
            OpenTK.Graphics.ES20.GL.GenTextures(1, out id);
            if (id != 0)
            {
              numTextures++;
              // numTextures counts GL names; allocTextures, in bytes, is updated inside Configure.
              Configure(size, depth, zeroMemory);
            }
            else
            {
              FNLogger.Error("FNTexture.Allocate: failed to allocate texture for {0}", name);
            }
          }
        }
      }

      // Returns false while paused even for a new texture, since no GL call is made.
      return id != 0;
    }

    /// <summary>
    /// Frees an OpenGL texture object.
    /// </summary>
    public void Free()
    {
      lock (textures)
      {
        if (id != 0)
        {
          // make sure the canvas's context is current
          if (canvas != null && !canvas.IsCurrent)
          {
            canvas.MakeCurrent();
          }
          // free the opengl texture object
          OpenTK.Graphics.ES20.GL.DeleteTextures(1, ref id);
          numTextures--;
          // Uses the size and depth recorded by Configure, e.g. 256x128 at depth 4 subtracts
          // 131072 bytes.
          allocTextures -= size.Width * size.Height * depth;
          loaded = false;
          id = 0;
        }
      }
    }

    /// <summary>
    /// Configures a texture object.
    /// </summary>
    /// <param name="size">The size of the data that is to be loaded.</param>
    /// <param name="depth">The number of bytes per pixel,</param>
    /// <param name="zeroMemory">if true then set the texture to all zeros</param>
    private void Configure(Size size, int depth, bool zeroMemory = false)
    {
      if (!paused && id != 0)
      {
        // make sure the canvas's context is current
        if (canvas != null && !canvas.IsCurrent)
        {
          canvas.MakeCurrent();
        }
        // configure the texture; a texture freed before has had its bytes subtracted by Free
        this.size = size;
        this.depth = depth;
        allocTextures += this.size.Width * this.size.Height * this.depth;
        // set the opengl texture settings
        OpenTK.Graphics.ES20.GL.BindTexture(TextureTarget.Texture2D, id);
        // An alignment of 1 lets rows of 1- or 3-byte pixels with odd widths upload without
        // padding.
        OpenTK.Graphics.ES20.GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
        // textures for text don't require bilinear filtering
        if (depth == 1)
        {
          OpenTK.Graphics.ES20.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
          OpenTK.Graphics.ES20.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
        }
        else
        {
          OpenTK.Graphics.ES20.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
          OpenTK.Graphics.ES20.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
        }
        OpenTK.Graphics.ES20.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
        OpenTK.Graphics.ES20.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
        // set the internal and pixel formats
        internalFormat = depth == 4 ? PixelInternalFormat.Rgba : (depth == 3 ? PixelInternalFormat.Rgb : PixelInternalFormat.Alpha);
        // Depth 4 follows DefaultPixelFormat; any depth other than 3 or 4 is treated as
        // single-channel alpha.
        pixelFormat = depth == 4 ? defaultPixelFormat : (depth == 3) ? PixelFormat.Rgb : PixelFormat.Alpha;
        // zero out the memory if requested
        IntPtr zeros = IntPtr.Zero;
        if (zeroMemory)
        {
          try
          {
            // Always sized for 4 bytes per pixel, enough for every depth this method supports.
            int count = size.Width * size.Height * 4;
            zeros = System.Runtime.InteropServices.Marshal.AllocHGlobal(count);
            FNUtils.ZeroMemory(zeros, count);
          }
          catch
          {
            // On failure the buffer is released and TexImage2D receives IntPtr.Zero, which
            // allocates storage with undefined contents.
            if (IntPtr.Zero != zeros)
            {
              System.Runtime.InteropServices.Marshal.FreeHGlobal(zeros);
              zeros = IntPtr.Zero;
            }
          }
        }
        // allocate the texture
        OpenTK.Graphics.ES20.GL.TexImage2D(TextureTarget.Texture2D, 0, internalFormat, size.Width, size.Height, 0, pixelFormat, PixelType.UnsignedByte, zeros);
        if (IntPtr.Zero != zeros)
        {
          System.Runtime.InteropServices.Marshal.FreeHGlobal(zeros);
        }
        OpenTK.Graphics.ES20.GL.BindTexture(TextureTarget.Texture2D, 0);
      }
    }

    /// <summary>
    /// Loads image data into the specified texture.
    /// </summary>
    /// <param name="data">A pointer to the image data.</param>
    /// <param name="size">The size of the image data.</param>
    /// <param name="reload">if true then load the data even if the texture is already loaded</param>
    /// <returns>true if successful</returns>
    public bool LoadData(IntPtr data, Size size, bool reload)
    {
      if (!paused)
      {
        // if the texture has already been loaded, no need to load it again
        if (reload || !loaded)
        {
          // make sure the pointer is valid
          if (data != IntPtr.Zero)
          {
            // make sure the canvas's context is current
            if (canvas != null && !canvas.IsCurrent)
            {
              canvas.MakeCurrent();
            }
            // load the texture data
            OpenTK.Graphics.ES20.GL.BindTexture(TextureTarget.Texture2D, id);
            // Size is the data size, not the texture size, and the upload starts at the origin; it
            // must fit inside what Allocate configured.
            OpenTK.Graphics.ES20.GL.TexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, size.Width, size.Height, PixelFormat, PixelType.UnsignedByte, data);
            OpenTK.Graphics.ES20.GL.BindTexture(TextureTarget.Texture2D, 0);
            loaded = true;
          }
        }
      }

      // Also returns the previous state when paused or when data is null.
      return loaded;
    }

    /// <summary>
    /// Loads image data into a region of the texture.
    /// </summary>
    /// <param name="data">A pointer to the image data.</param>
    /// <param name="x">The left of the region.</param>
    /// <param name="y">The top of the region.</param>
    /// <param name="width">The width of the region.</param>
    /// <param name="height">The height of the region.</param>
    /// <returns>true if the texture is loaded</returns>
    public bool LoadData(IntPtr data, int x, int y, int width, int height)
    {
      if (!paused)
      {
        // make sure the pointer is valid
        if (data != IntPtr.Zero)
        {
          // make sure the canvas's context is current
          if (canvas != null && !canvas.IsCurrent)
          {
            canvas.MakeCurrent();
          }
          // load the texture data
          OpenTK.Graphics.ES20.GL.BindTexture(TextureTarget.Texture2D, id);
          OpenTK.Graphics.ES20.GL.TexSubImage2D(TextureTarget.Texture2D, 0, x, y, width, height, PixelFormat, PixelType.UnsignedByte, data);
          OpenTK.Graphics.ES20.GL.BindTexture(TextureTarget.Texture2D, 0);
          loaded = true;
        }
      }

      return loaded;
    }

    #region Properties

    /// <summary>
    /// Gets or sets the id assigned to this OpenGL texture.
    /// </summary>
    public uint Id
    {
      get { return id; }
      set { id = value; }
    }

    /// <summary>
    /// Gets the name of the texture.
    /// </summary>
    public string Name
    {
      get { return name; }
    }

    /// <summary>
    /// Gets the size of the texture.
    /// </summary>
    public Size Size
    {
      get { return size; }
    }

    /// <summary>
    /// Gets the pixel format, which depends on whether there is an alpha channel (one or four byte values).
    /// </summary>
    public OpenTK.Graphics.ES20.PixelFormat PixelFormat
    {
      get { return pixelFormat; }
    }

    /// <summary>
    /// Gets or sets the default pixel format for textures with an alpha channel.
    /// </summary>
    public OpenTK.Graphics.ES20.PixelFormat DefaultPixelFormat
    {
      get { return defaultPixelFormat; }
      set
      {
        if (value != defaultPixelFormat)
        {
          defaultPixelFormat = value;
          // Changing the format on an allocated texture reallocates it with zeroed memory, so any
          // loaded image data is lost and must be reloaded.
          if (id != 0)
          {
            Free();
            Allocate(size, depth, true);
          }
        }
      }
    }

    /// <summary>
    /// Gets the internal pixel format, which depends on whether there is an alpha channel (one or four byte values).
    /// </summary>
    public PixelInternalFormat InternalFormat
    {
      get { return internalFormat; }
    }

    /// <summary>
    /// Gets whether this texture holds an OpenGL texture object allocation.
    /// </summary>
    public bool Allocated
    {
      get { return id != 0; }
    }

    /// <summary>
    /// Gets or sets whether this texture loaded with data.
    /// </summary>
    public bool Loaded
    {
      get { return loaded; }
      set { loaded = value; }
    }
    #endregion

    /// <summary>
    /// Incremements the reference count.
    /// </summary>
    /// <returns>The new reference count.</returns>
    public int IncRefCount()
    {
      return ++referenceCount;
    }

    /// <summary>
    /// Decremements the reference count.
    /// </summary>
    /// <returns>The new reference count.</returns>
    public int DecRefCount()
    {
      // Clamped at zero so unbalanced Unload calls cannot make the count negative.
      if (referenceCount > 0)
      {
        referenceCount--;
      }
      return referenceCount;
    }

    /// <summary>
    /// Gets how many times this image has been reference.
    /// </summary>
    public int RefCount
    {
      get { return referenceCount; }
    }

    /// <summary>
    /// Formats the texture as a string.
    /// </summary>
    /// <returns>A description of the texture.</returns>
    public override string ToString()
    {
      return string.Format("[FNTexture: Name={0}, id={1}, Size={2}, RefCount={3}]", Name, id, Size, RefCount);
    }

    #endregion

    #region Static properties and public methods

    /// <summary>
    /// Gets the maximum texture size supported on this device.
    /// </summary>
    public static int MaxTextureSize
    {
      get
      {
        if (maxTextureSize == 0)
        {
          OpenTK.Graphics.ES20.GL.GetInteger(GetPName.MaxTextureSize, out maxTextureSize);
        }
        return maxTextureSize;
      }
    }
    static int maxTextureSize = 0;

    /// <summary>
    /// Determines if the given texture is valid.
    /// </summary>
    /// <param name="texture">An FNTexture</param>
    /// <returns>true if valid</returns>
    public static bool IsValid(FNTexture texture)
    {
      return texture != null && texture.id != 0;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Keeps track of how many OpenGL texture names have been allocated.
    /// </summary>
    protected static int numTextures;

    /// <summary>
    /// Keeps track of how many bytes of memory are currently allocated for textures.
    /// </summary>
    protected static int allocTextures;
    #endregion

    #region Variables

    /// <summary>
    /// The associated OpenGL id for this texture.
    /// </summary>
    private uint id;

    /// <summary>
    /// The name of the texture.
    /// </summary>
    private string name = "";

    /// <summary>
    /// The size of the texture.
    /// </summary>
    private Size size = Size.Empty;

    /// <summary>
    /// The bit-depth of the texture.
    /// </summary>
    private int depth;

    /// <summary>
    /// The pixel format to use for textures with an alpha channel.
    /// </summary>
    private OpenTK.Graphics.ES20.PixelFormat defaultPixelFormat = OpenTK.Graphics.ES20.PixelFormat.Rgba;

    /// <summary>
    /// The internal pixel format to use (depends on whether there is an alpha channel).
    /// </summary>
    private PixelInternalFormat internalFormat;

    /// <summary>
    /// The pixel format to use (depends on whether there is an alpha channel).
    /// </summary>
    private OpenTK.Graphics.ES20.PixelFormat pixelFormat;

    /// <summary>
    /// Whether this texture has been loaded with data.
    /// </summary>
    private bool loaded;

    /// <summary>
    /// The number times this texture has been referencd.
    /// </summary>
    private int referenceCount;
    #endregion
  }
}
