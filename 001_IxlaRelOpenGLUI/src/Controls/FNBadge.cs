/*
 * Label drawn on the badge image with centred small text that sizes itself on refresh. Its width
 * is the text width plus DefaultPadding, but never narrower than the badge image. Its height is
 * fixed to the image's width, so short text gives a badge as tall as it is wide.
 */
using System.Drawing;

using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
public class FNBadge : FNLabel
    {
    public static int DefaultPadding = FNCanvas.Scale(16);
    public static Color DefaultTextColor = Color.White;

    public FNBadge(FNCanvas canvas, string name, string text) :
        base(canvas, name, text)
        {
        BackgroundImage = FNRes.Image.Badge;
        BackgroundImageControl.Insets = new FNRectangleInsets(BackgroundImage.Size);
        Font = canvas.GetFont(FNFont.DefaultSmallFontSize, true, false, false, true);
        Alignment = FNTextAlignment.MiddleCenter;
        TextColor = DefaultTextColor;
        }

    public override void Refresh(bool force = false)
        {
        if (needsRefresh || force)
            {
            if (parms != null)
                {
                // Empty text is measured as "0" so an empty badge still gets its minimum size.
                Size s = Font.StringSize(Text.Length > 0 ? Text : "0");
                int width = s.Width + DefaultPadding;
                if (width < FNRes.Image.Badge.Width)
                    width = FNRes.Image.Badge.Width;
                Size = new Size(width, FNRes.Image.Badge.Width);
                base.Refresh(force);
                }
            }
        }
    }
}
