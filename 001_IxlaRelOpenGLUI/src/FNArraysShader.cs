#if __ANDROID__
using Android.Content;
using Android.Opengl;
using Android.Views;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using Javax.Microedition.Khronos.Opengles;
using Java.Nio;
using Java.Lang;
using Android.Util;
using Android.Graphics;
using System.Drawing;
using OpenTKGL = OpenTK.Graphics.ES20.GL;
#elif __IOS__
using Foundation;
using UIKit;
using OpenTK;
using OpenTK.Platform.iPhoneOS;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using ObjCRuntime;
using CoreAnimation;
using CoreGraphics;
using System.IO;
using System.Runtime.ExceptionServices;
using OpenTKGL = OpenTK.Graphics.ES20.GL;
#elif WINDOWS_UWP
using Windows.UI.Xaml.Controls;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using System.Drawing;
using OpenTKGL = OpenTK.Graphics.ES20.GL;
#endif

namespace IxlaRel.OpenGL.UI
{
    public class FNArraysShader : FNShader
    {
        protected int vertexLoc;
        protected int texCoordLoc;
        protected int textureLoc;
        protected int colorLoc;

        public FNArraysShader(string vertexSource, string fragmentSource) : base(vertexSource, fragmentSource)
        {
        }

        protected override void Create(string vertexSource = null, string fragmentSource = null)
        {
            // create the shaders
            base.Create(vertexSource, fragmentSource);

            // get the program parameter locations
            if (programId != 0)
            {
                textureLoc = OpenTKGL.GetUniformLocation(programId, "texture");
                vertexLoc = OpenTKGL.GetAttribLocation(programId, "vertex");
                texCoordLoc = OpenTKGL.GetAttribLocation(programId, "texCoord");
                colorLoc = OpenTKGL.GetAttribLocation(programId, "color");
            }
        }

        public int VertexLoc
        {
            get { return vertexLoc; }
        }

        public int TexCoordLoc
        {
            get { return texCoordLoc; }
        }

        public int TextureLoc
        {
            get { return textureLoc; }
        }

        public int ColorLoc
        {
            get { return colorLoc; }
        }
    }
}
