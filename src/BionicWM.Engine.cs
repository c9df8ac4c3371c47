/*
 * Keeps the game's per-frame machinery on the form: it turns released and modified keys into bit
 * flags and game key codes, keeps a table of 136 sprite slots, moves sprites in sub-pixel steps,
 * and renders the slots and the monitor panel each frame. The spr table is the hub:
 * createSpriteData or initSprite fill it, moveSpriteXY updates positions, and drawScreen reads
 * field 0 (on flag), field 1 (draw kind) and field 2 (flag bits) of every slot. Resource files are
 * read through dataRead, either as rows or as little-endian values, and saved state goes through a
 * record store. The rest covers sound, tile collision, clamped drawing, pause and resume, and a
 * wrapping menu carousel.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Media;

namespace Bionic
{
    public partial class BionicWM : Form, PlayerListener
    {

        /// <summary>
        /// Clears the iKeyState bits that a released key stands for, so code testing iKeyState
        /// stops seeing it held. Releases that arrive while invalidScreenSize or explode is set are
        /// ignored, so those bits stay set until the key is released again.
        /// </summary>
        protected void keyReleased(int key)
        {
            if (invalidScreenSize)
                return;
            if (explode)
            {
                return;
            }

            switch (key)
            {
                case (int)Keys.Enter:
                    iKeyState &= ~Key_SEL;
                    break;

                case (int)Keys.Up:
                    iKeyState &= ~Key_UP;
                    break;

                case (int)Keys.Down:
                    iKeyState &= ~Key_DOWN;
                    break;

                case (int)Keys.Left:
                    iKeyState &= ~Key_LEFT;
                    break;

                case (int)Keys.Right:
                    iKeyState &= ~Key_RIGHT;
                    break;

                // MButton and F2 both release the same soft key bit.
                case (int)Keys.MButton:
                case (int)Keys.F2:
                    iKeyState &= ~Key_SOFT2;
                    break;

                // The letter keys I, O, L and Y each stand for two bits at once, a direction plus
                // a second key, and releasing them drops both.
                case (int)Keys.I:
                    iKeyState &= ~Key_UP;
                    iKeyState &= ~Key_POUND;
                    break;

                case (int)Keys.O:
                    iKeyState &= ~Key_DOWN;
                    iKeyState &= ~Key_POUND;
                    break;

                case (int)Keys.L:
                    iKeyState &= ~Key_DOWN;
                    iKeyState &= ~Key_SEL;
                    break;

                case (int)Keys.F8:
                    iKeyState &= ~Key_STAR;
                    break;

                case (int)Keys.F9:
                    iKeyState &= ~Key_POUND;
                    break;

                case (int)Keys.F1:
                    iKeyState &= ~Key_SOFT1;
                    break;

                // Which direction bit is dropped depends on player_dir at release time. If the
                // player turned while Y was held, the bit that was set earlier stays set.
                case (int)Keys.Y:
                    if (player_dir == PL_DIR_LEFT)
                        iKeyState &= ~Key_LEFT;
                    else
                        iKeyState &= ~Key_RIGHT;

                    iKeyState &= ~Key_POUND;

                    break;
            }//- /*switch*/
        }

        /// <summary>
        /// Translates a key code through a flat table of (from, to) pairs. comboKeyMap is used when
        /// Alt, Control or Shift is held, and keyMap otherwise. The first matching pair wins. For
        /// example, a keyMap of {A, B, C, D} turns C into D.
        /// </summary>
        private int getFixedKey(KeyEventArgs e)
        {
            int modKeyCode = (int) e.KeyCode;

            if (e.Alt || e.Control || e.Shift)
            {
                // Do combo key check (used for volume and speed control)
                if (comboKeyMap != null)
                {
                    // Only even indices are compared; the odd entry that follows a match is the
                    // replacement.
                    for (int i = 0; i < comboKeyMap.Length; i += 2)
                    {
                        if (modKeyCode == comboKeyMap[i])
                        {
                            modKeyCode = comboKeyMap[i + 1];
                            break;
                        }//- /*if*/
                    }//- /*for*/
                }//- /*if*/
            }//- /*if*/

            else
            {
                // Do normal key translate
                if (keyMap != null)
                    for (int j = 0; j < keyMap.Length; j += 2)
                    {
                        if (modKeyCode == keyMap[j])
                        {
                            modKeyCode = keyMap[j + 1];
                            break;
                        }//- /*if*/
                    }//- /*for*/
            }//- /*else*/

            // A code with no matching pair, or one looked up in a null table, comes back as the
            // raw KeyCode value.
            return modKeyCode;
        }

        /// <summary>
        /// True if any bit of msk is set in the static pad_data, so a mask with several bits tests
        /// for "any of these".
        /// </summary>
        public static bool isPadPressed(int msk)
        {
            return ((pad_data & msk) != 0);
        }//isPadPressed()

        /// <summary>
        /// Same test as isPadPressed, but against trigger_data.
        /// </summary>
        public static bool isTrgPressed(int msk)
        {
            return ((trigger_data & msk) != 0);
        }//isTrgPressed()

        /// <summary>
        /// Loads packed sprite records into spr. Every record names its own target slot, so records
        /// can arrive in any order, and a later record for the same slot overwrites an earlier one.
        /// </summary>
        private void createSpriteData(sbyte[] spr_para)
        {
            int spr_no;
            // Each record is 21 shorts, which is 42 bytes: a sprite number followed by
            // 20 field values. Any trailing partial record is ignored.
            int data_cnt = spr_para.Length / 21 / 2;
            int buff_point = 0;

            // Create sprite data
            for (int i = 0; i < data_cnt; i++)
            {
                // The slot number is an unsigned little-endian 16-bit value and must index an
                // existing slot of spr.
                spr_no = (int)spdByteToLong(spr_para, buff_point, 2);
                buff_point += 2;

                // Set sprite data to system data array
                for (int j = 1; j < 21; j++)
                {
                    // Record field j lands in sprite field j-1, so spr[spr_no][0] receives the
                    // first value after the slot number. Values are read unsigned (0..65535), so
                    // no field loaded here can be negative.
                    spr[spr_no][j - 1] = (int)spdByteToLong(spr_para, buff_point, 2);
                    buff_point += 2;
                }//- /*for*/
            }//- /*for*/
        }//createSpriteData()

        /// <summary>
        /// Clears only field 0, the on flag drawScreen tests. All 136 slots vanish but keep their
        /// positions and images, so setting field 0 again shows them unchanged.
        /// </summary>
        private void offSprite()
        {
            // Clear sprite indicators
            for (int i = 0; i < 136; i++)
            {
                spr[i][0] = 0;
            }//- /*for*/
        }//offSprite()

        /// <summary>
        /// Saves the on/off flags into spr_disp. It is meant to be paired with dispSprite, which
        /// restores them.
        /// </summary>
        private void saveSprite()
        {
            // Save display indicators to temporary variable
            for (int i = 0; i < 136; i++)
            {
                spr_disp[i] = spr[i][0];
            }//- /*for*/
        }//saveSprite()

        /// <summary>
        /// Inverse of saveSprite. Whatever spr_disp held at the last saveSprite call is written
        /// back, so the two must be called in that order.
        /// </summary>
        private void dispSprite()
        {
            // Retrieve and restore display indicators from temporary variable
            for (int i = 0; i < 136; i++)
            {
                spr[i][0] = spr_disp[i];
            }//- /*for*/
        }

        /// <summary>
        /// Each slot is overwritten with 20 zeros, which is the full field count per
        /// sprite. This also resets the static i0.
        /// </summary>
        private void initSprite()
        {
            // spr_reset is never written, so every copy writes 20 zeros, including the on flag.
            int[] spr_reset = new int[20];

            // Clear all sprite data, result = no sprites displayed
            for (i0 = 0; i0 < 136; i0++)
            {
                Array.Copy(spr_reset, 0, spr[i0], 0, 20);
            }//- /*for*/
        }

        /// <summary>
        /// Advances one sprite's position by its speeds and reports what happened as bits. 1 means
        /// a speed is nonzero, 2 means at least one whole-pixel step was taken, 128 means the X
        /// step counter ran out, and 64 means the Y counter ran out. Speeds are in hundredths of a
        /// pixel per call.
        /// </summary>
        public int moveSpriteXY(int spr_no)
        {
            int ret = 0;

            // The sprite moves only if bit 2 of field 2 is set and its on flag is nonzero;
            // otherwise 0 is returned and nothing changes.
            if (((spr[spr_no][2] & 2) == 0)
                || (spr[spr_no][0] == 0))
            {
                return ret;
            }//- /*if*/

            // Field 14 is the X speed and field 16 its remainder accumulator. With speed 150
            // starting from 0, the first call makes the accumulator 150, moves X by 1 and leaves
            // 50; the second makes it 200, moves X by 2 and leaves 0.
            if (spr[spr_no][14] != 0)
            {
                ret |= 1;
                spr[spr_no][16] += spr[spr_no][14];
                // Math.Abs lets negative speeds move too. C# division and % truncate toward zero,
                // so an accumulator of -150 moves X by -1 and keeps -50.
                if (Math.Abs(spr[spr_no][16]) >= 100)
                {
                    ret |= 2;
                    spr[spr_no][SPR_IDX_PLUS_X] += spr[spr_no][16] / 100;
                    spr[spr_no][16] %= 100;

                    // Field 18 counts remaining steps and is decremented once per call that moves
                    // X, however many pixels that call moved. When it reaches 0 the X speed is
                    // cleared; a count that starts at 0 means no limit.
                    if (spr[spr_no][18] > 0)
                    {
                        spr[spr_no][18]--;
                        if (spr[spr_no][18] == 0)
                        {
                            ret |= 128;
                            spr[spr_no][14] = 0;
                        }//- /*if*/
                    }//- /*if*/
                }//- /*if*/
            }//- /*if*/

            // Y is handled exactly like X, with speed in field 15, accumulator in field 17 and
            // step counter in field 19.
            if (spr[spr_no][15] != 0)
            {
                ret |= 1;
                spr[spr_no][17] += spr[spr_no][15];

                if (Math.Abs(spr[spr_no][17]) >= 100)
                {
                    ret |= 2;
                    spr[spr_no][SPR_IDX_PLUS_Y] += spr[spr_no][17] / 100;
                    spr[spr_no][17] %= 100;

                    if (spr[spr_no][19] > 0)
                    {
                        spr[spr_no][19]--;
                        if ((spr[spr_no][19]) == 0)
                        {
                            ret |= 64;
                            spr[spr_no][15] = 0;
                        }//- /*if*/
                    }//- /*if*/
                }//- /*if*/
            }//- /*if*/

            return ret;
        }//moveSpriteXY()

        /// <summary>
        /// Renders one frame. It paints the background and, in the in-game states, the monitor
        /// frame; then it draws every sprite slot in index order relative to (XO, trans), overlays
        /// the explosion flash, records touch-box rectangles, and finally draws the monitor panel
        /// and any ending text. Because of the slot order, higher slot numbers draw over lower
        /// ones.
        /// </summary>
        private void drawScreen()
        {
            //Reset to default draw area
            g.setClip(0, 0, scr_width, scr_height);

            //Draw screen background colour
            g.setColor(0);
            g.fillRect(0, 0, scr_width, scr_height);

            // The gradient is tiled only when NA is narrower than the screen. The loop runs to
            // scr_width / width inclusive so a partial last tile reaches the right edge; a width
            // of 240 with 64-pixel tiles draws 4 tiles covering 0..255.
            if (NA < scr_width)
            {
                for (int i = 0; i <= (scr_width / menuGradient.Width); i++)
                {
                    g.drawImage(menuGradient, (i * menuGradient.Width), 0, 144);
                }
            }

            short tmpTrans = 0;
            if (bLandscapeMode)
            {
                tmpTrans = trans;
                trans = 0; //cannot scroll vertically similar to J2ME in game landscape mode
            }

            // posY is where the monitor edge pieces start: the vertical offset trans plus the
            // height of image 51.
            int posY = trans + image_data[51].Height;

            int i0, l, i1, i2, i3;

            // The monitor frame and panel are drawn only when gameSubState is 3 or gameState is 8.
            if (gameSubState == 3 || gameState == 8)
            {
                if (!bLandscapeMode)
                {
                    //Draw the top part of the monitor in portrait mode
                    g.drawImage(this.inGameHeader, XO, 0, 144);
                    g.setColor(0);
                    g.fillRect(XO, inGameHeader.Height, inGameHeader.Width, posY - inGameHeader.Height);
                }
                else
                {
                    g.setColor(0);
                    g.fillRect(XO, 0, NA, posY);
                }

                //Draw the left and right edges of the monitor
                g.drawImage(inGameTileLeft, 0, posY, 144);
                g.drawImage(inGameTileRight, scr_width, posY, 160);
                // One extra middle tile is drawn beyond the whole-tile count, and the clip cuts it
                // off. When both edge pieces are equally wide, the clip ends where the right edge
                // piece begins.
                int numberOfTiles = (scr_width - (inGameTileLeft.Width * 2)) / inGameTileMiddle.Width;

                g.setClip(inGameTileLeft.Width, 0, scr_width - inGameTileRight.Width * 2, scr_height);
                for (i0 = 0; i0 < numberOfTiles + 1; i0++)
                {
                    g.drawImage(inGameTileMiddle, (i0 * inGameTileMiddle.Width) + inGameTileLeft.Width, posY, 144);
                }

                resetClip();
            }

            // Sprite coordinates from here on are relative to (XO, trans). The translate is undone
            // after the explosion flash, and every early return below happens after that.
            g.translate(XO, trans);
            //Reset to default draw area
            g.setClip(0, 0, scr_width, scr_height);

            int textHeight;

            string endingText;

            for (l = 0; l < 136; l++)
            {
				//Portrait crop
				if(l==40)
					g.setClip(0,30,240,210);
				// Slots 40 to 95 are clipped to rows 30..239 of a 240x240 area, and slots from 96
				// on get the full 240x240 area again. Renumbering sprites across these boundaries
				// changes their cropping.
				if(l==96)
					g.setClip(0,0, 240,240);

                if (spr[l][0] == 1)
                {
                    // Slot 91 is drawn only while slot 92 is also on, so toggling slot 92 controls
                    // whether slot 91 appears.
                    if (l == 91 && spr[92][0] != 1)
                    {
                        //Blink cursor
                        continue;
                    }

                    // Field 1 selects the draw kind. Kinds outside 0 to 4 draw nothing.
                    switch (spr[l][1])
                    {
                        //DRAW_IMAGE
                        case 0:
                            {
                                // Bit 8 of field 2 draws only a region of the image: fields 5 and
                                // 6 give the source offset and fields 7 and 8 its width and
                                // height. Without that bit the whole image is drawn. Position is
                                // always the PLUS field plus the GIF_OFFSET field.
                                if ((spr[l][2] & 8) != 0)
                                {
                                    MKdrawImage(g, image_data[spr[l][4]],
                                       spr[l][SPR_IDX_PLUS_X] + spr[l][SPR_IDX_GIF_OFFSET_X],
                                       spr[l][SPR_IDX_PLUS_Y] + spr[l][SPR_IDX_GIF_OFFSET_Y],
                                       spr[l][5],
                                       spr[l][6],
                                       spr[l][7],//- /*width */
                                       spr[l][8]);//- /*height*/
                                }
                                else
                                {
                                    g.drawImage(image_data[spr[l][4]],
                                       ((spr[l][SPR_IDX_PLUS_X] + spr[l][SPR_IDX_GIF_OFFSET_X]) / 1),
                                       ((spr[l][SPR_IDX_PLUS_Y] + spr[l][SPR_IDX_GIF_OFFSET_Y]) / 1),
                                       144);
                                }//- /*else*/
                                break;
                            }//- /*DRAW_IMAGE*/

                        //DRAW_STRING
                        case 1:
                            // Kind 1 only sets the colour and calls print, which has an empty
                            // body, so no text appears for these slots.
                            MKsetColor(spr[l][5]);
                            print("ATTEMPT TO DRAW STRING: GS(" + gameState + ") GSS(" + gameSubState + ")");

                            break;

                        //FILL_RECT
                        case 2:
                            {
                                MKsetColor(spr[l][5]);
                                g.fillRect((spr[l][SPR_IDX_PLUS_X] + spr[l][SPR_IDX_GIF_OFFSET_X]),
                                            spr[l][SPR_IDX_PLUS_Y] + spr[l][SPR_IDX_GIF_OFFSET_Y],
                                            spr[l][7],//- /*w*/
                                            spr[l][8]);//- /*h*/

                                break;
                            }//- /*FILL_RECT*/

                        //DRAW_OFFSCR
                        case 3:
                            {
                                // The offscreen image follows the same region-or-whole rule as
                                // kind 0.
                                if ((spr[l][2] & 8) != 0)
                                {

                                    MKdrawImage(g, offscr_img,
                                        spr[l][SPR_IDX_PLUS_X] + spr[l][SPR_IDX_GIF_OFFSET_X],
                                        spr[l][SPR_IDX_PLUS_Y] + spr[l][SPR_IDX_GIF_OFFSET_Y],
                                        spr[l][5],
                                        spr[l][6],
                                        spr[l][7],//- /*w*/
                                        spr[l][8]);//- /*h*/
                                }
                                else
                                {
                                    g.drawImage(offscr_img,
                                        ((spr[l][SPR_IDX_PLUS_X] + spr[l][SPR_IDX_GIF_OFFSET_X]) / 1),
                                        ((spr[l][SPR_IDX_PLUS_Y] + spr[l][SPR_IDX_GIF_OFFSET_Y]) / 1),
                                        144);
                                }
                                break;
                            }//- /*DRAW_OFFSCR*/

                        //DRAW_REGION
                        case 4:
                            {
                                MKsetColor(spr[l][5]);
                                // The outline rectangle uses only the PLUS fields; unlike the
                                // other kinds, it ignores the GIF offsets.
                                g.drawRect(spr[l][SPR_IDX_PLUS_X] / 1, spr[l][SPR_IDX_PLUS_Y] / 1, spr[l][7] / 1, spr[l][8] / 1);
                                break;
                            }//- /*DRAW_REGION*/
                    }//- /*switch*/
                }//- /*if*/
            }//- /*for*/

            // A fixed 240x240 clip is used for the flash, regardless of scr_width.
            g.setClip(0, 0, 240, 240);
            if (explode)
            {
                // The white rectangle starts two pixels above the bottom of images 51 and 26
                // stacked. It is filled only for the listed runCounter ranges, and the gaps
                // between them (such as 4, 7 and 11) leave the frame unfilled, which makes it
                // flicker.
                int y0 = image_data[51].Height + image_data[26].Height - 2;
                g.setColor(0xffffff);
                if (runCounter > 0 && runCounter < 1)
                {
                    g.fillRect(0, y0, offscr_img.Width, offscr_img.Height);
                }
                else if (runCounter >= 2 && runCounter < 4)
                {
                    g.fillRect(0, y0, offscr_img.Width, offscr_img.Height);
                }
                else if (runCounter >= 5 && runCounter < 7)
                {
                    g.fillRect(0, y0, offscr_img.Width, offscr_img.Height);
                }
                else if (runCounter >= 8 && runCounter < 11)
                {
                    g.fillRect(0, y0, offscr_img.Width, offscr_img.Height);
                }
                else if (runCounter >= 12)
                {
                    g.fillRect(0, y0, offscr_img.Width, offscr_img.Height);
                }
            }
            g.translate(-XO, -trans);
            // Restores the trans value that was zeroed for landscape drawing above.
            if (bLandscapeMode)
            {
                trans = tmpTrans; //cannot scroll vertically in game landscape mode
            }

            // Touch box 3 covers the offscreen play image. Its Y ignores trans in landscape mode
            // to match the zeroed trans used for drawing.
            touchBoxLocX[3] = XO; touchBoxLocY[3] = (!bLandscapeMode ? trans : 0) + image_data[51].Height + image_data[26].Height - 2; touchBoxSizeX[3] = NA; touchBoxSizeY[3] = offscr_img.Height;
            // Boxes 4 to 8 follow sprites 26 to 30 as 16x16 hit areas for the five item slots.
            // Empty item slots are moved to -1 with zero size.
            for (i2 = 0; i2 < 5; i2++)
            {
                if (item_list[0][i2] != 0)
                {
                    this.touchBoxLocX[4 + i2] = XO + spr[26 + i2][SPR_IDX_PLUS_X] + spr[26 + i2][SPR_IDX_GIF_OFFSET_X];
                    this.touchBoxLocY[4 + i2] = (!bLandscapeMode ? trans : 0) + spr[26 + i2][SPR_IDX_PLUS_Y] + spr[26 + i2][SPR_IDX_GIF_OFFSET_Y];
                    this.touchBoxSizeX[4 + i2] = 16;
                    this.touchBoxSizeY[4 + i2] = 16;
                }
                else
                {
                    this.touchBoxLocX[4 + i2] = -1;
                    this.touchBoxLocY[4 + i2] = -1;
                    this.touchBoxSizeX[4 + i2] = 0;
                    this.touchBoxSizeY[4 + i2] = 0;
                }
            }
            // Ten touch boxes are in use.
            this.touchBoxNum = 10;

            //Must draw touch input overlay items AFTER all the sprites are drawn to screen                       
            //In-game monitor
            if (gameSubState == 3 || gameState == 8)
            {
                g.setColor(0xc8d0a0);



                // The text box lies between soft key images 4 and 7, and text starts at the right
                // edge of image 4.
                int textboxWidth = scr_width - softKeyImages[4].Width - softKeyImages[7].Width;
                // monitorTop is just below the play image, one pixel under the header image, so
                // the panel fills the rest of the screen.
                int monitorTop = trans + image_data[51].Height + 1 + offscr_img.Height;

                drawMonitor(0, monitorTop, scr_width, scr_height - monitorTop);

                // Ending text is shown only in area 49 with event_list[30][6] equal to 1 and no
                // explosion; in every other case the method returns once the panel is drawn.
                if (area_no == 49 && event_list[30][6] == 1 && !explode)
                {
                    endingText = readTaggedString(text[100]);
                    string[] strEndingText = gameFont.splitString(endingText, textboxWidth, FONT_MENU_FONT);

                    int monitorHeight = (scr_height - monitorTop - (monTileTop.Height * 2));

                    int line_no;

                    // Each line takes font height plus 2 pixels. With 16-pixel lines, 6 lines (96)
                    // fit a 100-pixel panel and are drawn from the panel top plus the top tile
                    // height.
                    if ((monitorHeight) > (strEndingText.Length * (gameFont.getHeight(FONT_MENU_FONT) + 2)))
                    {
                        textHeight = monitorTop + monTileTop.Height;

                        for (line_no = 0; line_no < strEndingText.Length; line_no++)
                        {
                            gameFont.drawString(
                                        g, strEndingText[line_no],
                                        softKeyImages[4].Width,
                                        textHeight,
                                        textboxWidth,
                                        8, FONT_MENU_FONT);

                            textHeight += gameFont.getHeight(FONT_MENU_FONT) + 2;
                        }//- /*for*/


                        // Returning here skips the scrolling block, which only runs for text
                        // taller than the panel.
                        return;
                    }
                    else
                    {
                        //Scroll text
                        i3 = monitorTop - (((strEndingText.Length * (gameFont.getHeight(FONT_MENU_FONT) + 2))
                                        - monitorHeight) + monTileTop.Height);
                    }
                }
                else
                {
                    return;
                }

                //Draw scrolling text
                if (area_no == 49 && event_list[30][6] == 1 && !explode)
                {
                    string[] strEndingText = gameFont.splitString(readTaggedString(text[100]), textboxWidth, FONT_MENU_FONT);

                    textHeight = (trans + image_data[51].Height + 1 + offscr_img.Height)
                                   - (strEndingText.Length * (gameFont.getHeight(FONT_MENU_FONT) + 2));

                    // A positive i3 redraws the panel from i3 down and starts the text under its
                    // top tile. Otherwise the text starts at textHeight, ending where the play
                    // image ends.
                    if (i3 > 0)//Lack of vertical room
                    {
                        drawMonitor(0, i3, scr_width, scr_height - i3);
                        i3 += monTileTop.Height;
                    }
                    else
                    {
                        i3 = textHeight;
                    }

                    for (i1 = 0; i1 < strEndingText.Length; i1++)
                    {
                        gameFont.drawString(
                               g, strEndingText[i1],
                               softKeyImages[4].Width,
                               i3,
                               textboxWidth,
                               8, FONT_MENU_FONT);

                        i3 += (gameFont.getHeight(FONT_MENU_FONT) + 2);
                    }//- /*for*/
                }


            }//- /*if*/
        }

        /// <summary>
        /// Plays a sound once (bLoopSong false). Nothing plays in gameState 2, for numbers above 8,
        /// or when option_data[1] is 1.
        /// </summary>
        private void playSound(int snd)
        {
            if (gameState == 2)
            {
                return;
            }
            if (snd > 8)
            {
                return;
            }
            switch (snd)
            {
                case 9:
                case 11:
                case 12:
                case 13:
                case 14:
                case 18:
                    return;
            }
            if (option_data[1] != 1)
            {

                if ((option_data[1] == 1) || (gameState != 2))
                {
                    this.bLoopSong = false;
                    this.mPlay(snd, 1);
                }//- /*if*/
            }//- /*if*/
        }//playSound()

        /// <summary>
        /// Only one sound is tracked, so any allowed number stops whatever is playing. The method
        /// returns false for numbers above 8 or if stop throws, and true otherwise, even when
        /// nothing was playing.
        /// </summary>
        public bool stopSound(int snd)
        {
            if (snd > 8)//SE1=8
            {
                return false;
            }

            switch (snd)
            {

                case 9:
                case 11:
                case 12:
                case 13:
                case 14:
                case 18:
                    return false;
            }//- /*switch*/

            try
            {
                if (this.sound != null)
                {
                    this.sound.stop();
                    this.sound = null;
                }//- /*if*/
            }//- /*try*/

            catch (Exception e)
            {
                return false;
            }//- /*catch*/

            return true;

        }//stopSound()

        /// <summary>
        /// Unlike stopSound, this does no number check and catches nothing.
        /// </summary>
        public void stopAllSound()
        {
            if (this.sound != null)
            {
                this.sound.stop();
                this.sound = null;
            }//- /*if*/
        }//stopAllSound();

        /// <summary>
        /// Background music plays only when option_data[1] is 0, so a value of 0 enables music and
        /// effects, 1 disables both, and any other value allows effects only. lastSound keeps the
        /// number so the track can be identified later.
        /// </summary>
        private void playBGM(int snd)
        {
            if (option_data[1] == 0)
            {
                this.bLoopSong = true;
                this.lastSound = (sbyte)snd;
                this.mPlay(snd, 1);
            }//- /*if*/
        }//playBGM()

        /// <summary>
        /// Fills image_data[0..83] from "&lt;index&gt;.png" resources.
        /// </summary>
        private void loadImage()
        {
            bool blnIsReversed;

            // Load image data from resources
            for (int i = 0; i < 84; i++)
            {
                blnIsReversed = false;

                for (int j = 0; j < reverseList.Length; j++)
                {
                    if (i == reverseList[j])
                    {
                        blnIsReversed = true;
                        break;
                    }
                }

                // if image is reversed then load it as reversed
                if (blnIsReversed)
                {
                    // A listed index is built from the image one number lower, copied with
                    // transform argument 2, so that index has no file of its own.
                    CCImage reversedImage = createImageFromResource((i - 1) + ".png");
                    image_data[i] = CCImage.createImage(reversedImage, 0, 0, reversedImage.Width, reversedImage.Height, 2);               
                    reversedImage = null;
                }//- /*if*/
                else
                {
                    image_data[i] = createImageFromResource(i + ".png");
                }//- /*else*/
            }//- /*for*/
        }

        /// <summary>
        /// Replaces the area-specific images using list file list_no, a sequence of 16-bit image
        /// numbers.
        /// </summary>
        private void loadImage(int list_no)
        {
            sbyte[] buf = spdLoadData("biob", list_no);
            bool blnIsReversed;
            int cnt = buf.Length / 2;

            // Slots 104 to 159 are cleared first, except in tutorial mode, where the loop breaks
            // at once and keeps them.
            for (int i = 104; i < 160; i++)
            {
                if (tutorial)
                {
                    break;
                }

                if (image_data[i] != null)
                {
                    image_data[i] = null;
                }//- /*if*/
            }//- /*for*/

            // Load listed image data from resources
            for (int i = 0; i < cnt; i++)
            {
                blnIsReversed = false;

                for (int j = 0; j < reverseList.Length; j++)
                {
                    // The image number read from the list is checked against reverseList, the same
                    // test loadImage() uses.
                    if ((spdByteToLong(buf, i * 2, 2)) == reverseList[j])
                    {
                        blnIsReversed = true;
                        break;
                    }
                }

                // if image is reversed then load it as reversed
                if (blnIsReversed)
                {
                    CCImage reversedImage = createImageFromResource(((int)spdByteToLong(buf, i * 2, 2) - 1) + ".png");
                    // The n-th listed image goes into slot 108+n, so the list must be short enough
                    // to stay inside image_data.
                    image_data[i + 108] = CCImage.createImage(reversedImage, 0, 0, reversedImage.Width, reversedImage.Height, 2);
                    reversedImage = null;
                }//- /*if*/
                else
                {
                    image_data[i + 108] = createImageFromResource(((int)spdByteToLong(buf, i * 2, 2)) + ".png");
                }//- /*else*/
            }//- /*for*/
        }//loadImage()

        /// <summary>
        /// Splits a .dat resource into rows of cnt bytes. A trailing partial row is dropped, and a
        /// missing file makes buf null, so buf.Length throws to the caller.
        /// </summary>
        private sbyte[][] loadBinaly(int num, int cnt)
        {
            sbyte[] buf = spdLoadData("biob", num);
            int data_cnt = buf.Length / cnt;
            int buff_pos = 0;

            sbyte[][] ret = Utilities.create2DJaggedSByteArray(data_cnt, cnt);

            for (int i = 0; i < data_cnt; i++)
            {
                Array.Copy(buf, buff_pos, ret[i], 0, cnt);
                buff_pos += cnt;
            }//- /*for*/

            return ret;
        }//loadBinaly()

        /// <summary>
        /// Splits a .dat resource into rows of cnt 16-bit little-endian values. Any failure,
        /// including a missing file, is caught and leaves ret null.
        /// </summary>
        private short[][] loadBinalyShort(int num, int cnt)
        {
            short[][] ret = null;

            try
            {
                sbyte[] buf = spdLoadData("biob", num);
                int data_cnt = buf.Length / 2 / cnt;
                int buff_pos = 0;

                ret = Utilities.create2DJaggedShortArray(data_cnt, cnt);

                for (int i = 0; i < data_cnt; i++)
                {
                    for (int j = 0; j < cnt; j++)
                    {
                        // Each value is read unsigned and then narrowed to short, so 0x8000 and
                        // above come out negative (0xFFFF becomes -1).
                        ret[i][j] = (short)spdByteToLong(buf, buff_pos * 2, 2);
                        buff_pos++;
                    }//- /*for*/
                }//- /*for*/
            }//- /*try*/

            catch (Exception e)
            {
            }//- /*catch*/

            return ret;
        }//loadBinalyShort()

        /// <summary>
        /// Takes pixel coordinates, clamps them to the map, and divides by 15 to get a tile. The
        /// result is 1 shifted left by the tile's top four bits: a tile 0x3xxx gives 8, and a top
        /// nibble of 0 gives 1. Callers can OR masks of these flags.
        /// </summary>
        private int collisionMap(int x, int y)
        {
            //- X, Y range check
            if (x < 0)
            {
                x = 0;
            }//- /*if*/
            if (x > ((map_x_num - 1) * 15))
            {
                x = (map_x_num - 1) * 15;
            }//- /*if*/
            if (y < 0)
            {
                y = 0;
            }//- /*if*/
            if (y > ((map_y_num - 1) * 15))
            {
                y = (map_y_num - 1) * 15;
            }//- /*if*/

            //- Check map data
            return (1 << (((ushort)(map_data[x / 15][y / 15] & 0xf000)) >> 12));
        }

        /// <summary>
        /// Walks a line between two tiles, given in tile units rather than pixels, and returns the
        /// first tile whose flag is not 1. It returns {flag, x*15, y*15}; if every tile has flag 1,
        /// the result is {1, 0, 0}.
        /// </summary>
        private int[] collisionMap(int x1, int y1, int x2, int y2)
        {
            int sx = 0, sy = 0;
            int dx, dy, err, change;
            int[] retl = new int[3];


            // All four coordinates are clamped to the map, so a line leaving the map runs along
            // its edge.
            if (x1 < 0)
            {
                x1 = 0;
            }//- /*if*/
            if (x1 > (map_x_num - 1))
            {
                x1 = map_x_num - 1;
            }//- /*if*/
            if (y1 < 0)
            {
                y1 = 0;
            }//- /*if*/
            if (y1 > (map_y_num - 1))
            {
                y1 = map_y_num - 1;
            }//- /*if*/
            if (x2 < 0)
            {
                x2 = 0;
            }//- /*if*/
            if (x2 > (map_x_num - 1))
            {
                x2 = (map_x_num - 1);
            }//- /*if*/
            if (y2 < 0)
            {
                y2 = 0;
            }//- /*if*/
            if (y2 > (map_y_num - 1))
            {
                y2 = map_y_num - 1;
            }//- /*if*/

            dx = Math.Abs(x2 - x1);

            dy = Math.Abs(y2 - y1);

            // The start tile is checked first, so a blocked start returns at once without tracing.
            retl[0] = (1 << (((ushort)(map_data[x1][y1] & 0xf000)) >> 12));
            if (retl[0] != 1)
            {
                retl[1] = x1 * 15;
                retl[2] = y1 * 15;

                return retl;
            }//- /*if*/

            //- Calculate middle coordinate
            if (dx > dy)
            {
                //- dx-axis increment system
                sy = ((y1 < y2) ? 1 : -1);
                // Bresenham stepping along the longer axis. From (0,0) to (4,2), dx is 4, dy is 2
                // and change starts at 2; the tiles checked are (1,0), (2,1), (3,1) and (4,2).
                change = (dx >> 1);
                if (x1 < x2)
                {
                    for (x1 = x1 + 1; x1 <= x2; x1++)//do the actual ray trace
                    {
                        if ((change = change - dy) < 0)
                        {
                            change += dx;
                            y1 += sy;
                        }

                        retl[0] = (1 << (((ushort)(map_data[x1][y1] & 0xf000)) >> 12));


                        if (retl[0] != 1)
                        {
                            retl[1] = x1 * 15;
                            retl[2] = y1 * 15;

                            return retl;
                        }//- /*if*/
                    }//- /*for*/
                }
                else
                {
                    // The same trace, stepping toward smaller x.
                    for (x1 = x1 - 1; x1 >= x2; x1--)//
                    {
                        if ((change = change - dy) < 0)
                        {
                            change += dx;
                            y1 += sy;
                        }//- /*if*/


                        retl[0] = (1 << (((ushort)(map_data[x1][y1] & 0xf000)) >> 12));

                        if (retl[0] != 1)
                        {
                            retl[1] = x1 * 15;
                            retl[2] = y1 * 15;
                            return retl;
                        }//- /*if*/
                    }//- /*for*/
                }

            }//- /*if*/
            else
            {
                //
                //- dy-axis increment system
                sx = ((x1 < x2) ? 1 : -1);
                // Used when dy is at least dx, so a zero-length line lands here and checks only
                // the start tile.
                change = (dy >> 1);

                if (y1 < y2)
                {
                    for (y1 = y1 + 1; y1 <= y2; y1++)
                    {
                        if ((change = change - dx) < 0)
                        {
                            change += dy;
                            x1 += sx;
                        }//- /*if*/


                        retl[0] = (1 << (((ushort)(map_data[x1][y1] & 0xf000)) >> 12));

                        if (retl[0] != 1)
                        {
                            retl[1] = x1 * 15;
                            retl[2] = y1 * 15;
                            return retl;
                        }//- /*if*/
                    }//- /*for*/
                }
                else
                {
                    for (y1 = y1 - 1; y1 >= y2; y1--)
                    {
                        if ((change = change - dx) < 0)
                        {
                            change += dy;
                            x1 += sx;
                        }//- /*if*/


                        retl[0] = (1 << (((ushort)(map_data[x1][y1] & 0xf000)) >> 12));

                        if (retl[0] != 1)
                        {
                            retl[1] = x1 * 15;
                            retl[2] = y1 * 15;
                            return retl;
                        }//- /*if*/
                    }//- /*for*/
                }
            }//- /*else*/

            return retl;
        }//collisionMap()

        /// <summary>
        /// "biom" selects "&lt;n&gt;.map"; every other name, "biob" included, selects
        /// "&lt;n&gt;.dat".
        /// </summary>
        public sbyte[] spdLoadData(string spd_data_name, int data_num)
        {
            sbyte[] ret = null;

            if (spd_data_name.Equals("biob"))
            {
                ret = dataRead(data_num + ".dat");
            }//- /*if*/
            else if (spd_data_name.Equals("biom"))
            {
                ret = dataRead(data_num + ".map");
            }//- /*else*/
            else
            {
                ret = dataRead(data_num + ".dat");
            }//- /*else*/

            return ret;
        }//spdLoadData()

        /// <summary>
        /// Builds an unsigned little-endian value from cnt bytes; &amp; 0xff stops sign extension.
        /// The bytes {0x34, 0x12} give 0x1234, which is 4660.
        /// </summary>
        public long spdByteToLong(sbyte[] data, int start_pos, int cnt)
        {
            long ret = 0;
            int pow256 = 0;

            for (int i = 0; i < cnt; i++)
            {
                ret += ((long)(data[start_pos + i] & 0xff)) << pow256;
                pow256 += 8;
            }//- /*for*/

            return ret;
        }//spdByteToLong()

        /// <summary>
        /// Inverse of spdByteToLong: it writes the low cnt bytes of src least significant first,
        /// and the ulong cast keeps the shift unsigned.
        /// </summary>
        public void spdLongToByte(long src, sbyte[] dist, int start_pos, int cnt)
        {
            int pow256 = 0;

            for (int i = 0; i < cnt; i++)
            {
                dist[start_pos + i] = (sbyte)(((long)((ulong)src >> pow256)) & 0xff);
                pow256 += 8;
            }//- /*for*/
        }//spdLongToByte()

        /// <summary>
        /// softKey is 1-based. An out-of-range key throws inside the try and is passed to print,
        /// which has an empty body.
        /// </summary>
        private void setSoftLabel(sbyte softKey, sbyte label)
        {
            try
            {
                softLabels[softKey - 1] = label;

            }//- /*try*/

            catch (Exception e)
            {
                print("" + e);
            }//- /*catch*/
        }

        /// <summary>
        /// Draws part of img at screen position (sx, sy), taking a w x h region from source offset
        /// (x, y) with transform 0. Width and height are clamped to the image, and the offset is
        /// pulled back to keep the region inside it: a 32-wide image with x 20 and w 16 uses x 16.
        /// </summary>
        public void MKdrawImage(CCGraphics gObj, CCImage img,
                                 int sx, int sy, int x, int y,
                                 int w, int h)
        {
            int img_sx = (int)sx / 1;
            int img_sy = (int)sy / 1;
            int img_x = (int)x / 1;
            int img_y = (int)y / 1;
            int img_w = (int)w / 1;
            int img_h = (int)h / 1;

            if (img_w > img.Width)
            {
                img_w = img.Width;
            }//- /*if*/
            if (img_h > img.Height)
            {
                img_h = img.Height;
            }//- /*if*/
            if ((img_x + img_w) > img.Width)
            {
                img_x = img.Width - img_w;
            }//- /*if*/
            if ((img_y + img_h) > img.Height)
            {
                img_y = img.Height - img_h;
            }//- /*if*/

            // Drawing errors are swallowed, so a bad region draws nothing.
            try
            {
                gObj.drawRegion(img, img_x, img_y, img_w, img_h, 0, img_sx, img_sy, 144);
            }//- /*try*/

            catch (Exception e)
            {
            }//- /*catch*/
        }//MKdrawImage()

        /// <summary>
        /// The argument roles are swapped compared with MKdrawImage: (sx, sy) is the source offset
        /// and (x, y) the destination. It also passes a transform tr, and the clamping applies to
        /// the source offset.
        /// </summary>
        public void MKdrawRegion(CCGraphics gObj, CCImage img,
				     int sx, int sy, int x, int y,
				     int w, int h, int tr)
        {
            int img_sx = (int)sx / 1;
            int img_sy = (int)sy / 1;
            int img_x = (int)x / 1;
            int img_y = (int)y / 1;
            int img_w = (int)w / 1;
            int img_h = (int)h / 1;

            if (img_w > img.Width)
            {
                img_w = img.Width;
            }//- /*if*/
            if (img_h > img.Height)
            {
                img_h = img.Height;
            }//- /*if*/
            if ((img_sx + img_w) > img.Width)
            {
                img_sx = img.Width - img_w;
            }//- /*if*/
            if ((img_sy + img_h) > img.Height)
            {
                img_sy = img.Height - img_h;
            }//- /*if*/

            try
            {
                gObj.drawRegion(img, img_sx, img_sy, img_w, img_h, tr, img_x, img_y, 144);
            }
            catch (Exception e)
            {
                Console.WriteLine("imgHeight=" + img.Height + " imgWidth=" + img.Width);
            }
        }//MKdrawRegion()

        /// <summary>
        /// Maps a 16-entry palette index to RGB. An index outside 0 to 15 leaves the current colour
        /// unchanged. Entries 2 and 10 share one colour, as do 5 and 13.
        /// </summary>
        public void MKsetColor(int col)
        {
            switch (col)
            {
                //BLACK
                case 0:
                    g.setColor(0, 0, 0);
                    break;

                //BLUE
                case 1:
                    g.setColor(0, 0, 255);
                    break;

                //GREEN
                case 2:
                    g.setColor(0, 128, 0);
                    break;

                //CYAN
                case 3:
                    g.setColor(0, 255, 255);
                    break;

                //RED1
                case 4:
                    g.setColor(255, 0, 0);
                    break;

                //PURPLE
                case 5:
                    g.setColor(128, 0, 128);
                    break;

                //YELLOW
                case 6:
                    g.setColor(255, 255, 0);
                    break;

                //WHITE
                case 7:
                    g.setColor(255, 255, 255);
                    break;

                //GRAY
                case 8:
                    g.setColor(128, 128, 128);
                    break;

                //DARK_BLUE
                case 9:
                    g.setColor(0, 0, 128);
                    break;

                //DARK GREEN
                case 10:
                    g.setColor(0, 128, 0);
                    break;

                //DARK_CYAN	
                case 11:
                    g.setColor(0, 128, 128);
                    break;

                //RED2
                case 12:
                    g.setColor(128, 0, 0);
                    break;

                //DARK_PURPLE
                case 13:
                    g.setColor(128, 0, 128);
                    break;

                //DARK_YELLOW
                case 14:
                    g.setColor(128, 128, 0);
                    break;

                //LITE_GRAY
                case 15:
                    g.setColor(192, 192, 192);
                    break;
            }//- /*switch*/
        }//MKsetColor()

        /// <summary>
        /// Reads the highest-numbered record of record store dataname into a buffer of SPSIZE
        /// bytes. Errors are logged and the defaults kept.
        /// </summary>
        private sbyte[] readTimes(int SPSIZE, string dataname)
        {
            int numRecords = 0;
            sbyte[] sp_data = new sbyte[SPSIZE];

            // For option_data, bytes 4 and 5 are preset before the read, so these values survive
            // when there is no record or the read fails.
            if (dataname.Equals("option_data"))
            {
                sp_data[(0 + 4)] = (sbyte)(-1);
                sp_data[(1 + 4)] = (sbyte)(-2);
            }//- /*if*/

            try
            {
                RecordStore myRS = RecordStore.openRecordStore(dataname, true);

                numRecords = myRS.getNumRecords();

                if (numRecords != 0)
                {
                    myRS.getRecord(numRecords, sp_data, 0);
                }//- /*if*/

                myRS.closeRecordStore();
            }//- /*try*/

            catch (Exception e)
            {
                Console.WriteLine("ex: " + e.ToString());
            }//- /*catch*/

            sbyte[] ret = new sbyte[SPSIZE];
            Array.Copy(sp_data, 0, ret, 0, SPSIZE);

            bool isEmpty = true;

            // A save whose first 64 bytes are all zero counts as no save and yields null, so
            // SPSIZE must be at least 64 for "save_data".
            if (dataname.Equals("save_data"))
            {
                for (int i = 0; i < 64; i++)
                {
                    if (ret[i] != 0)
                    {
                        isEmpty = false;
                    }//- /*if*/
                }//- /*for*/

                if (isEmpty)
                {
                    return null;
                }//- /*if*/
                else
                {
                    return ret;
                }
            }
            else
            {
                return ret;
            }
        }//readTimes()

        /// <summary>
        /// Stores savedata as the record of dataname.
        /// </summary>
        private void writeTimes(sbyte[] savedata, string dataname)
        {
            int SPSIZE = savedata.Length;
            sbyte[] sp_data = new sbyte[SPSIZE];

            try
            {
                RecordStore myRS = RecordStore.openRecordStore(dataname, true);

                int numRecords = myRS.getNumRecords();

                if (numRecords != 0)
                {
                    myRS.getRecord(numRecords, sp_data, 0);
                }//- /*if*/

                myRS.closeRecordStore();
            }//- /*try*/

            catch (Exception e)
            {
                Console.WriteLine("ex: " + e.ToString());
            }//- /*catch*/

            try
            {
                // savedata fills all SPSIZE bytes of sp_data, so it is the full content of what
                // gets written.
                Array.Copy(savedata, 0, sp_data, 0, SPSIZE);
            }//- /*try*/

            catch (Exception e)
            {
                Console.WriteLine("ex: " + e.ToString());
            }//- /*catch*/

            try
            {
                RecordStore myRS = RecordStore.openRecordStore(dataname, true);

                int numRecords = myRS.getNumRecords();

                // Exactly one record is overwritten in place; with none, or with several, a new
                // record is added. Because readTimes reads the highest-numbered record, it sees
                // the newest one.
                if (numRecords == 1)
                {
                    myRS.setRecord(1, sp_data, 0, SPSIZE);
                }//- /*if*/
                else
                {
                    myRS.addRecord(sp_data, 0, SPSIZE);
                }//- /*else*/
                myRS.closeRecordStore();
            }//- /*try*/

            catch (Exception e)
            {
                Console.WriteLine("ex=" + e.ToString());
            }//- /*catch*/
        }//writeTimes()

        /// <summary>
        /// Reads a whole resource byte by byte into memory and returns it as sbyte[]. It returns
        /// null when the resource is missing or any read fails.
        /// </summary>
        public sbyte[] dataRead(string str)
        {
            sbyte[] ret = null;
            DataInputStream d;

            try
            {
                MemoryStream byteArray = new MemoryStream();

                Stream stream = getResourceAsStream(str);
                if (stream == null)
                {
                    return null;
                }
                d = new DataInputStream(stream);

                int x = -1;
                while ((x = d.read()) != -1)
                {
                    byteArray.WriteByte((Byte)x);
                }

                d.close();
                d = null;

                ret = Utilities.convertByteArrayToSByteArray(byteArray.ToArray());
                byteArray.Close();
            }//- /*try*/

            catch (Exception exc)
            {
            }//- /*catch*/

            return ret;
        }//dataRead()

        /// <summary>
        /// print and alert have empty bodies, so every message passed to them is discarded.
        /// </summary>
        public static void print(string str)
        {
        }
        public static void alert(string str)
        {
        }

        /// <summary>
        /// On hide during active play (gameState 2, subState 3, player_stat not 512), the current
        /// states are saved and gameState 12 is entered with the menu index reset.
        /// </summary>
        public void hideNotify()
        {

            if (gameState == 2
                && gameSubState == 3
                && player_stat != 512)
            {
                prevGameState = gameState;
                prevGameSubState = gameSubState;
                gameState = 12;
                gameSubState = 0;
                this.optionsLastIndex = 0;
            }
            else if (gameState == 8)
            {
                // From gameState 8, the state saved before 8 becomes the next state, so leaving 12
                // can go on past 8. Then 8 itself is saved as the previous state.
                nextGameState = prevGameState;
                nextGameSubState = prevGameSubState;
                prevGameState = gameState;
                prevGameSubState = gameSubState;
                gameState = 12;
                gameSubState = 0;
                this.optionsLastIndex = 0;
            }

            // In gameState 10, only a flag is raised; the state itself is left unchanged. Sound is
            // stopped in every case.
            if (gameState == 10)
            {
                this.m_receivedInterrupt = true;
            }

            this.stopAllSound();
        }//hideNotify()

        /// <summary>
        /// Restarts music 5 only in gameState 3, and always clears key presses so keys held during
        /// the hide don't stay active.
        /// </summary>
        public void showNotify()
        {
            if (gameState == 3)
            {
                this.playBGM(5);
            }//- /*if*/

            this.clearKeyPress();
        }//showNotify()

        /// <summary>
        /// Blocks the calling thread for time milliseconds.
        /// </summary>
        public void waiting(int time)
        {
            try
            {
                Thread.Sleep(time);
            }
            catch (Exception e)
            {
                print("wait error: " + e);
            }//- /*catch*/
        }

        public void vibrate(int dur)
        {
        }

        /// <summary>
        /// Draws a vertical carousel of up to maxItems entries centred on index, wrapping around
        /// the list. The centre row uses selColour over the highlighter, and rows are fh+5 pixels
        /// apart.
        /// </summary>
        public void drawMenuSelection(string[] items, int x, int y, int index, int maxItems, int fillColour, int textColour, int selColour)
        {
            if (items == null)
                return;

            int fh = gameFont.getHeight(FONT_MENU_FONT);

            if (items.Length < maxItems)
                maxItems = items.Length;

            // An odd row count shifts the block up by half a font height so that the centre row
            // stays centred on y.
            if (maxItems % 2 == 1)
            {
                y -= fh / 2;
            }

            string[] buff = new string[maxItems];

            int half = maxItems / 2;
            int adj;

            if (maxItems % 2 == 0)
            {
                adj = 1;
            }
            else
            {
                adj = 0;
            }


            // The centre row is at half-1 for even counts and at half for odd ones: 4 rows put it
            // at 1, and 5 rows put it at 2.
            int mid = half - adj;

            // Out-of-range indexes are clamped, not wrapped.
            if (index < 0)
                index = 0;
            else if (index >= items.Length)
                index = items.Length - 1;

            buff[mid] = items[index];

            for (int i = mid + 1; i < buff.Length; ++i)
            {
                if ((index + (i - mid)) < items.Length)
                {
                    buff[i] = items[index + (i - mid)];
                }
                else
                {
                    // Rows past the end wrap to the start. With items A to E, 3 rows and index 4,
                    // the rows are D, E, A.
                    buff[i] = items[(i - mid) + (index) - (items.Length)];
                }
            }

            for (int i = mid - 1; i >= 0; i--)
            {
                if ((index - (mid - i)) >= 0)
                {
                    buff[i] = items[index - (mid - i)];
                }
                else
                {
                    // Rows before the start wrap to the end. With index 0 in the same case, the
                    // rows are E, A, B.
                    buff[i] = items[items.Length + (index - (mid - i))];
                }
            }

            this.drawSelectionHighlighter(y, fh, fillColour, selColour);

            for (int i = 0; i < buff.Length; i++)
            {
                // The row above the centre is clipped to the left 84% of the screen and the row
                // below to everything from 16% rightward. Other rows use the clip left by
                // resetClip.
                if (i == mid - 1)
                {
                    g.setClip(0, 0, (scr_width * 84) / 100, scr_height);
                }//- /*if*/
                else if (i == mid + 1)
                {
                    g.setClip((scr_width * 16) / 100, 0, scr_width, scr_height);
                }//- /*else if*/

                if (i == mid)
                {
                    g.setColor(selColour);
                }//- /*if*/
                else
                {

                    // In landscape mode with gameState 1, unselected rows are drawn white instead
                    // of textColour.
                    if ((this.bLandscapeMode) && (gameState == 1))
                    {
                        g.setColor(0xffffff); //white when not selected;
                    }
                    else
                    {
                        g.setColor(textColour);
                    }
                }//- /*else*/

                // Row i is drawn at y - fh/2 + (fh+5)*(i-mid), so rows after the centre sit below
                // it.
                gameFont.drawString(g, buff[i],
                                         x,
                                         y - (fh / 2) + ((fh + 5) * ((mid - i) * (-1))),
                                         scr_width,
                                         8, FONT_MENU_FONT);
                this.resetClip();
            }//- /*for*/
        }//drawMenuSelection()
    }
}
