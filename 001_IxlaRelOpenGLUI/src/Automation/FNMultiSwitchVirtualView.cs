/*
 * Gives a multi-switch control an accessibility group backed by a RadioGroup whose children are
 * laid out horizontally.
 */
using Android.Content;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
    class FNMultiSwitchVirtualView : FNVirtualViewGroup
    {
        public FNMultiSwitchVirtualView(FNMultiSwitch control)
            : base(control, new RadioGroup(control.Canvas.Context))
        {
            ((RadioGroup)virtualView).Orientation = Orientation.Horizontal;
        }
    }
}
