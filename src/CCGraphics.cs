/*
 * Draws onto either its own off-screen bitmap or a Graphics object it is handed. Every drawing
 * method adds the running offset tx/ty, which translate accumulates, and uses the colour last set
 * by setColor. Image drawing positions each image by anchor flags and draws through an
 * ImageAttributes whose colour key makes one colour transparent. The static loader rebuilds an
 * embedded PNG with a palette taken from a second embedded resource, then decodes the result into
 * a CCImage.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;

namespace Bionic
{
    public class CCGraphics {
        /// <summary>
        /// Anchor and line-style values are single bits so they can be ORed. drawImage and
        /// drawRegion test HCENTER, VCENTER, RIGHT and BOTTOM; LEFT, TOP and BASELINE leave the
        /// position unchanged.
        /// </summary>
        public const int BASELINE = 1;

        public const int BOTTOM = 2;

        public const int DOTTED = 4;

        public const int HCENTER = 8;

        public const int LEFT = 16;

        public const int RIGHT = 32;

        public const int SOLID = 64;

        public const int TOP = 128;
        public const int VCENTER = 256;

        #region Attributes
        //Graphics used by the C# class
        protected Graphics sGrObj;

        //Buffer on which the image is drawn
        protected Bitmap backBuf;

        //Color currently set
        protected Color sColor;

        /// <summary>
        /// Passed to every DrawImage call; the first constructor sets it to key out pure magenta
        /// (255, 0, 255).
        /// </summary>
        protected ImageAttributes imgAttribute;

        #endregion

        //Graphics/Drawing Methods

        #region Constructors
        public CCGraphics(int width, int height) {
            //Init backBuf
            backBuf = new Bitmap(width, height);
            //init sGrObj
            sGrObj = Graphics.FromImage(backBuf);

            imgAttribute = new ImageAttributes();
            // The low and high colour bounds are the same, so only that exact colour is drawn
            // transparent.
            imgAttribute.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));
        }

        /// <summary>
        /// Draws straight onto the given Graphics; backBuf stays null, so DrawingBuffer returns
        /// null for objects made this way.
        /// </summary>
        public CCGraphics(Graphics gObj, ImageAttributes imgAttr) {
            sGrObj = gObj;
            imgAttribute = imgAttr;
        }
        #endregion

        #region Public Methods
        public void setColor(int red, int green, int blue) {
            sColor = Color.FromArgb(red, green, blue);
        }

        public void setColor(int rgb) {
            // 0x102030 gives red 0x10, green 0x20, blue 0x30.
            setColor(((rgb >> 16) & 0xFF), ((rgb >> 8) & 0xFF), (rgb & 0xFF));
        }

        public void fillArc(int x, int y, int width, int height, int startAngle, int arcAngle) {
            if (arcAngle >= 360) {
                // The ellipse fills the width-by-height box, with its corner shifted by the
                // current translation.
                using (Brush b = new SolidBrush(sColor)) sGrObj.FillEllipse(b, x + tx, y + ty, width, height);
            }
        }

        public void fillRect(int x, int y, int width, int height) {
            using (Brush b = new SolidBrush(sColor)) sGrObj.FillRectangle(b, x + tx, y + ty, width, height);
        }
        public void drawRect(int x, int y, int width, int height) {
            using (Pen p = new Pen(sColor)) sGrObj.DrawRectangle(p, x + tx, y + ty, width, height);
        }

        public void drawRegion(CCImage src, int x_src, int y_src, int width, int height, int transform, int x_dest, int y_dest, int anchor) {
            // A transformed region is first copied into a new image by CCImage.createImage, after
            // which the source origin is that new image's corner.
            if (transform != CCSprite.TRANS_NONE) {
                CCImage tmpImg = CCImage.createImage(src,
                                                   x_src, y_src,
                                                   width, height,
                                                   transform);
                src = tmpImg;
                x_src = 0; y_src = 0;
            }

            // Anchor offsets use the whole width and height of src, which after a transform is the
            // region copy.
            if ((anchor & HCENTER) != 0) {
                x_dest -= (src.Width >> 1);
            }

            if ((anchor & VCENTER) != 0) {
                y_dest -= (src.Height >> 1);
            }

            if ((anchor & RIGHT) != 0) {
                x_dest -= src.Width;
            }

            if ((anchor & BOTTOM) != 0) {
                y_dest -= src.Height;
            }
            // The destination rectangle keeps the region's size, so no scaling happens.
            sGrObj.DrawImage(src.ImageData, new Rectangle(
                                                        x_dest + tx, y_dest + ty,
                                                        width, height),
                                                        x_src, y_src, width, height, GraphicsUnit.Pixel,
                                                        imgAttribute);
        }

        public void drawImage(CCImage img, int x, int y, int anchor) {
            // For a 20 by 10 image at (50, 50), HCENTER | VCENTER gives a top-left corner of (40,
            // 45), and RIGHT | BOTTOM gives (30, 40).
            if ((anchor & HCENTER) != 0) {
                x -= (img.Width >> 1);
            }

            if ((anchor & VCENTER) != 0) {
                y -= (img.Height >> 1);
            }

            if ((anchor & RIGHT) != 0) {
                x -= img.Width;
            }

            if ((anchor & BOTTOM) != 0) {
                y -= img.Height;
            }
            Rectangle rRect = new Rectangle(x + tx, y + ty, img.Width, img.Height);

            sGrObj.DrawImage(img.ImageData, rRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttribute);
        }

        public void setClip(int x, int y, int width, int height) {
            // Replaces any earlier clip rather than intersecting with it, and the rectangle is
            // shifted by the current translation.
            sGrObj.Clip = new Region(new Rectangle(x + tx, y + ty, width, height));
        }

        /// <summary>
        /// Gets the buffer on which the graphics class is draw on
        /// </summary>
        public Bitmap DrawingBuffer {
            get { return backBuf; }
        }

        /// <summary>
        /// Gets the Graph
        /// </summary>
        /// <returns></returns>
        public Graphics getGraphics() {
            return sGrObj;
        }
        #endregion
        /// <summary>
        /// The running offset is added to every coordinate, and only translate changes it. After
        /// translate(10, 5) is called twice, a fillRect at (0, 0) lands at (20, 10).
        /// </summary>
        protected int tx = 0;
        protected int ty = 0;
        public void translate(int translateX, int translateY) {
            tx += translateX;
            ty += translateY;
        }

        /// <summary>
        /// Draws a line
        /// </summary>
        /// <param name="x1">start position x-axis</param>
        /// <param name="y1">start position y-axis</param>
        /// <param name="x2">end point x-axis</param>
        /// <param name="y2">end point y-axis</param>
        public void drawLine(int x1, int y1, int x2, int y2) {
            using (Pen p = new Pen(sColor)) sGrObj.DrawLine(p, x1 + tx, y1 + ty, x2 + tx, y2 + ty);
        }

        /// <summary>
        /// Draws a triangle
        /// </summary>
        /// <param name="x1">first corner x-axis</param>
        /// <param name="y1">first corner y-axis</param>
        /// <param name="x2">second corner x-axis</param>
        /// <param name="y2">second corner y-axis</param>
        /// <param name="x3">third corner x-axis</param>
        /// <param name="y3">third corner y-axis</param>
        public void fillTriangle(int x1, int y1, int x2, int y2,
                                 int x3, int y3) {
            // Point is a struct, so the new array already holds three points that can be set in
            // place.
            Point[] pts = new Point[3];

            pts[0].X = x1 + tx;
            pts[0].Y = y1 + ty;

            pts[1].X = x2 + tx;
            pts[1].Y = y2 + ty;

            pts[2].X = x3 + tx;
            pts[2].Y = y3 + ty;

            using (Brush b = new SolidBrush(sColor)) sGrObj.FillPolygon(b, pts);
        }

        #region Static Methods

        public static CCImage loadPNGWithPalette(String pngFileName, String paletteName) {

            // Returns null when either resource is missing, when the PNG signature does not match,
            // or when a chunk read ends early.
            Stream pr = Assembly.GetExecutingAssembly().GetManifestResourceStream(paletteName);
            if (pr != null) {
                #region Load Palette
                int paletteEntries;

                byte[] tpl = new byte[pr.Length];
                pr.Read(tpl, 0, tpl.Length);
                pr.Close();

                // Byte 1 of the palette resource gives the entry count, with 0 meaning 256. The
                // palette is only replaced when the PLTE chunk holds exactly that many 3-byte
                // entries; for example, 16 entries require a chunk length of 48.
                paletteEntries = tpl[1] & 0xff;
                if (paletteEntries == 0) {
                    paletteEntries = 256;
                }
                #endregion
                Stream instr = Assembly.GetExecutingAssembly().GetManifestResourceStream(pngFileName);
                if (instr != null) {
                    byte[] header = new byte[8];
                    byte[] chunkHeader = new byte[8];
                    UInt32 chunkLength = 0;

                    instr.Read(header, 0, 8);

                    // Checks the eight-byte PNG signature before anything is copied.
                    if ((header[0] == 137) && (header[1] == 80) && (header[2] == 78) && (header[3] == 71) && (header[4] == 13) && (header[5] == 10) && (header[6] == 26) && (header[7] == 10)) {
                        MemoryStream outs = new MemoryStream();
                        byte[] buffer = new byte[256];
                        int read = 0;

                        outs.Write(header, 0, 8);

                        // Copies chunks one by one into outs until the PLTE chunk is reached. Each
                        // chunk header is written before its type is checked, so the length in the
                        // output stays the original one.
                        while (true) {
                            instr.Read(chunkHeader, 0, 8);

                            outs.Write(chunkHeader, 0, 8);

                            // Chunk lengths are big-endian, so header bytes 0, 0, 1, 0 give 256.
                            chunkLength = (UInt32)((chunkHeader[0] << 24) + (chunkHeader[1] << 16) + (chunkHeader[2] << 8) + chunkHeader[3]);

                            if ((chunkHeader[4] == 80) && (chunkHeader[5] == 76) && (chunkHeader[6] == 84) && (chunkHeader[7] == 69)) {
                                CCImage img;
                                if (chunkLength == (paletteEntries * 3)) {
                                    // Palette resource bytes from offset 2 take the place of the
                                    // chunk's data and CRC, and the Seek skips those same
                                    // chunkLength + 4 bytes in the source. The remaining chunks
                                    // are then copied unchanged.
                                    outs.Write(tpl, 2, tpl.Length - 2);
                                    instr.Seek(chunkLength + 4, SeekOrigin.Current);
                                    while ((read = instr.Read(buffer, 0, 256)) != 0) {
                                        outs.Write(buffer, 0, read);
                                    }
                                    // The bitmap reads its stream from the start and keeps
                                    // it, so only the other stream is closed.
                                    outs.Seek(0, SeekOrigin.Begin);
                                    img = new CCImage();
                                    img.setBitmap(new Bitmap(outs));
                                    instr.Close();
                                }
                                else {
                                    // When the sizes differ, the palette is not applied and the
                                    // image is decoded from the unmodified resource, read again
                                    // from its start.
                                    instr.Seek(0, SeekOrigin.Begin);
                                    img = CCImage.createImage(instr);
                                    outs.Close();
                                }

                                instr = null;
                                outs = null;

                                return img;
                            }
                            else {
                                int len = 0;
                                UInt32 written = 0;
                                // Non-palette chunks are copied together with their 4-byte CRC, at
                                // most 256 bytes per read.
                                chunkLength += 4;//Size of CRC
                                while (written < chunkLength) {
                                    len = (int)(chunkLength - written);
                                    if (len > 256) {
                                        len = 256;
                                    }
                                    read = instr.Read(buffer, 0, len);
                                    // A read that returns nothing before the chunk is complete
                                    // means the data ended early, so loading fails with null.
                                    if (read <= 0) {
                                        instr.Close();
                                        return null;
                                    }
                                    outs.Write(buffer, 0, read);
                                    written += (uint)read;
                                    if (written > instr.Length) {
                                        instr.Close();
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                    instr.Close();
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Fills the surface with the given colour directly, without using the current colour or
        /// the translation.
        /// </summary>
        public void Clear(Color color) {
            sGrObj.Clear(color);
        }

    }
}
