using System;

namespace Bionic
{
    /// <summary>
    /// Menu drawing, data loading, saving, key bindings and sound helpers that the other parts of
    /// BionicWM call.
    /// </summary>
    public partial class BionicWM
    {
        #region Menu drawing

        /// <summary>
        /// Menu background: black, with the gradient strip tiled along the top.
        /// </summary>
        private void drawGradient()
        {
            resetClip();
            g.setColor(0);
            g.fillRect(0, 0, scr_width, scr_height);
            for (int i = 0; i <= (scr_width / menuGradient.Width); i++)
            {
                g.drawImage(menuGradient, (i * menuGradient.Width), 0, 144);
            }
        }

        /// <summary>
        /// The header bar across the top with the title centred in it, in the current colour.
        /// </summary>
        private void drawMenuHeader(string title)
        {
            for (int i = 0; i < scr_width; i += textBar.Width)
            {
                g.drawImage(textBar, i, 0, 144);
            }
            gameFont.drawString(g, title, 0, (textBar.Height - gameFont.getHeight(FONT_MENU_FONT)) / 2, scr_width, 8, FONT_MENU_FONT);
        }

        private void resetClip()
        {
            g.setClip(0, 0, scr_width, scr_height);
        }

        /// <summary>
        /// The bar behind the selected row, whose centre is y, with an arrow at each side. The
        /// screen above the bar is touch box 3 (up) and the screen below it touch box 2 (down).
        /// </summary>
        private void drawSelectionHighlighter(int y, int h, int fill, int sel)
        {
            int top = y - h / 2 - 3;
            g.setColor(fill);
            g.fillRect(0, top, scr_width, h + 6);
            FennefenUtilities.drawArrow(g, scr_width * 4 / 100, y, FennefenUtilities.ARROW_LEFT, 5, sel);
            FennefenUtilities.drawArrow(g, scr_width * 96 / 100, y, FennefenUtilities.ARROW_RIGHT, 5, sel);

            touchBoxLocX[3] = 0;
            touchBoxLocY[3] = -1;
            touchBoxSizeX[3] = scr_width;
            touchBoxSizeY[3] = top + 1;
            touchBoxLocX[2] = 0;
            touchBoxLocY[2] = top + h + 6;
            touchBoxSizeX[2] = scr_width;
            touchBoxSizeY[2] = scr_height - touchBoxLocY[2];
            touchBoxNum = 4;
        }

        /// <summary>
        /// A black box framed by the monitor tiles; callers put their content inside the tiles,
        /// in the monitor's text colour, which drawScreen sets before calling this.
        /// </summary>
        private void drawMonitor(int x, int y, int w, int h)
        {
            g.setClip(x, y, w, h);
            g.setColor(0);
            g.fillRect(x, y, w, h);
            g.setColor(0xc8d0a0);
            for (int i = x; i < x + w; i += monTileTop.Width)
            {
                g.drawImage(monTileTop, i, y, 144);
                g.drawImage(monTileBottom, i, y + h, 18);
            }
            for (int j = y; j < y + h; j += monTileLeft.Height)
            {
                g.drawImage(monTileLeft, x, j, 144);
                g.drawImage(monTileRight, x + w, j, 160);
            }
            g.drawImage(monTileTopLeft, x, y, 144);
            g.drawImage(monTileTopRight, x + w, y, 160);
            g.drawImage(monTileBottomLeft, x, y + h, 18);
            g.drawImage(monTileBottomRight, x + w, y + h, 34);
            resetClip();
        }

        private void appendSelectionItems(string item)
        {
            int n = (selectionItems == null) ? 0 : selectionItems.Length;
            string[] items = new string[n + 1];
            if (n > 0)
            {
                Array.Copy(selectionItems, items, n);
            }
            items[n] = item;
            selectionItems = items;
        }

        /// <summary>
        /// The texts carry the key-icon characters themselves, which the font draws as icons, so
        /// no tag needs expanding.
        /// </summary>
        private string readTaggedString(string s)
        {
            return s;
        }

        /// <summary>
        /// The display name of a key bit; -1 is an empty slot.
        /// </summary>
        private string getKeyName(int keyBit)
        {
            if (keyBit == -1)
            {
                return text[187];
            }
            if (keyBit <= KEY_9)
            {
                return text[185] + " " + keyBit;
            }
            switch (keyBit)
            {
                case KEY_STAR: return "*";
                case KEY_POUND: return "#";
                case KEY_UP: return text[116];
                case KEY_DOWN: return text[117];
                case KEY_LEFT: return text[118];
                case KEY_RIGHT: return text[119];
                case KEY_FIRE: return text[120];
            }
            return text[186];
        }

        #endregion

        #region Data

        /// <summary>
        /// Rows of cnt little-endian shorts from a named resource, as loadBinalyShort reads the
        /// numbered ones; null when the resource is missing.
        /// </summary>
        private short[][] loadShortData(string file, int cnt)
        {
            sbyte[] buf = dataRead(file);
            if (buf == null)
            {
                return null;
            }
            short[][] ret = Utilities.create2DJaggedShortArray(buf.Length / 2 / cnt, cnt);
            for (int i = 0; i < ret.Length; i++)
            {
                for (int j = 0; j < cnt; j++)
                {
                    ret[i][j] = (short)spdByteToLong(buf, (i * cnt + j) * 2, 2);
                }
            }
            return ret;
        }

        private short[][] loadEnemySet(string file)
        {
            return loadShortData(file, 9);
        }

        /// <summary>
        /// The tutorial's enemy set.
        /// </summary>
        private short[][] loadEnemySet()
        {
            return loadShortData("enemy_set_tutorial.dat", 9);
        }

        /// <summary>
        /// Image ids that are drawn as the mirrored copy of the image before them.
        /// </summary>
        private short[] loadReverseList()
        {
            short[][] rows = loadShortData("reverse_list.dat", 1);
            short[] ret = new short[(rows == null) ? 0 : rows.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = rows[i][0];
            }
            return ret;
        }

        #endregion

        #region Save

        /// <summary>
        /// Writes the save in the layout that the title's CONTINUE reads back; byte 64, the
        /// tutorial flag, is kept.
        /// </summary>
        private void saveGame()
        {
            if (save_data == null)
            {
                save_data = new sbyte[65];
            }
            save_data[0] = (sbyte)stage_no;
            spdLongToByte(player_exp, save_data, 1, 2);
            save_data[3] = (sbyte)player_next_exp;
            save_data[4] = (sbyte)player_rest;
            int pos = 5;
            for (int i = 0; i < 4; i++)
            {
                Array.Copy(item_list[i], 0, save_data, pos, 5);
                pos += 5;
            }
            Array.Copy(stage_flg, 0, save_data, pos, 20);
            pos += 20;
            save_data[pos++] = (sbyte)event_list[15][6];
            save_data[pos++] = (sbyte)event_list[26][6];
            save_data[pos++] = (sbyte)event_list[36][6];
            writeTimes(save_data, "save_data");
            load_game = 1;
        }

        private void clearSavedData()
        {
            save_data = new sbyte[65];
            writeTimes(save_data, "save_data");
            load_game = 0;
        }

        private void saveLTS()
        {
            lasttimestampbyte = new sbyte[13];
            prepareLastTimeStamp();
            writeTimes(lasttimestampbyte, "lasttimestamp_data");
        }

        #endregion

        #region Keys

        /// <summary>
        /// Default bindings, two key bits an action (-1 for none), in the order of the key_*
        /// masks: up, down, left, right, wire, fire, item, wire up, wire forward, wire crouch and
        /// fire crouch. The left soft key also grapples, as its label in play says.
        /// </summary>
        private void resetKeys()
        {
            keyActions = new int[][] {
                new int[] { KEY_UP, -1 }, new int[] { KEY_DOWN, -1 }, new int[] { KEY_LEFT, -1 },
                new int[] { KEY_RIGHT, -1 }, new int[] { KEY_POUND, KEY_SOFT1 }, new int[] { KEY_FIRE, -1 },
                new int[] { KEY_STAR, -1 }, new int[] { -1, -1 }, new int[] { -1, -1 },
                new int[] { -1, -1 }, new int[] { -1, -1 } };
            setKeys();
        }

        private void setKeys()
        {
            int[] masks = new int[keyActions.Length];
            for (int i = 0; i < keyActions.Length; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (keyActions[i][j] != -1)
                    {
                        masks[i] |= 1 << keyActions[i][j];
                    }
                }
            }
            key_up = masks[0];
            key_down = masks[1];
            key_left = masks[2];
            key_right = masks[3];
            key_wire = masks[4];
            key_fire = masks[5];
            key_item = masks[6];
            key_wire_up = masks[7];
            key_wire_forward = masks[8];
            key_wire_crouch = masks[9];
            key_fire_crouch = masks[10];
        }

        /// <summary>
        /// The bindings are stored in option_data from byte 5 on, two bytes an action.
        /// </summary>
        private void setKeyConfig()
        {
            for (int i = 0; i < keyActions.Length; i++)
            {
                option_data[5 + i * 2] = (sbyte)keyActions[i][0];
                option_data[6 + i * 2] = (sbyte)keyActions[i][1];
            }
        }

        private void getKeyConfig()
        {
            keyActions = Utilities.create2DJaggedIntegerArray(11, 2);
            for (int i = 0; i < keyActions.Length; i++)
            {
                keyActions[i][0] = option_data[5 + i * 2];
                keyActions[i][1] = option_data[6 + i * 2];
            }
            setKeys();
        }

        /// <summary>
        /// True when the key is bound already; its slot is kept in duplicateIndex.
        /// </summary>
        private bool checkDuplicateKey(int keyBit)
        {
            for (int i = 0; i < keyActions.Length; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (keyActions[i][j] == keyBit)
                    {
                        duplicateIndex[0] = i;
                        duplicateIndex[1] = j;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Drops held and pending keys.
        /// </summary>
        private void clearKeyPress()
        {
            iKeyState = 0;
            pad_data = 0;
            prev_pad_data = 0;
            trigger_data = 0;
            proc_pad_data = 0;
            lastPressedKey = Canvas.KEY_NONE;
            lastReleasedKey = Canvas.KEY_NONE;
        }

        #endregion

        #region Sound

        /// <summary>
        /// Nothing to set up: mPlay makes a player for each sound it plays.
        /// </summary>
        private void initSound()
        {
        }

        /// <summary>
        /// Plays the sound at once, stopping the current one. Every caller plays now (mode 1).
        /// </summary>
        private void mPlay(int snd, int mode)
        {
            stopAllSound();
            sound = loadSound(snd);
            sound.start();
        }

        /// <summary>
        /// Nothing is queued, since mPlay plays at once, so there is nothing to pump each tick.
        /// </summary>
        private void paintSound()
        {
        }

        #endregion

        #region Get more games

        /// <summary>
        /// No more-games link: the title menu has no entry that would open it.
        /// </summary>
        private string gmgGetURL()
        {
            return null;
        }

        private bool gmgBrowserDisplay()
        {
            return false;
        }

        /// <summary>
        /// No browser can be opened, so the caller shows its failure screen.
        /// </summary>
        private bool gmgRunGetMoreGames(string url)
        {
            return false;
        }

        #endregion
    }
}
