/*
 * Relays Android text-change and span-change callbacks from an editable buffer to the owning
 * FNTextInput, and logs each one. Before a change it strips suggestion spans that overlap the
 * range about to be replaced. On a change it hands the edit to HandleTextChanged. Each span add,
 * change or removal goes to SpanChange, with -1 filling whichever range doesn't exist;
 * AfterTextChanged only logs.
 */
using System;
using Android.Text;

namespace IxlaRel.OpenGL.UI.Controls
{
public class ChangeWatcher : Java.Lang.Object, ITextWatcher, ISpanWatcher
    {
    public ChangeWatcher(FNTextInput ti)
        {
        this.ti = ti;
        }

    private static void PrintSpans(ISpannable sp)
        {
        // Lists every span over the whole buffer; it is used only for debug logging after span
        // callbacks.
        foreach (Java.Lang.Object o in sp.GetSpans(0, sp.Length(), Java.Lang.Class.FromType(typeof(Java.Lang.Object))))
                FNAndroidUtils.LogDebug(false, "ChangeWatcher", "Span: " + o.ToString());
        }

    public void BeforeTextChanged(Java.Lang.ICharSequence buffer, int start, int before, int after)
        {
        FNAndroidUtils.LogDebug(false, "ChangeWatcher", "BeforeTextChanged " + FNAndroidUtils.DumpCharSeq(buffer) + " " + start.ToString() + " " + before.ToString() + " " + after.ToString());
        // The replaced range is [start, start + before); for example, start 4 and before 3 clears
        // SuggestionSpans touching 4..7.
        ti.RemoveIntersectingSpans(start, start + before, typeof(Android.Text.Style.SuggestionSpan));
        }
        
    public void OnTextChanged(Java.Lang.ICharSequence buffer, int start, int before, int after)
        {
        FNAndroidUtils.LogDebug(false, "ChangeWatcher", "OnTextChanged " + FNAndroidUtils.DumpCharSeq(buffer) + " " + start.ToString() + " " + before.ToString() + " " + after.ToString());
        ti.HandleTextChanged(buffer, start, before, after);
        }

    public void AfterTextChanged(IEditable buffer)
        {
        FNAndroidUtils.LogDebug(false, "ChangeWatcher", "AfterTextChanged " + FNAndroidUtils.DumpCharSeq(buffer) + " " + ti.EditableText?.ToString());
        }
        
    public void OnSpanChanged(ISpannable buf, Java.Lang.Object what, int s, int e, int st, int en)
        {
        FNAndroidUtils.LogDebug(false, "ChangeWatcher", "OnSpanChanged");
        // Android gives old start, old end, new start, new end, but SpanChange receives old start,
        // new start, old end, new end. The -1 placeholders in the add and remove callbacks follow
        // that order.
        ti.SpanChange(buf, what, s, st, e, en);
        PrintSpans(buf);
        }

    public void OnSpanAdded(ISpannable buf, Java.Lang.Object what, int s, int e)
        {
        FNAndroidUtils.LogDebug(false, "ChangeWatcher", "OnSpanAdded");
        // An added span has no old range, so old start and old end are -1.
        ti.SpanChange(buf, what, -1, s, -1, e);
        PrintSpans(buf);
        }

    public void OnSpanRemoved(ISpannable buf, Java.Lang.Object what, int s, int e)
        {
        FNAndroidUtils.LogDebug(false, "ChangeWatcher", "OnSpanRemoved");
        // A removed span has no new range, so new start and new end are -1.
        ti.SpanChange(buf, what, s, -1, e, -1);
        PrintSpans(buf);
        }

    FNTextInput ti;
    }
}
