using System.Collections.Generic;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// List of colors for the points in a polygon.  This is 0 based, but uses the last entry if you
    /// ask for an index larger than the size of list.
    /// </summary>
    public class FNPolyColorList : List<Color>
    {
        public new Color this[int index]
        {
            get {
                // Empty yields Color.Empty; indices clamp both ways, so with two entries -1 reads
                // the first and 5 the second.
                if (Count == 0) return Color.Empty;
                if (index < 0) return base[0];
                if (index >= Count) return base[Count - 1];
                return base[index];
            }
            set {
                // Writes are not clamped; an index outside 0..Count-1 throws.
                base[index] = value;
            }
        }
    }
}
