using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// List of scalers for the points in a polygon.  This is 0 based, but uses the last entry if you
    /// ask for an index larger than the size of list.
    /// </summary>
    public class FNPolyWeightList : List<float>
    {
        public new float this[int index]
        {
            get
            {
                // Empty yields a neutral weight of 1; indices clamp both ways, so with three
                // entries 7 reads the third.
                if (Count == 0) return 1.0f;
                if (index < 0) return base[0];
                if (index >= Count) return base[Count - 1];
                return base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        public bool IsOne
        {
            // True for exactly one entry, whatever its value.
            get { return (Count == 1); }
        }
    }
}
