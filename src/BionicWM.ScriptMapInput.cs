/*
 * Runs a small stack-based bytecode interpreter, loads and draws a tiled stage map, and turns
 * keyboard events into a key bitmask. Execute steps through an int program using the shared
 * register array m_iReg, a call stack m_sAdr and a data stack m_sDat, and hands numbered functions
 * to copro, which reads i0 as the enemy_list index. loadMap must run before initMap and drawMap:
 * it fills map_data, map_img_bank and map_img_w, and renders flipped tiles into rev_img through
 * reverseMapChip. OnKeyDown and OnKeyUp only record the last key. readKey later sets bits in
 * iKeyState through handleKeys and derives pad_data and trigger_data, and releaseKeyStates clears
 * bits.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Bionic
{
	public partial class BionicWM : Form, PlayerListener
	{
		/// <summary>
		/// Each instruction is pCode[iPC] followed by codesize[opcode] operand words, so the next
		/// instruction normally starts right after them. Jump operands hold byte offsets, and
		/// dividing by 4 turns them into indexes into pCode. Opcodes with no case fall through to
		/// the next instruction. The loop stops only when opcode 0 makes iPC negative.
		/// </summary>
		private void  Execute(int[] pCode)
		{
			// Index of the current opcode within pCode.
			int iPC = 0;

			// Equal flag, written only by opcodes 2 and 21 and read by the conditional jumps 3 to
			// 8.
			bool bEQ = false;

			// Less-than flag, set alongside bEQ from the sign of the same difference.
			bool bLT = false;

			// Index of the next instruction. Jumps, calls and returns overwrite it before it is
			// copied into iPC.
			int iEnd = 0;

			// Loop anchor: opcode 30 stores an index here and opcode 31 jumps to it. A call saves
			// it and a return restores it, so each subroutine can have its own anchor.
			int iMethodAdr = 0;

			// Top of the call stack in m_sAdr. Each call pushes two entries; opcode 9 resets it to
			// 0, which drops all pending returns.
			int iSubSp = 0;

			// Data stack pointer into m_sDat. It starts at 0 on every Execute, so values never
			// carry over between runs.
			int iDatSp = 0;
			int x, y, z;
			int tDat = 0;

            for (iPC = 0; iPC >= 0; )
            {
                int opcode = pCode[iPC];

                // Example: if codesize[2] is 2, an opcode 2 at index 10 gives iEnd = 13.
                iEnd = iPC + 1 + codesize[opcode];

                switch (pCode[iPC])
                {

                    case 0:
                        iPC = -1;
                        break;

                    // Compares a register with an immediate value: tDat = register - immediate.
                    // Example: register value 5 and immediate 7 give -2, so bEQ is false and bLT
                    // is true.
                    case 2:
                        tDat = m_iReg[pCode[iPC + 1]];
                        tDat -= pCode[iPC + 2];
                        bEQ = tDat == 0;

                        bLT = (tDat < 0);
                        break;

                    // Jumps when the last compare was not equal. Example: operand 40 gives target
                    // index 10.
                    case 3:
                        if (!bEQ)
                        {
                            iEnd = pCode[iPC + 1] / 4;
                        }
                        break;

                    // Jumps when the last compare was equal.
                    case 4:
                        if (bEQ)
                        {
                            iEnd = pCode[iPC + 1] / 4;
                        }
                        break;

                    // Jumps on strictly less: bLT alone is not enough, because bEQ must also be
                    // false.
                    case 5:
                        if (!bEQ)
                        {
                            if (bLT)
                            {
                                iEnd = pCode[iPC + 1] / 4;
                            }
                        }
                        break;

                    // Jumps on less-or-equal.
                    case 6:
                        if (bEQ || bLT)
                        {
                            iEnd = pCode[iPC + 1] / 4;
                        }
                        break;

                    // Jumps on strictly greater, meaning neither equal nor less.
                    case 7:
                        if (!bEQ && !bLT)
                        {
                            iEnd = pCode[iPC + 1] / 4;
                        }
                        break;

                    // Jumps on greater-or-equal.
                    case 8:
                        if (bEQ || (!bLT))
                        {
                            iEnd = pCode[iPC + 1] / 4;
                        }
                        break;

                    // Unconditional jump that also empties the call stack, so a later opcode 18
                    // has no return address to pop.
                    case 9:
                        iEnd = pCode[iPC + 1] / 4;
                        iSubSp = 0;
                        break;

                    // Plain unconditional jump.
                    case 16:
                        iEnd = pCode[iPC + 1] / 4;
                        break;

                    // Subroutine call: pushes the return index first and then the current loop
                    // anchor. Opcode 18 pops them in the reverse order, so the two opcodes must
                    // stay paired.
                    case 17:
                        m_sAdr[iSubSp++] = iEnd;
                        m_sAdr[iSubSp++] = iMethodAdr;
                        iEnd = pCode[iPC + 1] / 4;
                        break;

                    case 18:
                        iMethodAdr = m_sAdr[--iSubSp];
                        iEnd = m_sAdr[--iSubSp];
                        break;

                    // Pops the top of the data stack into the register named by the operand.
                    case 19:
                        m_iReg[pCode[iPC + 1]] = m_sDat[--iDatSp];
                        break;

                    // Binary operators pop x (the top) and then y, and push y op x, so operands
                    // apply in push order. Example: push 7, push 3, then opcode 21 leaves 4.
                    case 20:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        m_sDat[iDatSp++] = y + x;
                        break;

                    // Subtraction also sets bEQ and bLT from its result, so a conditional jump can
                    // follow directly. The difference stays on the stack.
                    case 21:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        z = y - x;
                        m_sDat[iDatSp++] = z;
                        bEQ = (z == 0);
                        bLT = (z < 0);
                        break;

                    case 22:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        m_sDat[iDatSp++] = y * x;
                        break;

                    // Integer division that truncates toward zero (-7 / 2 gives -3). A zero
                    // divisor pushes 0 instead of raising an exception.
                    case 23:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        if (x != 0)
                        {
                            m_sDat[iDatSp++] = y / x;
                        }
                        else
                        {
                            m_sDat[iDatSp++] = 0;
                        }
                        break;

                    // Bitwise AND, OR and XOR follow the same pop-x, pop-y, push-(y op x) pattern.
                    case 33:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        m_sDat[iDatSp++] = y & x;
                        break;

                    case 34:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        m_sDat[iDatSp++] = y | x;
                        break;

                    case 35:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        m_sDat[iDatSp++] = y ^ x;
                        break;

                    // Remainder takes the sign of y: -7 % 3 gives -1.
                    case 36:
                        x = m_sDat[--iDatSp];
                        y = m_sDat[--iDatSp];
                        m_sDat[iDatSp++] = y % x;
                        break;

                    // Pushes the immediate operand.
                    case 24:
                        m_sDat[iDatSp++] = pCode[iPC + 1];
                        break;

                    // Pushes the value of the register named by the operand.
                    case 25:
                        m_sDat[iDatSp++] = m_iReg[pCode[iPC + 1]];
                        break;

                    // Calls copro. An operand of -1 means the value comes from the stack. With
                    // operands (-1, k), the function number is k and the parameter is popped. With
                    // (-1, -1), the function number is popped first and the parameter is popped
                    // from the entry beneath it.
                    case 32:
                        {
                            int no = pCode[iPC + 1];
                            int prm = pCode[iPC + 2];
                            if (no == -1)
                            {
                                no = prm;
                                prm = m_sDat[--iDatSp];
                            }
                            if (no == -1)
                            {
                                no = prm;
                                prm = m_sDat[--iDatSp];
                            }
                            copro(no, prm);
                            break;
                        }

                    // Records the index of the next instruction as the loop anchor.
                    case 30:
                        iMethodAdr = iEnd;
                        break;

                    // Jumps back to the anchor set by opcode 30 or restored by opcode 18.
                    case 31:
                        iEnd = iMethodAdr;
                        break;
                }

                // Skipped after opcode 0, so the -1 stays in iPC and ends the loop.
                if (iPC >= 0)
                {
                    iPC = iEnd;
                }

            }
        }
			   

		    /// <summary>
		    /// Runs the function selected by no. Inputs come mostly from m_iReg[0..5], and results
		    /// go to m_iReg[0]. Enemy functions act on enemy_list[i0] and copy selected enemy and
		    /// sprite fields back into registers, with enemy_list[i0][4] used as the spr index.
		    /// Numbers with no case do nothing.
		    /// </summary>
		    private void  copro(int no, int prm)
		    {
			    switch (no)
			    {
				
				
				    // A prm of 0 asks for a full-range non-negative random value. Otherwise
				    // rand.Next(prm) gives a value from 0 up to prm - 1.
				    case 1: 
					    if (prm == 0)
						    m_iReg[0] = rand.Next();
					    else
						    m_iReg[0] = Math.Abs(rand.Next(prm));
					    break;
					
					
				    case 2: 
					    m_iReg[0] = Math.Abs(m_iReg[0]);
					    break;
					
					
				    case 3: 
					    m_iReg[0] = collisionMap(m_iReg[0], m_iReg[1]);
					    break;
					
					
				    // Table lookup: m_iReg[0] must be a valid index into tbl_tm.
				    case 4: 
					    m_iReg[0] = tbl_tm[m_iReg[0]];
					    break;
					
					
				    // After setLR, mirrors enemy field 19 into register 29 and sprite field 14
				    // into register 54, so the script sees the updated state.
				    case 5: 
					    setLR(i0, m_iReg[0], m_iReg[1]);
					    m_iReg[29] = enemy_list[i0][19];
					    m_iReg[54] = spr[enemy_list[i0][4]][14];
					    break;

                    // Registers 54 and 55 are zeroed when moveLR returns nonzero or when enemy
                    // field 19 has dropped to 0 or below.
                    case 6: 
					    m_iReg[0] = moveLR(i0);
					    m_iReg[29] = enemy_list[i0][19];
					    if (m_iReg[0] != 0)
					    {
						    m_iReg[54] = 0;
						    m_iReg[55] = 0;
					    }
					    if (enemy_list[i0][19] <= 0)
					    {
						    m_iReg[54] = 0;
						    m_iReg[55] = 0;
					    }
					    break;
					
					
				    case 7: 
					    m_iReg[0] = setWeapon(m_iReg[0], m_iReg[1], m_iReg[2], m_iReg[3], m_iReg[4], m_iReg[5]);
					    break;
					
					
				    // Converts the bool result to 1 or 0 so the script can compare it with opcode
				    // 2.
				    case 8: 
					    m_iReg[0] = isShoot(i0)?1:0;
					    break;
					
					
				    case 9: 
					    expGene(i0);
					    break;
					
					
				    case 10: 
					    setUDLR(i0, m_iReg[0], m_iReg[1], m_iReg[2]);
					    m_iReg[29] = enemy_list[i0][19];
					    m_iReg[54] = spr[enemy_list[i0][4]][14];
					    m_iReg[55] = spr[enemy_list[i0][4]][15];
					    break;
					
					
				    // The enemy and sprite fields are copied into registers only when setDown
				    // returns 1.
				    case 11: 
					    m_iReg[0] = setDown(i0);
					    if (m_iReg[0] == 1)
					    {
						    m_iReg[22] = enemy_list[i0][12];
						    m_iReg[13] = enemy_list[i0][3];
						    m_iReg[28] = enemy_list[i0][18];
						    m_iReg[29] = enemy_list[i0][19];
						    m_iReg[54] = spr[enemy_list[i0][4]][14];
						    m_iReg[55] = spr[enemy_list[i0][4]][15];
					    }
					    break;
					
					
				    case 12: 
					    m_iReg[0] = moveDown(i0);
					    m_iReg[29] = enemy_list[i0][19];
					    m_iReg[44] = spr[enemy_list[i0][4]][4];
					    if (m_iReg[0] == 1)
					    {
						    m_iReg[28] = enemy_list[i0][18];
						    m_iReg[13] = enemy_list[i0][3];
						    m_iReg[22] = enemy_list[i0][12];
					    }
					    break;
					
					
				    // Writes register 40 into sprite field 0 before setDmgBlink so that the call
				    // sees the script's value, then reads the field back after the call.
				    case 13: 
					    spr[enemy_list[i0][4]][0] = m_iReg[40];
					    setDmgBlink(i0);
					    m_iReg[40] = spr[enemy_list[i0][4]][0];
					    break;
					
					
				    case 14: 
					    m_iReg[0] = playerDist(i0);
					    break;
					
					
				    // Unlike cases 5 and 10, this first pushes register 29 into enemy field 19, so
				    // a script's edit to register 29 takes effect before moveUDLR.
				    case 15: 
					    enemy_list[i0][19] = m_iReg[29];
					    m_iReg[0] = moveUDLR(i0);
					    m_iReg[29] = enemy_list[i0][19];
					    if (m_iReg[0] == 1)
					    {
						    m_iReg[54] = 0;
						    m_iReg[55] = 0;
					    }
					    break;
					
					
				    case 16: 
					    // Table lookup: m_iReg[0] must be a valid index into tbl_sin.
					    m_iReg[0] = tbl_sin[m_iReg[0]];
					    break;
					
					
				    case 18: 
					    playSound(m_iReg[0]);
					    break;
					
					
				    // Copies the first 27 enemy fields into m_iReg[10..36], so register 10+k
				    // mirrors field k. This is the same mapping the other cases use, with register
				    // 29 holding field 19 and register 22 holding field 12.
				    case 20: 
					    enemyListInit(i0);
					    Array.Copy(enemy_list[i0], 0, m_iReg, 10, 27);
					    break;
					
					
				    case 21: 
					    wireCut();
					    break;
					
					
				    default: 
					    
					    break;
					
			    }
		    }

            /// <summary>
            /// Loads sprite data, then paints the 17x15 block of 15-pixel tiles that starts at the
            /// tile under map_x, map_y. It also resets the offscreen origin to 0,0 so that
            /// drawMap's wrapping starts aligned with this block.
            /// </summary>
            private void initMap()
            {
                sbyte[] bData;
                bData = spdLoadData("biob", 300);
                createSpriteData(bData);

                int bx;
                int by;
                int tile_x;
                int tile_y;

                // Converts pixel position to tile index: map_x = 47 gives tile column 3.
                tile_x = map_x / 15;
                tile_y = map_y / 15;
                i3 = 0;
                for (i1 = tile_y; i1 < tile_y + 15; i1++)
                {
                    i2 = 0;
                    for (i0 = tile_x; i0 < tile_x + 17; i0++)
                    {
                        // Cells past the right or bottom map edge are not drawn.
                        if ((i0 < map_x_num) && (i1 < map_y_num))
                        {
                            // loadMap has already rewritten flipped tiles (bit 0x0400 or 0x0800)
                            // so their low byte is a slot in rev_img, laid out 16 per row.
                            // Example: slot 18 gives bx = 30, by = 15.
                            if (((map_data[i0][i1] & (short)0x0400) != 0) || ((map_data[i0][i1] & (short)0x0800) != 0))
                            {
                                bx = ((map_data[i0][i1] & (short)0xff) % 16) * 15;
                                by = ((map_data[i0][i1] & (short)0xff) / 16) * 15;
                                MKdrawImage(gt, rev_img, (i0 - tile_x) * 15, (i1 - tile_y) * 15, bx, by, 15, 15);
                            }
                            else
                            {
                                // Bits 8 and 9 pick one of four banks, and the low byte indexes a
                                // tile in a sheet map_img_w tiles wide. Example: 0x0123 with width
                                // 16 is bank 1, tile 35, so bx = 45 and by = 30.
                                bx = (map_data[i0][i1] & 0xff) % map_img_w[(map_data[i0][i1] & (short)0x300) >> 8] * 15;
                                by = (map_data[i0][i1] & 0xff) / map_img_w[((map_data[i0][i1] & (short)0x300) >> 8)] * 15;
                                MKdrawImage(gt, image_data[map_img_bank[(map_data[i0][i1] & (short)0x300) >> 8]], (i0 - tile_x) * 15, (i1 - tile_y) * 15, bx, by, 15, 15);
                            }
                            i2 = i2 + 15;
                        }
                    }
                    i3 = i3 + 15;
                }
                offscr_stx = 0;
                offscr_sty = 0;
            }

            /// <summary>
            /// Reads the map header and tiles in one of two formats. The tutorial or stage 0 format
            /// has a byte header and tiles read column by column. The other format has a packed
            /// header parsed with spdByteToLong and tiles stored row by row. The method then loads
            /// the bank images and moves every distinct flipped tile into rev_img slots.
            /// </summary>
            private void loadMap(int stage)
            {
                // Cleared first so that a failed read does not leave the previous stage's map in
                // place.
                map_data = null;
                sbyte[] bData;
                print("" + stage);
                if ((tutorial) || (stage == 0))
                {
                    if (tutorial)
                    {
                        print("tutorial");
                        bData = dataRead("tutorial.map");
                    }
                    else
                    {
                        bData = spdLoadData("biom", stage);
                    }

                    // Reinterprets each sbyte's bits as a byte for the stream, so -1 becomes 255.
                    byte[] bytes = new byte[bData.Length];
                    for (int j = 0; j < bData.Length; j++)
                    {
                        bytes[j] = (byte)bData[j];
                    }
                    DataInputStream dus = new DataInputStream(new MemoryStream(bytes));
                    // Header order: width, height, four image banks, four palette banks, then the
                    // stage flag. Tiles follow as shorts, with x in the outer loop.
                    map_x_num = dus.readByte();
                    map_y_num = dus.readByte();
                    map_img_bank[0] = dus.readByte();
                    map_img_bank[1] = dus.readByte();
                    map_img_bank[2] = dus.readByte();
                    map_img_bank[3] = dus.readByte();
                    map_pal_bank[0] = dus.readByte();
                    map_pal_bank[1] = dus.readByte();
                    map_pal_bank[2] = dus.readByte();
                    map_pal_bank[3] = dus.readByte();
                    map_stage_flg = dus.readByte();
                    map_data = Utilities.create2DJaggedShortArray(map_x_num, map_y_num);
                    for (int x = 0; x < map_x_num; x++)
                    {
                        for (int y = 0; y < map_y_num; y++)
                        {
                            map_data[x][y] = dus.readShort();
                        }
                    }
                }
                else
                {
                    bData = spdLoadData("biom", stage);
                    // Width and height are two-byte fields at offsets 0 and 2. The bank bytes are
                    // read in swapped pairs: offset 5 goes to bank 0 and offset 4 to bank 1.
                    map_x_num = ((int)(spdByteToLong(bData, 0, 2)));
                    map_y_num = ((int)(spdByteToLong(bData, 2, 2)));
                    map_img_bank[0] = ((int)(spdByteToLong(bData, 5, 1)));
                    map_img_bank[1] = ((int)(spdByteToLong(bData, 4, 1)));
                    map_img_bank[2] = ((int)(spdByteToLong(bData, 7, 1)));
                    map_img_bank[3] = ((int)(spdByteToLong(bData, 6, 1)));
                    map_pal_bank[0] = ((int)(spdByteToLong(bData, 9, 1)));
                    map_pal_bank[1] = ((int)(spdByteToLong(bData, 8, 1)));
                    map_pal_bank[2] = ((int)(spdByteToLong(bData, 11, 1)));
                    map_pal_bank[3] = ((int)(spdByteToLong(bData, 10, 1)));
                    map_stage_flg = ((int)(spdByteToLong(bData, 12, 2)));

                    map_data = Utilities.create2DJaggedShortArray(map_x_num, map_y_num);
                    // Tile data starts at offset 14, two bytes per tile, row by row. Example:
                    // width 20 puts tile (3,1) at 14 + 2*23 = 60.
                    i2 = 14;
                    for (i1 = 0; i1 < map_y_num; i1++)
                    {
                        for (i0 = 0; i0 < map_x_num; i0++)
                        {
                            map_data[i0][i1] = ((short)(spdByteToLong(bData, i2, 2)));
                            i2 = i2 + 2;
                        }
                    }
                }
                // Each bank with a non-negative image and palette loads PNG number bank+223 with
                // its palette into image_data[104 + bank index]. map_img_bank is then replaced
                // with that slot index, and all later drawing goes through it. Example: image bank
                // 5 loads PROJECT_PREFIX + "228.png".
                for (i1 = 0; i1 < 4; i1++)
                {
                    if ((map_img_bank[i1] >= 0) && (map_pal_bank[i1] >= 0))
                    {
                        if (stage == 32)
                        {
                            Console.WriteLine("img bank : " + (map_img_bank[i1] + 223));
                            Console.WriteLine("pal" + map_pal_bank[i1] + ".dat");
                        }
                        try
                        {
                            // Stage 30 maps palette 44 to pal96.dat and palette 71 to pal97.dat.
                            // Every other palette uses its own number.
                            if (stage == 30)
                            {
                                if (map_pal_bank[i1] == 44)
                                {
                                    image_data[(i1 + 104)] = CCGraphics.loadPNGWithPalette((RESOURCE_PREFIX + (PROJECT_PREFIX + (((int)map_img_bank[i1]) + 223) + ".png")), RESOURCE_PREFIX + "pal96.dat");
                                }
                                else if (map_pal_bank[i1] == 71)
                                {
                                    image_data[(i1 + 104)] = CCGraphics.loadPNGWithPalette((RESOURCE_PREFIX + (PROJECT_PREFIX + (((int)map_img_bank[i1]) + 223) + ".png")), RESOURCE_PREFIX + "pal97.dat");
                                }
                                else
                                {
                                    image_data[(i1 + 104)] = CCGraphics.loadPNGWithPalette((RESOURCE_PREFIX + (PROJECT_PREFIX + (((int)map_img_bank[i1]) + 223) + ".png")), RESOURCE_PREFIX + "pal" + map_pal_bank[i1] + ".dat");
                                }
                            }
                            else
                            {
                                image_data[(i1 + 104)] = CCGraphics.loadPNGWithPalette((RESOURCE_PREFIX + (PROJECT_PREFIX + (((int)map_img_bank[i1]) + 223) + ".png")), RESOURCE_PREFIX + "pal" + map_pal_bank[i1] + ".dat");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A load failure is only logged, and the bank is still pointed at its
                            // image_data slot below.
                            Console.WriteLine(ex);
                        }
                        map_img_bank[i1] = i1 + 104;
                    }
                }
                // Every bank sheet is treated as 16 tiles wide.
                for (i0 = 0; i0 < 4; i0++)
                {
                    map_img_w[i0] = 16;
                }
                // Holds up to 32 distinct flipped tile values in order of first appearance, with
                // -1 marking a free slot.
                int[] m_map;
                m_map = new int[32];
                for (i0 = 0; i0 < m_map.Length; i0++)
                {
                    m_map[i0] = -1;
                }

                for (i1 = 0; i1 < map_y_num; i1++)
                {
                    for (i0 = 0; i0 < map_x_num; i0++)
                    {
                        if (((map_data[i0][i1] & (short)0x0400) != 0) || ((map_data[i0][i1] & (short)0x0800) != 0))
                        {
                            for (i2 = 0; i2 < m_map.Length; i2++)
                            {
                                if (map_data[i0][i1] == m_map[i2])
                                {
                                    // A repeated value keeps its top six bits (mask 0xFC00, which
                                    // includes both flip bits) and takes the slot number as its
                                    // low bits. Example: 0x0503 seen first becomes 0x0400, meaning
                                    // slot 0. Once all 32 slots are taken, any new value is left
                                    // unchanged.
                                    map_data[i0][i1] = (short)((map_data[i0][i1] & unchecked((short)0xFC00)) + i2);
                                    break;
                                }
                                else if (m_map[i2] == -1)
                                {
                                    m_map[i2] = map_data[i0][i1];
                                    map_data[i0][i1] = (short)((map_data[i0][i1] & unchecked((short)0xFC00)) + i2);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Renders each collected original value into rev_img, stopping at the first free
                // slot.
                for (int index = 0; index < m_map.Length; index++)
                {
                    if (m_map[index] == -1)
                    {
                        break;
                    }
                    reverseMapChip(m_map[index], index);
                }
            }

            /// <summary>
            /// Draws map_dat's source tile into rev_img at slot, 16 per row, flipped by its flag
            /// bits; non-flipped values do nothing.
            /// </summary>
            private void reverseMapChip(int map_dat, int slot)
            {
                int bx;
                int by;
                int flipmode;
                if (((map_dat & (short)0x0400) != 0) || ((map_dat & (short)0x0800) != 0))
                {
                    // 0xC000 >> 6 equals 0x300, so these are the same bank bits used elsewhere.
                    // map_dat is the original value from m_map, so its bank and tile bits are
                    // still intact.
                    bx = ((map_dat & 0xff) % map_img_w[((map_dat & (0xC000 >> 6)) >> 8)]) * 15;
                    by = ((map_dat & 0xff) / map_img_w[(((map_dat & (0xC000 >> 6)) >> 8))]) * 15;
                    MKdrawImage(gt, image_data[map_img_bank[(map_dat & (0xC000 >> 6)) >> 8]], 0, 0, bx, by, 15, 15);
                    // Only 0x0400 gives mode 2, only 0x0800 gives mode 1, and both together give
                    // mode 3.
                    flipmode = 0;
                    if (((map_dat & (short)0x0400) != 0) && ((map_dat & (short)0x0800) == 0))
                    {
                        flipmode = 2;
                    }
                    if (((map_dat & (short)0x0400) == 0) && ((map_dat & (short)0x0800) != 0))
                    {
                        flipmode = 1;
                    }
                    if (((map_dat & (short)0x0400) != 0) && ((map_dat & (short)0x0800) != 0))
                    {
                        flipmode = 3;
                    }
                    // Slot positions run 16 per row in 15-pixel cells. Example: slot 20 lands at
                    // (60, 15).
                    MKdrawRegion(gr, image_data[map_img_bank[((map_dat & (0xC000 >> 6)) >> 8)]], bx, by, ((slot % 16) * 15), ((slot / 16) * 15), 15, 15, flipmode);
                }
            }

            /// <summary>
            /// Treats the offscreen buffer as a 255x225 ring of 17x15 tiles and views a 240x210
            /// window of it. Each frame it moves the window origin by the map scroll since
            /// map_pre_x and map_pre_y, and splits the window into up to four pieces stored in
            /// spr[0..3]. When the origin enters a new tile column or row, it repaints that column
            /// or row from map_data.
            /// </summary>
            private void drawMap()
            {
                int bx;
                int by;
                int x;
                int y;
                int i_pre_x;
                int i_pre_y;
                bool hor_new;
                bool ver_new;
                int hor1;
                int hor2;
                int hor3;
                int hor4;
                int ver1;
                int ver2;
                int ver3;
                int ver4;
                int scrnum_x;
                int scrnum_y;
                int scrnum_pre_x;
                int scrnum_pre_y;
                hor_new = false;
                ver_new = false;

                offscr_pre_x = offscr_stx;
                offscr_pre_y = offscr_sty;
                // The origin moves by the change in map position since the previous frame.
                offscr_stx = offscr_stx + (map_x - map_pre_x);
                offscr_sty = offscr_sty + (map_y - map_pre_y);

                // movement of the offscreen
                if (offscr_stx > offscr_pre_x)
                {
                    i_pre_x = 1;
                }
                else if (offscr_stx < offscr_pre_x)
                {
                    i_pre_x = -1;
                }
                else
                {
                    i_pre_x = 0;
                }

                if (offscr_sty > offscr_pre_y)
                {
                    i_pre_y = 1;
                }
                else if (offscr_sty < offscr_pre_y)
                {
                    i_pre_y = -1;
                }
                else
                {
                    i_pre_y = 0;
                }

                // over the screen size?
                if (offscr_stx >= 255)
                {
                    offscr_stx = offscr_stx - 255;
                }
                if (offscr_sty >= 225)
                {
                    offscr_sty = offscr_sty - 225;
                }
                if (offscr_stx < 0)
                {
                    offscr_stx = offscr_stx + 255;
                }
                if (offscr_sty < 0)
                {
                    offscr_sty = offscr_sty + 225;
                }

                // The tile cell that each origin falls in, used to detect when a new column or row
                // is exposed.
                scrnum_x = offscr_stx / 15;
                scrnum_y = offscr_sty / 15;
                scrnum_pre_x = offscr_pre_x / 15;
                scrnum_pre_y = offscr_pre_y / 15;

                // junction of outside of used-buffer
                if (offscr_stx + 240 > 255)
                {
                    hor_new = true;
                }

                if (offscr_sty + 210 > 225)
                {
                    ver_new = true;
                }

                // Piece sizes: hor1 and hor2 are the widths left and right of the wrap, and ver1
                // and ver3 the heights above and below it. Example: stx = 30 and sty = 20 give
                // hor1 = 225, hor2 = 15, ver1 = 205 and ver3 = 5.
                if (hor_new == true
                    && ver_new == true)
                {
                    hor1 = 255 - offscr_stx;
                    hor2 = 240 - hor1;
                    hor3 = hor1;
                    hor4 = hor2;
                    ver1 = 225 - offscr_sty;
                    ver2 = ver1;
                    ver3 = 210 - ver1;
                    ver4 = ver3;
                }
                else if (hor_new == true)
                {
                    hor1 = 255 - offscr_stx;
                    hor2 = 240 - hor1;
                    hor3 = 0;
                    hor4 = 0;
                    ver1 = 210;
                    ver2 = 210;
                    ver3 = 0;
                    ver4 = 0;
                }
                else if (ver_new == true)
                {
                    hor1 = 240;
                    hor2 = 0;
                    hor3 = 240;
                    hor4 = 0;
                    ver1 = 225 - offscr_sty;
                    ver2 = 0;
                    ver3 = 210 - ver1;
                    ver4 = 0;
                }
                else
                {
                    hor1 = 240;
                    hor2 = 0;
                    hor3 = 0;
                    hor4 = 0;
                    ver1 = 210;
                    ver2 = 0;
                    ver3 = 0;
                    ver4 = 0;
                }

                // Fields 7 and 8 of each spr entry receive a piece's width and height. Pieces 1
                // and 3 are placed hor1 to the right, and pieces 2 and 3 get y position ver1 + 30.
                spr[0][5] = offscr_stx;
                spr[0][6] = offscr_sty;
                spr[0][7] = hor1;
                spr[0][8] = ver1;
                spr[1][11] = hor1;
                spr[1][6] = offscr_sty;
                spr[1][7] = hor2;
                spr[1][8] = ver2;
                spr[2][12] = ver1 + 30;
                spr[2][5] = offscr_stx;
                spr[2][7] = hor3;
                spr[2][8] = ver3;
                spr[3][11] = hor1;
                spr[3][12] = ver1 + 30;
                spr[3][7] = hor4;
                spr[3][8] = ver4;

                // Repaints one buffer column. When moving right, the buffer column is scrnum_x +
                // 16 wrapped modulo 17 (scrnum_x = 5 gives 4), and the map column is 16 tiles
                // right, clamped to the last column. When moving left, the new leftmost column is
                // used.
                if (scrnum_x != scrnum_pre_x)
                {
                    i1 = scrnum_y;
                    if (i_pre_x == 1)
                    {
                        i2 = scrnum_x + 16;
                        if (i2 >= 17)
                        {
                            i2 = i2 - 17;
                        }
                        x = (map_x / 15) + 16;
                        if (x >= map_x_num)
                        {
                            x = map_x_num - 1;
                        }
                    }
                    else
                    {
                        i2 = scrnum_x;
                        x = map_x / 15;
                    }

                    // Fills 15 rows starting at buffer row scrnum_y and wrapping after row 14. Map
                    // rows past the bottom repeat the last row.
                    for (i0 = 0; i0 < 15; i0++)
                    {
                        y = (map_y / 15) + i0;
                        if (y >= map_y_num)
                        {
                            y = map_y_num - 1;
                        }

                        // Tiles are decoded the same way as in initMap: flipped tiles come from
                        // rev_img slots, the others from their bank sheet.
                        if (((map_data[x][y] & (short)0x0400) != 0) || ((map_data[x][y] & (short)0x0800) != 0))
                        {
                            bx = ((map_data[x][y] & 0xff) % 16) * 15;
                            by = ((map_data[x][y] & 0xff) / 16) * 15;
                            MKdrawImage(gt, rev_img, (i2 * 15), (i1 * 15), bx, by, 15, 15);
                        }
                        else
                        {
                            bx = (map_data[x][y] & 0xff) % map_img_w[(map_data[x][y] & (short)0x300) >> 8] * 15;
                            by = ((map_data[x][y] & 0xff) / map_img_w[(map_data[x][y] & (short)0x300) >> 8]) * 15;
                            MKdrawImage(gt, image_data[map_img_bank[(map_data[x][y] & (short)0x300) >> 8]], (i2 * 15), (i1 * 15), bx, by, 15, 15);
                        }
                        i1++;
                        if (i1 > 14)
                        {
                            i1 = 0;
                        }
                    }
                }

                // Repaints one buffer row. When moving down, the buffer row is scrnum_y + 14
                // wrapped modulo 15, and the map row is 14 tiles down, clamped to the last row.
                // When moving up, the top row is used.
                if (scrnum_y != scrnum_pre_y)
                {
                    i1 = scrnum_x;
                    if (i_pre_y == 1)
                    {
                        i2 = scrnum_y + 14;
                        if (i2 >= 15)
                        {
                            i2 = i2 - 15;
                        }
                        y = (map_y / 15) + 14;
                        if (y >= map_y_num)
                        {
                            y = map_y_num - 1;
                        }
                    }
                    else
                    {
                        i2 = scrnum_y;
                        y = map_y / 15;
                    }

                    // Fills 17 columns starting at buffer column scrnum_x and wrapping after
                    // column 16. Map columns past the right edge repeat the last column.
                    for (i0 = 0; i0 < 17; i0++)
                    {
                        x = (map_x / 15) + i0;
                        if (x >= map_x_num)
                        {
                            x = map_x_num - 1;
                        }
                        if (((map_data[x][y] & (short)0x0400) != 0) || ((map_data[x][y] & (short)0x0800) != 0))
                        {
                            bx = ((map_data[x][y] & 0xff) % 16) * 15;
                            by = ((map_data[x][y] & 0xff) / 16) * 15;
                            MKdrawImage(gt, rev_img, i1 * 15, i2 * 15, bx, by, 15, 15);
                        }
                        else
                        {
                            bx = ((map_data[x][y] & 0xff) % map_img_w[(map_data[x][y] & (short)0x300) >> 8]) * 15;
                            by = ((map_data[x][y] & 0xff) / map_img_w[(map_data[x][y] & (short)0x300) >> 8]) * 15;
                            MKdrawImage(gt, image_data[map_img_bank[(map_data[x][y] & (short)0x300) >> 8]], i1 * 15, i2 * 15, bx, by, 15, 15);
                        }
                        i1++;
                        if (i1 > 16)
                        {
                            i1 = 0;
                        }
                    }
                }

            }

            /// <summary>
            /// Clears the bits for the last released key, then resets both last-key fields so
            /// handleKeys does not set them again. Releasing any arrow key clears all four
            /// direction bits. Combined keys clear every bit their press sets: Y clears both
            /// directions, because the one it set depended on player_dir at press time.
            /// </summary>
            private void releaseKeyStates()
            {
                switch (this.lastReleasedKey)
                {
                    case (int)Keys.D1:
                        {
                            iKeyState &= ~Key_1;
                            break;
                        }
                    case (int)Keys.D2:
                    case (int)Keys.D4:
                    case (int)Keys.D6:
                    case (int)Keys.D8:
                        {
                            iKeyState &= ~Key_2;
                            iKeyState &= ~Key_4;
                            iKeyState &= ~Key_6;
                            iKeyState &= ~Key_8;
                            break;
                        }
                    case (int)Keys.D3:
                        {
                            iKeyState &= ~Key_3;
                            break;
                        }
                    case (int)Keys.D5:
                        {
                            iKeyState &= ~Key_5;
                            break;
                        }
                    case (int)Keys.D7:
                        {
                            iKeyState &= ~Key_7;
                            break;
                        }
                    case (int)Keys.D9:
                        {
                            iKeyState &= ~Key_9;
                            break;
                        }
                    case (int)Keys.Return:
                        {
                            iKeyState &= ~Key_SEL;
                            break;
                        }
                    case (int)Keys.Left:
                    case (int)Keys.Up:
                    case (int)Keys.Right:
                    case (int)Keys.Down:
                        {
                            iKeyState &= ~Key_UP;
                            iKeyState &= ~Key_DOWN;
                            iKeyState &= ~Key_LEFT;
                            iKeyState &= ~Key_RIGHT;
                            break;
                        }
                    case (int)Keys.MButton:
                    case (int)Keys.F2:
                        {
                            iKeyState &= ~Key_SOFT2;
                            break;
                        }
                    case (int)Keys.I:
                        {
                            iKeyState &= ~Key_UP;
                            iKeyState &= ~Key_POUND;
                            break;
                        }
                    case (int)Keys.Y:
                        {
                            iKeyState &= ~Key_LEFT;
                            iKeyState &= ~Key_RIGHT;
                            iKeyState &= ~Key_POUND;
                            break;
                        }
                    case (int)Keys.D0:
                        {
                            iKeyState &= ~Key_0;
                            iKeyState &= ~Key_DOWN;
                            iKeyState &= ~Key_POUND;
                            break;
                        }
                    case (int)Keys.L:
                        {
                            iKeyState &= ~Key_DOWN;
                            iKeyState &= ~Key_SEL;
                            break;
                        }
                    case (int)Keys.F8:
                        {
                            iKeyState &= ~Key_STAR;
                            break;
                        }
                    case (int)Keys.F9:
                        {
                            iKeyState &= ~Key_POUND;
                            break;
                        }
                    case (int)Keys.F1:
                        {
                            iKeyState &= ~Key_SOFT1;
                            break;
                        }
                }
                this.lastPressedKey = Canvas.KEY_NONE;
                lastReleasedKey = Canvas.KEY_NONE;
            }

		    /// <summary>
		    /// Forwards any pending pointer press or drag (a negative x means none), then sets bits
		    /// for lastPressedKey. Bits stay set in iKeyState until releaseKeyStates clears them.
		    /// </summary>
		    private void  handleKeys()
		    {
			    if (this.ptPressedX >= 0)
				    handlePointerPressed(this.ptPressedX, this.ptPressedY);
			
			    if (this.ptDraggedX >= 0)
				    handlePointerDragged(this.ptDraggedX, this.ptDraggedY);
			
			    proc_pad_data = 0;
			    switch (this.lastPressedKey)
			    {
				
				
				    case (int) Keys.F8: 
					    iKeyState |= Key_STAR;
					    break;
					
					
				    case (int) Keys.Up: 
					    iKeyState |= Key_UP;
					    break;
					
					
				    case (int) Keys.F9: 
					    iKeyState |= Key_POUND;
					    break;
					
					
				    case (int) Keys.Left: 
					    iKeyState |= Key_LEFT;
					    break;
					
					
				    case (int) Keys.Return: 
					    iKeyState |= Key_SEL;
					    break;
					
					
				    case (int) Keys.Right: 
					    iKeyState |= Key_RIGHT;
					    break;
					
					
				    case (int) Keys.Down: 
					    iKeyState |= Key_DOWN;
					    break;
					
					
				    case (int) Keys.MButton: 
				    case (int) Keys.F2: 
					    iKeyState |= Key_SOFT2;
					    break;
					
					
				    case (int) Keys.I: 
					    iKeyState |= Key_UP | Key_POUND;
					    break;
					
					
				    case (int) Keys.D0: 
					    iKeyState |= Key_DOWN | Key_POUND;
					    break;
					
				    case (int) Keys.F1: 
					    iKeyState |= Key_SOFT1;
					    break;
					
				    case (int) Keys.L: 
					    iKeyState |= Key_DOWN | Key_SEL;
					    break;
					
				    // Sets the direction the player faces plus Key_POUND.
				    case (int) Keys.Y: 
					    if (player_dir == PL_DIR_LEFT)
						    iKeyState |= Key_LEFT;
					    else
						    iKeyState |= Key_RIGHT;
					    iKeyState |= Key_POUND;
					    break;
				
				    default: 
					    break;
				
			    }
		    }
		
		    /// <summary>
		    /// Per-frame input sample. pad_data is the held bitmask, and trigger_data holds only
		    /// the bits that became set since the last call. Example: previous 0110 and current
		    /// 0011 give 0101 &amp; 0011 = 0001.
		    /// </summary>
		    public void  readKey()
		    {
			    prev_pad_data = pad_data;
			    handleKeys();
			    pad_data = getKeypadState() | proc_pad_data;
			    // While player_capture is nonzero in gameState 2, only the Key_SOFT1 bit survives.
			    if (player_capture != 0 && gameState == 2)
				    pad_data &= Key_SOFT1;
			
			    trigger_data = ((prev_pad_data ^ pad_data) & pad_data);
			
			    // Each frame while key_wait is positive suppresses triggers and counts down.
			    // Copying pad_data into prev_pad_data keeps held keys from triggering once the
			    // wait ends.
			    if (key_wait > 0)
			    {
				    prev_pad_data = pad_data;
				    trigger_data = 0;
				    key_wait -= 1;
			    }
			    // resume_key suppresses triggers for one frame and then clears itself.
			    if (resume_key != 0)
			    {
				    prev_pad_data = pad_data;
				    trigger_data = 0;
				    resume_key = 0;
			    }
			
			    proc_pad_data = 0;
		    }

		    private int getKeypadState()
		    {
			    return iKeyState;
		    }

            /// <summary>
            /// Ignored while invalidScreenSize or explode is set, or when the raw KeyValue is
            /// listed in keysToIgnore. Only the mapped code is recorded, so a second press before
            /// readKey replaces the first.
            /// </summary>
            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (this.invalidScreenSize)
                    return;

                if (this.explode)
                    return;

                if (this.keysToIgnore != null)
                {
                    for (int i = 0; i < keysToIgnore.Length; i++)
                    {
                        if (e.KeyValue == keysToIgnore[i])
                            return;
                    }
                }

                int code = this.getFixedKey(e);

                lastPressedKey = code;
                
                
            }

            /// <summary>
            /// Applies the same filters as OnKeyDown and stores one released key for
            /// releaseKeyStates.
            /// </summary>
            protected override void OnKeyUp(KeyEventArgs e)
            {
                if (this.invalidScreenSize)
                    return;

                if (this.explode)
                    return;

                if (this.keysToIgnore != null)
                {
                    for (int i = 0; i < keysToIgnore.Length; i++)
                    {
                        if (e.KeyValue == keysToIgnore[i])
                            return;
                    }
                }
                lastReleasedKey = this.getFixedKey(e);
            }

            /// <summary>
            /// Sets bits in iKeyState immediately rather than waiting for handleKeys. The mapping
            /// matches handleKeys except that O sets Key_DOWN and Key_POUND where handleKeys uses
            /// D0.
            /// </summary>
            protected void keyPressed(int key)
            {
                if (this.invalidScreenSize)
                    return;

                if (this.explode)
                    return;
                switch (key)
                {
                    case (int)Keys.F8:
                        {
                            iKeyState |= Key_STAR;
                            break;
                        }
                    case (int)Keys.Up:
                        {
                            iKeyState |= Key_UP;
                        }
                        break;
                    case (int)Keys.F9:
                        {
                            iKeyState |= Key_POUND;
                            break;
                        }
                    case (int)Keys.Left:
                        {
                            iKeyState |= Key_LEFT;
                            break;
                        }
                    case (int)Keys.Return:
                        {
                            iKeyState |= Key_SEL;

                            break;
                        }
                    case (int)Keys.Right:
                        {
                            iKeyState |= Key_RIGHT;
                            break;
                        }
                    case (int)Keys.Down:
                        {
                            iKeyState |= Key_DOWN;
                            break;
                        }
                    case (int)Keys.MButton:
                    case (int)Keys.F2:
                        {
                            iKeyState |= Key_SOFT2;
                            break;
                        }
                    case (int)Keys.I:
                        {
                            iKeyState |= Key_UP | Key_POUND;
                            break;
                        }
                    case (int)Keys.O:
                        {
                            iKeyState |= Key_DOWN | Key_POUND;
                            break;
                        }
                    case (int)Keys.L:
                        {
                            iKeyState |= Key_DOWN | Key_SEL;
                            break;
                        }
                    case (int)Keys.Y:
                        {
                            if (player_dir == PL_DIR_LEFT)
                                iKeyState |= Key_LEFT;
                            else
                                iKeyState |= Key_RIGHT;
                            iKeyState |= Key_POUND;
                            break;
                        }
                    case (int)Keys.F1:
                        {
                            iKeyState |= Key_SOFT1;
                            break;
                        }

                }
            }
	    }
}
