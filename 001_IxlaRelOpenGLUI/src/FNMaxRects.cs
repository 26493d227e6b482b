using System.Drawing;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

 
/* MaxRects
 * Use: Pass in width and height of an item to Insert(). 
 *      Returns Rectangle in same bin, just like MaxRects
 */

namespace IxlaRel.OpenGL.UI
{
	public class FNMaxRects
	{
    	// Row of images..sort of a column, really.  Returns a rect of an image space.
    	class Row
    	{
        	public Size MaxSize;  // maximum size that row can contain
        	public Rectangle Frame = Rectangle.Empty;  // where current rect is now

			public Row(Size maxSize) { MaxSize = maxSize; }
			
        	public void Add(Rectangle rect)
        	{
            	Frame = Frame.Width == 0 ? rect : Rectangle.Union(Frame, rect);
        	}
        	/// <summary>
        	/// Strict comparisons, so an item exactly as wide as the remaining space does not fit.
        	/// </summary>
        	public bool HasRoomFor(int width, int height)
        	{
            	// Height is checked against the row's limit, not its current height, so a taller
            	// item can make the row taller.
            	return width < MaxSize.Width - Frame.Width && height < MaxSize.Height;
        	}
    	}
 
		class Rows: List<Row> {}

	    // we get a block (say a large square on a texture).  We figure out
	    // how to cram rects into that block, then return the rect coordinates.
		public FNMaxRects(int width, int height)
		{
		    Size = new Size(width, height);
		    block = new Rectangle(0, 0, width, height);
		}

	    // width and height of block of texture we can start packing in to.
	    public Size Size { get; set; }
	    public int Width { get { return Size.Width; } }
	    public int Height { get { return Size.Height; } }

		// to be fed in a texture space, returns new rect, to be added (or not) to the canvas
	    public Rectangle Insert(int width, int height)
	    {
	        // Example with a 256x256 sheet: 100x50 goes to (0,0); 100x40 joins that row at
	        // (100,0); 100x30 does not fit in the remaining 56 pixels, so it starts a new row at
	        // (0,50).
	        int y = block.Y;  // last bit of data
	        if (rows.Count > 0)
	        {
	            Row last = rows[rows.Count - 1];
	            y = last.Frame.Bottom; // where the last row ended
	
	            if (last.HasRoomFor(width, height)) // last row has room for it
	            {
	                Rectangle r = new Rectangle(last.Frame.Right, last.Frame.Y, width, height);
	                last.Add(r); // piggyback it to last row
	                return r;
	            }
	        }

	        // When the item is too tall for the rest of the block, a new column block is opened to
	        // the right. If there is none, a full-width block is opened below the lowest row.
	        if (height > block.Bottom - y) // last block is full, make new block to the right. 
	        {
	            // block bigger than texture will fit?
	            if (Size.Width > block.Right)
	            {
	                // yup, move along and recalc free block space
	                block = new Rectangle(block.Right, 0, Size.Width - block.Right, block.Bottom);
	            }
	            else
	            {
	                // see if there's free space in a block
	                if (Size.Height > block.Bottom && height < (Size.Height - block.Bottom))
	                {
						// find the last Bottom of all the ROWS within the block...
		                y = 0;
		                foreach (Row r in rows)
		                    if (r.Frame.Bottom > y)
		                        y = r.Frame.Bottom;

						// setup a new block rectangle
		                block = new Rectangle(0, y, Size.Width, Size.Height - block.Bottom);
		
		                // fall through to create row...
	                } 
	                else
	                {
	                    // The sheet is full for this size; callers get Rectangle.Empty.
	                    return Rectangle.Empty; // not enough space in texture to do it.
	                }
	            }
	            // A new row starts at the top of the block just chosen.
	            y = block.Y;
	        }

	        // The sheet is full for an item that leaves it from here.
	        if (block.X + width > Size.Width || y + height > Size.Height)
	            return Rectangle.Empty;

	        // add new row
	        Row row = new Row(new Size(block.Width, block.Bottom - y)); // the new row
	        rows.Add(row);
	
	        Rectangle res = new Rectangle(block.X, y, width, height);
	        row.Add(res); // add to new row
	
	        return res;
	    }

	    Rows rows = new Rows(); // we add rows here
	    Rectangle block; // block within which we add rectangles
	}
}
