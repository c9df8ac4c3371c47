/*
 * Wraps a System.Drawing bitmap for sprite-style drawing and draws text with fonts built from
 * image strips or packed rectangle lists. A CCImage comes from a resource stream, a blank size, a
 * signed byte array, or a cropped and flipped part of another CCImage, and GraphicsObject hands
 * out a CCGraphics whose drawing keys out pure magenta. FennefenFont keeps every font's tables in
 * static arrays indexed by font number, so its constructor must run before addFont, and addFont
 * must run before any measuring or drawing with that font. Measuring, splitting and drawing share
 * the same widths, spacing and space characters, so measured widths match drawn positions except
 * for the one trailing spacing that stringWidth drops.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Bionic
{
    public class CCImage
    {
        /// <summary>
        /// Transform codes handled by the cropping createImage; any other value crops without
        /// flipping.
        /// </summary>
        private const int TRANS_NONE = 0;
        private const int TRANS_MIRROR_ROT180 = 1;
        private const int TRANS_MIRROR = 2;
        private const int TRANS_ROT180 = 3;

        /// <summary>
        /// Null after the parameterless constructor until setBitmap is called; Width, Height and
        /// GraphicsObject dereference it.
        /// </summary>
        private Bitmap mImage;

        public CCImage()
        {
            mImage = null;
        }

        public CCImage(Bitmap bmp)
        {
            mImage = bmp;
        }

        public void setBitmap(Bitmap bmp)
        {
            mImage = bmp;
        }
        
        public Bitmap ImageData { get { return mImage; } }

        public static CCImage createImage(Stream imgStream)
        {
            CCImage newImage = new CCImage(new Bitmap(imgStream));
            return newImage;
        }

        public static CCImage createImage(int width, int height)
        {
            Bitmap newBitmap = new Bitmap(width, height);
            CCImage newCCImage = new CCImage(newBitmap);
            return newCCImage;
        }

        /// <summary>
        /// The whole array is converted, but only imageOffset to imageOffset+imageLength reaches
        /// the bitmap decoder, so that range must hold a complete encoded image. In the default
        /// unchecked context each (byte) cast keeps the bit pattern, so -1 becomes 255.
        /// </summary>
        public static CCImage createImage(sbyte[] imageData, int imageOffset, int imageLength)
        {
            CCImage im = new CCImage();
            byte[] tmpImageData = new byte[imageData.Length];

            for (int i = 0; i < tmpImageData.Length; i++) {
                tmpImageData[i] = (byte)imageData[i];
            }

            MemoryStream ms = new MemoryStream(tmpImageData, imageOffset, imageLength);
            im.setBitmap(new Bitmap(ms));
            return im;
        }

        /// <summary>
        /// Copies the width by height area at (x, y) into a new bitmap and may flip it; the source
        /// image's bitmap is only read, never changed or disposed.
        /// </summary>
        public static CCImage createImage(CCImage image, int x, int y, int width, int height, int transform)
        {
            // A request for the whole image with no transform returns the same instance, not a
            // copy, so callers share its bitmap.
            if (transform == TRANS_NONE && x == 0 && y == 0 && width == image.Width && height == image.Height) {
                return image;
            }

            // Only the start point is tested here, and x equal to Width passes; width and height
            // may reach past the source edge.
            if ((x > image.mImage.Width) || (y > image.mImage.Height) || (x < 0) || (y < 0)) {
                return image;
            }

            Rectangle srcRect = new Rectangle(x,y,width,height);

            Bitmap bmp = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(bmp);

            g.DrawImage(image.mImage, 0, 0, srcRect, GraphicsUnit.Pixel);
            g.Dispose();

            // The helpers dispose the bitmap they are given, which here is always the fresh crop.
            // TRANS_ROT180 is a mirror followed by a vertical flip, a half turn.
            // TRANS_MIRROR_ROT180 is a vertical flip alone, since a mirror combined with a half
            // turn flips top to bottom.
            switch (transform) {
                case (TRANS_MIRROR): {
                    bmp = mirrorBitmap(bmp);
                    break;
                }
                case (TRANS_ROT180): {
                    bmp = mirrorBitmap(bmp);
                    bmp = mirrorRot180Bitmap(bmp);
                    break;
                }
                case (TRANS_MIRROR_ROT180): {
                    bmp = mirrorRot180Bitmap(bmp);
                    break;
                }
            }

            CCImage newImage = new CCImage(bmp);
            return newImage;
        }

        public int Height
        {
            get {
                return mImage.Height;
            }
        }

        public int Width
        {
            get {
                return mImage.Width;
            }
        }

        /// <summary>
        /// Each read builds a new Graphics on the bitmap and new attributes that make exactly (255,
        /// 0, 255) transparent in draw calls that use them; nothing here disposes that Graphics.
        /// </summary>
        public CCGraphics GraphicsObject
        {
            get
            {
                Graphics tGraphics = Graphics.FromImage(mImage);
                ImageAttributes attrib = new ImageAttributes();
                attrib.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));
                CCGraphics ccg = new CCGraphics(tGraphics, attrib);
                return ccg;
            }
        }

        /// <summary>
        /// Copies one-pixel columns in reverse order; column w goes to Width-1-w, for example 0 to
        /// 9 at width 10. The source bitmap is disposed.
        /// </summary>
        protected static Bitmap mirrorBitmap(Bitmap src)
        {
            int maxW = src.Width;
            int maxH = src.Height;
            int w;

            Bitmap dest = new Bitmap(maxW, maxH);
            Graphics g = Graphics.FromImage(dest);

            for (w = 0; w < src.Width; w++) {
                g.DrawImage(src, new Rectangle(src.Width-w-1, 0, 1, src.Height), new Rectangle(w, 0, 1, src.Height), GraphicsUnit.Pixel);
            }
            g.Dispose();
            src.Dispose();
            return dest;
        }

        /// <summary>
        /// Copies one-pixel rows in reverse order, which flips the image upside down. The source
        /// bitmap is disposed.
        /// </summary>
        protected static Bitmap mirrorRot180Bitmap(Bitmap src)
        {
            int maxW = src.Width;
            int maxH = src.Height;
            Bitmap dest = new Bitmap(maxW, maxH);
            Graphics g = Graphics.FromImage(dest);

            for (int h = 0; h < maxH; h++) {
                // Row h goes to row maxH-1-h, so at height 4 row 0 lands on row 3.
                g.DrawImage(src, new Rectangle(0, maxH-h-1, maxW, 1), new Rectangle(0, h, maxW, 1), GraphicsUnit.Pixel);
            }
            g.Dispose();
            src.Dispose();
            return dest;
        }
    }

    /// <summary>
    /// All tables are static, so every FennefenFont instance reads and writes the same fonts.
    /// </summary>
    public class FennefenFont
    {
        public const sbyte TYPE_BITMAP = 0;
        public const sbyte TYPE_FILLRECT = 1;

        private const int ALIGN_HCENTER = CCGraphics.HCENTER;
        private const int ALIGN_LEFT = CCGraphics.LEFT;
        private const int ALIGN_RIGHT = CCGraphics.RIGHT;
        private const int ANCHOR_TOP_LEFT = CCGraphics.TOP | CCGraphics.LEFT;

        private static CCImage[] fontImage;
        private static sbyte[][] fontFillRectDef;
        private static string[] fontCharMap;
        private static sbyte[][] fontCharWidths;
        /// <summary>
        /// Running x offset of each glyph, as if all glyphs sat in one strip; drawCharBitmap folds
        /// this offset into rows of fontRowWidth pixels.
        /// </summary>
        private static short[][] fontCharX;
        private static sbyte[] fontSpacing;
        private static sbyte[] fontSpace;
        private static sbyte[] fontHeight;
        private static short[] fontRowWidth;
        private static sbyte[] fontType;

        /// <summary>
        /// Shared scratch for splitString, replaced on each call and holding at most 128 lines.
        /// </summary>
        private static string[] buffer;

        /// <summary>
        /// Allocates every table for font numbers 0 to fontCount-1; making a second instance
        /// discards all fonts added before it.
        /// </summary>
        public FennefenFont(int fontCount)
        {
            try
            {
                fontImage = new CCImage[fontCount];
                fontFillRectDef = new sbyte[fontCount][];
                fontCharMap = new string[fontCount];
                fontCharWidths = new sbyte[fontCount][];
                fontCharX = new short[fontCount][];
                fontSpacing = new sbyte[fontCount];
                fontSpace = new sbyte[fontCount];
                fontHeight = new sbyte[fontCount];
                fontRowWidth = new short[fontCount];
                fontType = new sbyte[fontCount];

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// TYPE_BITMAP loads filename.png and TYPE_FILLRECT loads filename.bin from the manifest
        /// resources; the metrics are then stored and filename.bmf is read for the character map.
        /// Any exception silently skips the remaining steps, so a missing image leaves that font's
        /// metrics at zero. A type matching neither constant stores metrics, but drawString then
        /// draws nothing for that font.
        /// </summary>
        public void addFont(int font, string filename, sbyte spacing, sbyte space, sbyte height, short rowWidth, sbyte type)
        {
            try
            {
                if (type == TYPE_BITMAP)
                {
                    Stream imgStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(filename + ".png");
                    fontImage[font] = CCImage.createImage(imgStream);
                }
                else if (type == TYPE_FILLRECT)
                {
                    fontFillRectDef[font] = this.getFileAsBytes(filename + ".bin");
                }
                fontSpacing[font] = spacing;
                fontSpace[font] = space;
                fontHeight[font] = height;
                fontRowWidth[font] = rowWidth;
                fontType[font] = type;
                this.addBMF(font, filename);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads a length-prefixed string listing the font's characters, then one signed width byte
        /// per character. Offsets are running sums of the widths: widths 5, 3 and 6 give offsets 0,
        /// 5 and 8.
        /// </summary>
        private void addBMF(int font, string filename)
        {
            try
            {
                Stream bmfStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(filename + ".bmf");
                DataInputStream bmfinps = new DataInputStream(bmfStream);
                fontCharMap[font] = bmfinps.readUTF();
                int charCount = fontCharMap[font].Length;
                fontCharWidths[font] = new sbyte[charCount];
                fontCharX[font] = new short[charCount];

                short cumX = 0;
                for (int i = 0; i < charCount; i++)
                {
                    fontCharWidths[font][i] = bmfinps.readByte();
                    fontCharX[font][i] = cumX;
                    cumX += fontCharWidths[font][i];
                }
                try
                {
                    bmfinps.close();
                }
                catch (IOException)
                {

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each glyph adds its width plus spacing, and each of the three space characters adds
        /// fontSpace alone. One spacing is removed at the end so no gap trails the last glyph:
        /// glyphs of width 4 and 5 with spacing 1 give 5 + 6 - 1 = 10. An empty string gives minus
        /// the spacing, and a null string gives 0.
        /// </summary>
        public int stringWidth(string str, int font)
        {
            int width = 0;
            char c = ' ';
            try
            {
                for (int i = 0; i < str.Length; i++)
                {
                    c = str[i];
                                        // The right single quotation mark is measured as an ASCII
                                        // apostrophe, matching drawString.
                                        if (c == '\u2019')
                    {
                        c = '\'';
                    }

                    switch (c)
                    {
                        case ' ': width += fontSpace[font]; break;
                        case '\u00A0': width += fontSpace[font]; break;
                        case '_': width += fontSpace[font]; break;
                        // A character not in the map adds nothing, as drawing skips it.
                        default:
                            int p = fontCharMap[font].IndexOf(c);
                            if (p >= 0) width += fontCharWidths[font][p] + fontSpacing[font];
                            break;
                    }
                }
                width -= fontSpacing[font];
            }
            catch (Exception)
            {
            }
            return width;
        }

        public int getHeight(int font)
        {
            return fontHeight[font];
        }

        /// <summary>
        /// Text narrower than width is drawn normally with the given alignment. Otherwise it is
        /// clipped to width by the font height and left aligned, and that clip stays set after
        /// return. A positive scrollTimer shifts the text left by scrollTimer modulo (text width +
        /// scrollSpacer), and a second copy one period later fills the gap. For example, width 100,
        /// spacer 20 and timer 130 place copies at x + scrollLeftBuffer - 10 and + 110.
        /// </summary>
        public void drawStringScrolled(CCGraphics g, string str, int x, int y, int width, int alignment, int font, int scrollTimer, int scrollSpacer, int scrollLeftBuffer)
        {
            int strWidth = stringWidth(str, font);
            if (strWidth >= width)
            {
                g.setClip(x, y, width, fontHeight[font]);
                if (scrollTimer > 0)
                {
                    int scrollStrWidth = strWidth + scrollSpacer;
                    for (int i = 0; i < 2; i++)
                    {
                        drawString(g, str, x + scrollLeftBuffer - scrollTimer % scrollStrWidth + i * scrollStrWidth, y, width, ALIGN_LEFT, font);
                    }
                }
                else
                {
                    drawString(g, str, x + scrollLeftBuffer, y, width, ALIGN_LEFT, font);
                }
                return;
            }
            else
            {
                drawString(g, str, x, y, width, alignment, font);
            }
        }

        /// <summary>
        /// x is the left edge for ALIGN_LEFT, the right edge for ALIGN_RIGHT, and the box start for
        /// ALIGN_HCENTER, which adds width/2 - strWidth/2 in integer steps; width 100 and strWidth
        /// 41 give x + 30. Any other alignment value draws from x as the left edge. Each character
        /// moves x by the advance its draw method returns.
        /// </summary>
        public void drawString(CCGraphics g, string s, int x, int y, int width, int alignment, int font)
        {
            int strWidth = 0;
            try
            {
                if (alignment == ALIGN_HCENTER || alignment == ALIGN_RIGHT)
                {
                    strWidth = stringWidth(s, font);
                    if (alignment == ALIGN_HCENTER)
                    {
                        x += (width / 2 - strWidth / 2);
                    }
                    else if (alignment == ALIGN_RIGHT)
                    {
                        x -= strWidth;
                    }
                }
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c == '\u2019')
                    {
                        c = '\'';
                    }

                    if (fontType[font] == TYPE_BITMAP) 
                    {
                        x += drawCharBitmap(g, c, x, y, font);
                    }
                    else if (fontType[font] == TYPE_FILLRECT) 
                    {
                        x += drawCharFillRect(g, c, x, y, font);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The glyph's source is found by folding its strip offset into rows: with fontRowWidth
        /// 128, height 10 and offset 300, the region starts at x 44, y 20. A glyph must not cross a
        /// row end. Returns the x advance; an unmapped character draws nothing and returns 0.
        /// </summary>
        public int drawCharBitmap(CCGraphics g, char c, int x, int y, int font) 
        {
            if (isSpace(c)) {
                return fontSpace[font];
            }

            int p = fontCharMap[font].IndexOf(c);

            if (p >= 0)
            {
                g.drawRegion(fontImage[font], fontCharX[font][p] % fontRowWidth[font], (fontCharX[font][p] / fontRowWidth[font]) 
                        * fontHeight[font], fontCharWidths[font][p], fontHeight[font], CCSprite.TRANS_NONE, x, y, 
                        ANCHOR_TOP_LEFT);
                return (fontCharWidths[font][p] + fontSpacing[font]);
            }
            return 0;
        }

        /// <summary>
        /// For glyph p, bytes 2p and 2p+1 give a start index of first*128 + second. The byte at the
        /// start index is a rectangle count, and rectangles follow from start+2 at two bytes each:
        /// the first byte holds x offset and width in its high and low nibbles, the second holds y
        /// offset and height. Bytes 0x23, 0x14 fill a 3 by 4 rectangle at (x+2, y+1).
        /// </summary>
        public int drawCharFillRect(CCGraphics g, char c, int x, int y, int font) 
        {
            if (isSpace(c))
            {
                return fontSpace[font];
            }

            int p = fontCharMap[font].IndexOf(c);

            if (p >= 0) {
                int fontDefOffset = p * 2;
                int startPixelValueIndex = fontFillRectDef[font][fontDefOffset] * 128 + fontFillRectDef[font][fontDefOffset+1];
                for (int i = 0; i < fontFillRectDef[font][startPixelValueIndex]; i++) {
                    int index = startPixelValueIndex + 2 + 2*i;
                    int rectWidth = fontFillRectDef[font][index] & 0x0F;
                    int rectHeight = fontFillRectDef[font][index+1] & 0x0F;
                    // Masking after the arithmetic shift keeps the high nibble of a negative byte
                    // in the range 8 to 15.
                    int tx = (fontFillRectDef[font][index] >> 4) & 0x0F;
                    int ty = (fontFillRectDef[font][index+1] >> 4) & 0x0F;
                    tx = tx + x;
                    ty = ty + y;
                    g.fillRect(tx, ty, rectWidth, rectHeight);
                }
                return fontCharWidths[font][p] + fontSpacing[font];
            }
            return 0;
        }

        /// <summary>
        /// Breaks at a space when the text since the last break reaches width, and always breaks at
        /// '\n' or '$'; the break character is dropped from the output. A single word at least
        /// width wide stays whole on its line, and a trailing '\n' yields a final empty line. Null
        /// or empty text gives null, and more than 128 lines makes a buffer write throw, which is
        /// caught and also gives null.
        /// </summary>
        public string[] splitString(string msg, int width, int font) {           
            string[] outStrings = null;
            try
            {
                if (msg == null || msg.Equals("")) {
                    return null;
                }

                int rememberPos = 0;
                int breakPos = 0;
                int count = 0;

                buffer = new string[128];

                int i;
                for (i = 0; i < msg.Length; i++) {
                    if ((msg[i] == ' ') || (msg[i] == '\n') || (msg[i] == '$')) {
                        // check for manual or automatic line breaks
                        if( (msg[i] == '\n') || (msg[i] == '$') ) {
                            if (rememberPos > breakPos && stringWidth(msg.Substring(breakPos, i-breakPos), font) >= width) {
                                // The text is too wide up to the forced break, so the part before
                                // the last space goes on its own line first. A line with no space
                                // in it is kept whole.
                                buffer[count++] = msg.Substring(breakPos, rememberPos-breakPos);
                                breakPos = rememberPos+1;
                            }
                       
                            buffer[count++] = msg.Substring(breakPos, i-breakPos);
                            breakPos = i+1;
                            rememberPos = i;                        
                        }                        
                        else if (rememberPos > breakPos && stringWidth(msg.Substring(breakPos, i-breakPos), font) >= width) {
                            buffer[count++] = msg.Substring(breakPos, rememberPos-breakPos);
                            breakPos = rememberPos+1;
                            rememberPos = i;
                        }                                                                       
                        else {
                            rememberPos = i;
                        }
                    }
                }
                
                // check final piece
                if (rememberPos > breakPos && stringWidth(msg.Substring(breakPos), font) >= width) {
                    buffer[count++] = msg.Substring(breakPos, rememberPos-breakPos);
                    breakPos = rememberPos + 1;
                }
                
                buffer[count++] = msg.Substring(breakPos);
                
                // copy results
                outStrings = new string[count];
                Array.Copy(buffer, 0, outStrings, 0, outStrings.Length);
                
                                
            }


            catch (Exception)
            {
            }
            return outStrings;
        }
        
        /// <summary>
        /// Takes the available space as width minus x, so width acts as a right-hand limit: x 10
        /// and width 100 leave 90.
        /// </summary>
        private bool needsWrapping(string s, int x, int width, int font) {
            if (stringWidth(s, font) >= width - x) {
                return true;
            }
            return false;        
        }
        
        /// <summary>
        /// multiline forces splitting so that '\n' and '$' break lines even in short text. Without
        /// it, short text goes to drawString whole, and those characters appear only if the font
        /// maps them. Lines are split to width - x and spaced lineHeight apart from y, and the
        /// return value is the number of lines drawn.
        /// </summary>
        public int drawStringWrapped(CCGraphics g, string s, int x, int y, int width, int alignment, int font, int lineHeight, bool multiline) {
            int lineCount = 1;                     
            
            if (multiline || needsWrapping(s, x, width, font)) {
            
                // splitString gives null for empty text, which is drawn as one line.
                string[] strs = splitString(s, width - x, font) ?? new string[] { s };
                
                for (int i = 0; i < strs.Length; i++) {
                    drawString(g, strs[i], x, y + i * lineHeight, width, alignment, font);
                }
                lineCount = strs.Length;
            }
            else {
                drawString(g, s, x, y, width, alignment, font);
            }
            
            return lineCount;
        }
        
        /// <summary>
        /// Matches drawStringWrapped with multiline set only when given that call's width minus x.
        /// </summary>
        public int lineCount(string msg, int width, int font) {
            // splitString gives null for empty text, which counts as one line.
            return (splitString(msg, width, font) ?? new string[] { msg }).Length;
        }

        
        private bool isSpace(char c) {
            switch (c)
            {
                case ' ': return true;
                case '\u00A0': return true;
                case '_': return true;
                default: return false;
            }
        }

        /// <summary>
        /// Reads the named resource in Utilities.MAXBUFFER-sized chunks into memory and returns its
        /// bytes as signed values; a missing resource or a read error gives null.
        /// </summary>
        private sbyte[] getFileAsBytes(string URI)
        {
            sbyte[] buffer = null;
            try
            {
                Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(URI);

                byte[] b = new byte[Utilities.MAXBUFFER];
                MemoryStream memory = new MemoryStream();
                int read;
                while ((read = stream.Read(b, 0, Utilities.MAXBUFFER)) != 0)
                {
                    memory.Write(b, 0, read);
                }
                stream.Close();
                buffer = Utilities.convertByteArrayToSByteArray(memory.ToArray());
            }
            catch (Exception)
            {
            }
            return buffer;
        }
        public static void printException(string str)
        {
        }
    }
}
