/*
 * Text input that accepts only the digits 0-9 and exposes its text as an unsigned integer.
 */
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
public class FNUIntInput : FNTextInput
    {
    public FNUIntInput(FNCanvas canvas, string name, uint value = 0) :
        base(canvas, name, FNTextInputType.UnsignedInt, value.ToString())
        {
        }

    public override void HandleCharInput(FNCharInput input)
        {
        if (input.Chr >= '0' && input.Chr <= '9')
            base.HandleCharInput(input);
        // Input is marked handled even when it is rejected, so a non-digit goes no further.
        input.Handled = true;
        }

    public uint Value
        {
        // Text that fails to parse, such as empty text or a number above uint.MaxValue, reads as
        // 0.
        get { return uint.TryParse(Text, out uint value) ? value : 0; }
        set { Text = value.ToString(); }
        }
    }
}
