/*
 * Forwards key events from an Android view to an FNTextInput. Down, up and multiple actions each
 * go to the matching handler, and the handler's result says whether the event was consumed.
 * Without a text input, or for any other action, it returns false.
 */
using System;

using Android.Views;

namespace IxlaRel.OpenGL.UI.Controls
{
public class OnKeyListener : Java.Lang.Object, View.IOnKeyListener
    {
    public OnKeyListener(FNTextInput ti)
        {
        this.ti = ti;
        }

    public bool OnKey(View v, Keycode keyCode, KeyEvent e)
        {
        FNAndroidUtils.LogDebug(false, "OnKeyListener", "OnKey " + keyCode.ToString() + " " + e?.ToString());
        bool result = false;
        if (ti != null)
            {
            switch (e.Action)
                {
                case KeyEventActions.Multiple:
                    result = ti.OnKeyMultiple(e);
                    break;

                case KeyEventActions.Up:
                    result = ti.OnKeyUp(keyCode, e);
                    break;

                case KeyEventActions.Down:
                    result = ti.OnKeyDown(keyCode, e);
                    break;
                }
            }

        return result;
        }

    FNTextInput ti;
    }
}
