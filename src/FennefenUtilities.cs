/*
 * Draws small solid triangular arrows by filling one-pixel-thick strips that grow two pixels
 * longer per step, so each strip stays centred on one axis. The type picks which side holds the
 * apex, and any other value only sets the colour.
 */
namespace Bionic
{
    //=========================================================================
    // Utility Class
    //=========================================================================
    public class FennefenUtilities
    {
        public const int ARROW_UP    = 0;
        public const int ARROW_DOWN  = 1;
        public const int ARROW_LEFT  = 2;
        public const int ARROW_RIGHT = 3;

        public static void drawArrow(CCGraphics g, int x, int y, int type, int size, int colour)
        {
	        //-- draw pixel by pixel
	        g.setColor(colour);
	        int width = 1;
	        // Up and down strips start three pixels right of x and move one pixel left per step,
	        // so they stay centred on x + 3. For size 4, the widths are 1, 3, 5 and 7, starting at
	        // x + 3, x + 2, x + 1 and x.
	        int xOffset = 3;

	        if( type == ARROW_UP )
	        {
		        //-- should be calculated by hand for simplicity
		        for(int i = 0; i < size; i++)
		        {
			        g.fillRect(x + xOffset, y + i, width, 1);
			        width += 2;
			        xOffset--;
		        }

	        }
	        else if( type == ARROW_DOWN )
	        {
		        //-- should be calculated by hand for simplicity
		        for(int i = size - 1; i >= 0; i--)
		        {
	                g.fillRect(x + xOffset, y + i, width, 1);
			        width += 2;
			        xOffset--;
		        }

	        }
	        else if( type == ARROW_LEFT )
	        {
		        //-- should be calculated by hand for simplicity
		        for(int i = 0; i < size; i++)
		        {
	                g.fillRect(x + i, y + xOffset - 3, 1, width);
			        width += 2;
			        xOffset--;
		        }

	        }
	        else if( type == ARROW_RIGHT )
	        {
		        for(int i = size; i > 0; i--)
		        {
	                g.fillRect(x + i, y + xOffset - 3, 1, width);
			        width += 2;
			        xOffset--;
		        }
	        }
        }

    }

}
