using System;

#if __ANDROID__
using Android.Content;
using Android.Views;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using Java.Lang;
using System.Drawing;
using Java.Nio;
using System.Runtime.ExceptionServices;
using OpenTKGL = OpenTK.Graphics.ES20.GL;
#elif __IOS__
using Foundation;
using UIKit;
using OpenTK;
using OpenTK.Platform.iPhoneOS;
using OpenTK.Graphics.ES20;
using ObjCRuntime;
using CoreAnimation;
using CoreGraphics;
using GLKit;
using System.Drawing;
using System.Runtime.ExceptionServices;
using OpenTKGL = OpenTK.Graphics.ES20.GL;
#elif WINDOWS_UWP
using System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using System.Drawing;
using Windows.Graphics.Display;
using Windows.UI.Xaml.Media;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using OpenTKGL = OpenTK.Graphics.ES20.GL;
#endif

namespace IxlaRel.OpenGL.UI
{
    public class FNShader
    {
        protected static FNArraysShader colorShader = null;
        protected static FNArraysShader imageShader = null;
        protected static FNArraysShader textShader = null;

        protected static bool paused = false;

        protected int programId;
        protected int projectionMatrixLoc;
        protected int modelViewMatrixLoc;
        protected string vertexSource;
        protected string fragmentSource;

        public FNShader(string vertexSource, string fragmentSource)
        {
            this.vertexSource = vertexSource;
            this.fragmentSource = fragmentSource;
            if (!paused)
            {
                Create();
            }
        }

        protected virtual void Create(string vertexSource = null, string fragmentSource = null)
        {
            // load new shader source if requested
            if (!string.IsNullOrEmpty(vertexSource))
            {
                this.vertexSource = vertexSource;
            }
            if (!string.IsNullOrEmpty(fragmentSource))
            {
                this.fragmentSource = fragmentSource;
            }

            // compile the vertex and fragment shaders
            var vertexShader = LoadShader(this.vertexSource, ShaderType.VertexShader);
            var fragmentShader = LoadShader(this.fragmentSource, ShaderType.FragmentShader);

            // load the two shaders into the shader program and make sure it linked correctly
            if ((vertexShader != 0) && (fragmentShader != 0))
            {
                programId = OpenTKGL.CreateProgram();
                if (programId != 0)
                {
                    OpenTKGL.AttachShader(programId, vertexShader);
                    OpenTKGL.AttachShader(programId, fragmentShader);
                    OpenTKGL.LinkProgram(programId);
                    int linked;
                    OpenTKGL.GetProgram(programId, ProgramParameter.LinkStatus, out linked);
                    if (linked != sbyte.Parse("1"))
                    {
                        var error = OpenTKGL.GetProgramInfoLog(programId);
                        System.Console.WriteLine("Error linking program: " + error);
                        OpenTKGL.DeleteProgram(programId);
                        programId = 0;
                    }
                }
            }

            // release the shader source
            if (vertexShader != 0)
            {
                OpenTKGL.DeleteShader(vertexShader);
            }
            if (fragmentShader != 0)
            {
                OpenTKGL.DeleteShader(fragmentShader);
            }

            // get the program parameter locations
            if (programId != 0)
            {
                projectionMatrixLoc = OpenTKGL.GetUniformLocation(programId, "projectionMatrix");
                modelViewMatrixLoc = OpenTKGL.GetUniformLocation(programId, "modelViewMatrix");
            }
        }

        public int Id
        {
            get { return programId; }
        }

        public int ProjectionMatrixLoc
        {
            get { return projectionMatrixLoc; }
        }

        public int ModelViewMatrixLoc
        {
            get { return modelViewMatrixLoc; }
        }

        public void Bind()
        {
            if (programId == 0)
            {
                Create();
            }
            OpenTKGL.UseProgram(programId);
        }

        public void Unbind()
        {
            OpenTKGL.UseProgram(0);
        }

        [HandleProcessCorruptedStateExceptions]
        protected int LoadShader(string source, ShaderType type)
        {
            int shader = 0;
            try
            {
                // create the shader and load the source
                shader = OpenTKGL.CreateShader(type);
                OpenTKGL.ShaderSource(shader, source);

                // compile the shader
                OpenTKGL.CompileShader(shader);

                // make sure it compiled correctly
                int compiled = 0;
                OpenTKGL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
                if (compiled != sbyte.Parse("1"))
                {
                    var error = OpenTKGL.GetShaderInfoLog(shader);
                    System.Console.WriteLine("Error compiling shader: " + error);
                    OpenTKGL.DeleteShader(shader);
                    shader = 0;
                }
            }
            catch (System.Exception ex)
            {
                FNLogger.Error("FNShader.LoadShader - EXCEPTION: {0}", ex.ToString());
            }
            return shader;
        }

        public static void Pause()
        {
            paused = true;
        }

        public static void Resume()
        {
            if (paused)
            {
                paused = false;

                // recreate the shaders if they exist
                if ((colorShader != null) && (colorShader.Id == 0))
                {
                    colorShader.Create(FNRes.Files.ColorVertexShader, FNRes.Files.ColorFragmentShader);
                    if (colorShader.Id == 0)
                    {
                        colorShader.Create(FNRes.Files.ColorVertexShaderNP, FNRes.Files.ColorFragmentShaderNP);
                    }
                }
                if ((imageShader != null) && (imageShader.Id == 0))
                {
                    imageShader.Create(FNRes.Files.ImageVertexShader, FNRes.Files.ImageFragmentShader);
                    if (imageShader.Id == 0)
                    {
                        imageShader.Create(FNRes.Files.ImageVertexShaderNP, FNRes.Files.ImageFragmentShaderNP);
                    }
                }
                if ((textShader != null) && (textShader.Id == 0))
                {
                    textShader.Create(FNRes.Files.TextVertexShader, FNRes.Files.TextFragmentShader);
                    if (textShader.Id == 0)
                    {
                        textShader.Create(FNRes.Files.TextVertexShaderNP, FNRes.Files.TextFragmentShaderNP);
                    }
                }
            }
        }

        public static void InvalidateContext(FNCanvas canvas)
        {
            // make sure the canvas has a current context
            if ((canvas != null) && !canvas.IsCurrent)
            {
                canvas.MakeCurrent();
            }

            // delete all our GL stuff
            var shaders = new FNShader[] { colorShader, imageShader, textShader };
            foreach (var shader in shaders)
            {
                if ((shader != null) && (shader.programId != 0))
                {
                    OpenTKGL.DeleteProgram(shader.programId);
                    shader.programId = 0;
                }
            }
        }

        public static FNArraysShader ColorShader
        {
            get
            {
                if (colorShader == null)
                {
                    colorShader = new FNArraysShader(FNRes.Files.ColorVertexShader, FNRes.Files.ColorFragmentShader);
                    if (colorShader.Id == 0)
                    {
                        colorShader = new FNArraysShader(FNRes.Files.ColorVertexShaderNP, FNRes.Files.ColorFragmentShaderNP);
                    }
                }
                return colorShader;
            }
        }

        public static FNArraysShader ImageShader
        {
            get
            {
                if (imageShader == null)
                {
                    imageShader = new FNArraysShader(FNRes.Files.ImageVertexShader, FNRes.Files.ImageFragmentShader);
                    if (imageShader.Id == 0)
                    {
                        imageShader = new FNArraysShader(FNRes.Files.ImageVertexShaderNP, FNRes.Files.ImageFragmentShaderNP);
                    }
                }
                return imageShader;
            }
        }

        public static FNArraysShader TextShader
        {
            get
            {
                if (textShader == null)
                {
                    textShader = new FNArraysShader(FNRes.Files.TextVertexShader, FNRes.Files.TextFragmentShader);
                    if (textShader.Id == 0)
                    {
                        textShader = new FNArraysShader(FNRes.Files.TextVertexShaderNP, FNRes.Files.TextFragmentShaderNP);
                    }
                }
                return textShader;
            }
        }

        public static Version ShaderVersion
        {
            get
            {
                var version = new Version();
                var versions = OpenTKGL.GetString(StringName.ShadingLanguageVersion).Split(' ');
                foreach (var v in versions)
                {
                    try
                    {
                        version = new Version(v);
                    }
                    catch
                    {
                        continue;
                    }
                    break;
                }
                return version;
            }
        }

        public static void SetProjectionMatrix(Matrix4 projectionMatrix)
        {
            if (colorShader != null)
            {
                colorShader.Bind();
                OpenTKGL.UniformMatrix4(colorShader.ProjectionMatrixLoc, false, ref projectionMatrix);
            }
            if (imageShader != null)
            {
                imageShader.Bind();
                OpenTKGL.UniformMatrix4(imageShader.ProjectionMatrixLoc, false, ref projectionMatrix);
            }
            if (textShader != null)
            {
                textShader.Bind();
                OpenTKGL.UniformMatrix4(textShader.ProjectionMatrixLoc, false, ref projectionMatrix);
            }
        }
    }
}
