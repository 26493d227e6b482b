/*
 * Mutable holder for input-method bookkeeping: the extracted text and its request, batch-edit
 * nesting depth, change flags, and the changed range with its delta, all starting at zero or
 * false.
 */
using Android.Views.InputMethods;

namespace IxlaRel.OpenGL.UI.Controls
{
public class InputMethodState
    {
    public InputMethodState()
        {
        }

    public ExtractedText ExtractedText = new ExtractedText();
    public ExtractedTextRequest ExtractedTextRequest;

    public int BatchEditNesting = 0;
    public bool CursorChanged = false;
    public bool SelectionModeChanged = false;
    public bool ContentChanged = false;

    public int ChangedStart = 0;
    public int ChangedEnd = 0;
    public int ChangedDelta = 0;
    }
}
