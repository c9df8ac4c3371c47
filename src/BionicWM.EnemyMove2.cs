/*
 * Runs one frame of enemy behaviour for a set of enemy types, then places every enemy weapon
 * sprite. Each active slot in enemy_list is dispatched on its type: some types are handled here as
 * small state machines keyed on ei[3], and the rest run a per-type script through Execute. For the
 * scripted types, the slot's enemy row, sprite row and work row are copied into the shared
 * register array m_iReg at fixed offsets, with extra game values beside them, and are copied back
 * after the script runs. After its type block, each slot's sprites are moved and its damage count
 * is ticked down. The loop counter and the scratch values i0, i1, i2, i3 and x3 are class fields,
 * so the methods called here share them.
 */
using System;
using System.Windows.Forms;

namespace Bionic
{
	/// <summary>
	/// バイオニックコマンドｗ
	/// </summary>
	public partial class BionicWM : Form,PlayerListener
	{
		/// <summary>
		/// Handles only the types tested below; a slot of any other type still gets its sprites
		/// moved and its damage count decremented.
		/// </summary>
		private void enemyMove2(){


			// The bound is exp_st_no + 5 slots. Because i0 is a field, any called method that
			// writes i0 would change where this loop resumes.
			for( i0 = 0 ; i0 < (exp_st_no + 5) ; i0++ )
			{
				// ei is the slot's live row, not a copy, so every write through ei, esi or ewi
				// changes the game state directly.
				int[] ei = enemy_list[i0];
				// A zero in ei[1] marks an empty slot, and the whole slot is skipped.
				if( ei[1] != 0 )
				{
					int[] esi = spr[ei[4]];
					int[] ewi = enemy_work[i0];
					// i3 keeps the type read at the top of the frame. Scripts copy ei back, so a
					// later test on ei[2] can see a new type and run a second block in the same
					// frame, while tests on i3 cannot.
					i3 = ei[2];
					
					if( i3 == 34 )
					{
						if( ei[3] == 1 )
						{
							ei[12] = 1;
							esi[4] = enemy_data[i3][2];
							// In state 1 this type shoves sprite 92 six pixels left when its
							// position is within 19 horizontally and 15 vertically of the player.
							if( Math.Abs(ei[8] - player_x) < 19 && Math.Abs(ei[9] - player_y) < 15 )
							{
								spr[92][SPR_IDX_PLUS_X] -= 6;
							}
						}
						// em_img_offset holds x,y pairs, and each type's pairs start at
						// em_img_offset_idx[type][0], one pair per frame counted from the base
						// frame. Example: start 40, base 100, frame 102 gives x3 = 40 + 2*2 = 44,
						// so the offsets are entries 44 and 45.
						x3 = em_img_offset_idx[(ei[2])][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					// Type 43 is a boss: when its life drops to 0 it kills its two
					// parts, flags the next five slots with 512, gives the player 51 frames of
					// invulnerability, then after a 30 frame countdown moves play to area 48.
					if( i3 == 43 )
					{
						esi[4] = enemy_data[i3][2];
						esi[9] = -225;
						esi[SPR_IDX_GIF_OFFSET_Y] = -30;
						if( ei[ENEMY_LIST_LIFE] <= 0 )
						{
							spr[93][0] = 0;
							if( ewi[3] == 0 )
							{
								// The boss writes to the seven slots after it, so it must sit at
								// least seven slots before the end of enemy_list.
								enemy_list[i0+1][3] = 1;
								enemy_work[i0+1][1] = 30;
								enemy_list[i0+2][3] = 1;
								enemy_work[i0+2][1] = 30;
								ewi[3] = 1;
								ewi[1] = 30;
								enemy_list[i0+3][3] = 512;
								enemy_list[i0+4][3] = 512;
								enemy_list[i0+5][3] = 512;
								enemy_list[i0+6][3] = 512;
								enemy_list[i0+7][3] = 512;
								player_inv = 51;
							}
							else
							{
								// ewi[1] was set to 30 on the first death frame, so the area
								// change comes about 30 frames later.
								ewi[1]--;
								if( ewi[1] <= 0 )
								{
									ei[0] = 0;
									area_no = 48;
									door_no = 0;
									gameState = 2;
									gameSubState = 0;
									offSprite();
									vibrate(0);
								}
							}
						}
						else if( ei[3] == 256 )
						{
							// Sprite 93 is cleared on every frame in state 256 and only set again
							// on the frames chosen below.
							spr[93][0] = 0;
							// While the damage count is above 8 the hit effect in sprite 93 shows on
							// even counts only, so it blinks.
							if( ei[ENEMY_LIST_DAMAGE_COUNT] > 8 && ei[ENEMY_LIST_DAMAGE_COUNT] % 2 == 0 )
							{
								spr[93][0] = 1;
								spr[93][1] = 2;
								spr[93][5] = 7;
								spr[93][SPR_IDX_PLUS_X] = 0;
								spr[93][12] = 30;
								spr[93][7] = 240;
								spr[93][8] = 210;
								playSound(7);
							}
						}
					}
					if( ei[2] == 22 )
					{
						// Script enemies share one register file: ei goes in from 10 for 27
						// values, its sprite row at 40, its work row at 80, and each block copies
						// the same ranges back after Execute, so a changed offset or length here
						// must be changed on the way back too.
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						// Player and map positions and the base frame go in as inputs only; the
						// copy back covers just the three ranges, so script writes to these
						// registers are dropped.
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						// The script is chosen by the slot's current type.
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						// Offsets are looked up again after the script because the script may have
						// changed the frame in esi[4].
						x3 = em_img_offset_idx[(ei[2])][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( i3 == 23 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];

						// Player values go in at 251 to 255 and are copied back below, so this
						// script can change the player's hp, state, counter, fall flag and the
						// visibility of sprite 92.
						m_iReg[250] = enemy_set[i0][3];
						m_iReg[8] = pow_use;
						m_iReg[9] = ewi[3];
						m_iReg[251] = player_hp;
						m_iReg[252] = player_stat;
						m_iReg[253] = player_cnt;
						m_iReg[254] = player_fall_dead;
						m_iReg[255] = spr[92][0];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						// Register 9 carries ewi[3] both ways and is read after the work-row copy,
						// so its value replaces whatever the script left in register 83.
						ewi[3] = m_iReg[9];

						player_hp = m_iReg[251];
						player_stat = m_iReg[252];
						player_cnt = m_iReg[253];
						player_fall_dead = m_iReg[254];
						spr[92][0] = m_iReg[255];
						// This type indexes the table with i3 instead of ei[2], so a type changed
						// by the script does not change the lookup.
						x3 = em_img_offset_idx[i3][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 27 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						// The next two slots' enemy rows sit at 126 and 163, 21 values each, and
						// are copied back, so the script can drive both and they must exist after
						// this slot.
						Array.Copy(enemy_list[i0+1],0,m_iReg,126,21);
						Array.Copy(enemy_list[i0+2],0,m_iReg,163,21);
						m_iReg[39] = enemy_data[i3][2];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						Array.Copy(m_iReg,126,enemy_list[i0+1],0,21);
						Array.Copy(m_iReg,163,enemy_list[i0+2],0,21);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 28 )
					{
						// State 1024 spawns the part: the sprite is shown at the base frame, the
						// part is sent left or right by ei[10] with setLR, and it enters state 2.
						if( ei[3] == 1024 )
						{
							esi[0] = 1;
							esi[4] = enemy_data[i3][2];
							ei[12] = 3;
							ei[3] = 2;
							// ei[17] is a relative slot offset to the owner enemy, and the
							// part starts at that enemy's position.
							esi[SPR_IDX_PLUS_X] = enemy_list[i0+ei[17]][8];
							esi[12] = enemy_list[i0+ei[17]][9];
							if( ei[10] == 0 )
							{
								setLR(i0,-700,10000);
							}
							else
							{
								setLR(i0,700,10000);
							}
							ei[3] = 2;
						}
						else if( ei[3] == 1 )
						{
							// State 1 removes the part by freeing the slot and setting the sprite
							// flag to 2.
							ei[0] = 0;
							esi[0] = 2;
						}
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 29 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						Array.Copy(enemy_list[i0+1],0,m_iReg,126,21);
						// The next slot's sprite row goes in at 147, 16 values, beside that slot's
						// enemy row at 126, and both are copied back.
						Array.Copy(spr[enemy_list[i0+1][4]],0,m_iReg,147,16);
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						// ewi[3] is passed at 251 and read back after the work-row copy, so
						// register 251 wins over register 83.
						m_iReg[251] = ewi[3];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						Array.Copy(m_iReg,126,enemy_list[i0+1],0,21);
						Array.Copy(m_iReg,147,spr[enemy_list[i0+1][4]],0,16);
						ewi[3] = m_iReg[251];
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 30 )
					{
						if( ei[3] == 1024 )
						{
							esi[0] = 1;
							esi[4] = enemy_data[i3][2] + ei[10];
							ei[12] = 2;
							// This type reads the previous slot, so it must never sit in slot 0;
							// its left or right variant in ei[10] shifts the start by 15 and
							// picks the frame.
							esi[12] = enemy_list[i0-1][9] + 5;
							esi[SPR_IDX_PLUS_X] = enemy_list[i0-1][8] - 8 + ( 15 * ei[10] );
							if( ei[10] == 0 )
							{
								setUDLR(i0,-700,700,10000);
							}
							else
							{
								setUDLR(i0,700,700,10000);
							}
							ei[3] = 2;
						}
						// This also runs on the spawn frame, since the 1024 block has just set
						// state 2.
						if( ei[3] == 2 )
						{
							esi[4] = enemy_data[i3][2] + ei[10];
						}
						if( ei[3] == 1 )
						{
							ei[0] = 0;
							esi[0] = 2;
							esi[4] = enemy_data[i3][2] + ei[10];
						}
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 33 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						// This type gets sprite 92's position instead of player_x and player_y and
						// writes it back, so the script can move that sprite.
						m_iReg[37] = spr[92][SPR_IDX_PLUS_X];
						m_iReg[38] = spr[92][12];
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						m_iReg[237] = player_wire;
						m_iReg[249] = enemy_set[i0][2];
						m_iReg[250] = enemy_set[i0][3];
						// player_capture2 makes a round trip through register 251; the enemy_set
						// values at 249 and 250 are inputs only.
						m_iReg[251] = player_capture2;
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						spr[92][SPR_IDX_PLUS_X] = m_iReg[37];
						spr[92][12] = m_iReg[38];
						player_capture2 = m_iReg[251];
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 37 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						// Same inputs as the plain scripted types plus the timer timc at 86.
						m_iReg[86] = timc;
						m_iReg[249] = enemy_set[i0][2];
						m_iReg[250] = enemy_set[i0][3];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 38 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = spr[92][SPR_IDX_PLUS_X];
						m_iReg[38] = spr[92][12];
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						m_iReg[237] = player_wire;
						// player_stat goes in at 238 and is written back, together with sprite
						// 92's position.
						m_iReg[238] = player_stat;
						m_iReg[249] = enemy_set[i0][2];
						m_iReg[250] = enemy_set[i0][3];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						player_stat = m_iReg[238];
						spr[92][SPR_IDX_PLUS_X] = m_iReg[37];
						spr[92][12] = m_iReg[38];
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 41 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						
						// The slot's second sprite, spr[ei[5]], occupies registers 60 to 79 and
						// the next slot's enemy row occupies 126 to 146; both are copied back.
						Array.Copy(spr[ei[5]],0,m_iReg,60,20);
						Array.Copy(enemy_list[i0+1],0,m_iReg,126,21);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						m_iReg[86] = timc;
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						
						Array.Copy(m_iReg,60,spr[ei[5]],0,20);
						Array.Copy(m_iReg,126,enemy_list[i0+1],0,21);
						// This shift comes after the copy back, so it is added every frame unless
						// the script sets the position again.
						spr[ei[5]][SPR_IDX_PLUS_X] -= 28;
						spr[ei[5]][12] += 14;
						// Frame 109 blinks by showing the second sprite on even runCounter values
						// and hiding it on odd ones.
						if( spr[ei[5]][4] == 109 )
						{
							if( runCounter % 2 == 0 )
							{
								spr[ei[5]][0] = 1;
							}
							else
							{
								spr[ei[5]][0] = 0;
							}
						}
					}
					if( ei[2] == 78 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						// The owner slot found through the relative offset ei[17] is copied in at
						// 89 but never copied back, so the script can read it but not change it.
						Array.Copy(enemy_list[i0+ei[17]],0,m_iReg,89,21);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					// No offset lookup follows this script, so the sprite keeps whatever offsets
					// it already had.
					if( ei[2] == 44 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
					}
					if( ei[2] == 48 )
					{
						// In state 1 or 4096 the enemy turns to face the player: ei[10] becomes 1
						// when its x is less than player_x, which selects the base frame plus 1.
						if( ei[3] == 1 || ei[3] == 4096 )
						{
							ei[12] = 1;
							if( ei[8] < player_x )
							{
								ei[10] = 1;
							}
							else
							{
								ei[10] = 0;
							}
							esi[4] = enemy_data[i3][2] + ei[10];
						}
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					if( ei[2] == 51 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[86] = timc;
						// Event value event_list[36][6] goes in at 88 as an input only.
						m_iReg[88] = event_list[36][6];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
						// Offsets are set before the swap, so frame 111 is drawn with frame 110's
						// offsets. Example: runCounter 0, 1, 2 gives frames 110, 111, 111.
						if( esi[4] == 110 )
						{
							if( runCounter % 3 == 0 )
							{
								esi[4] = 110;
							}
							else
							{
								esi[4] = 111;
							}
						}
					}
					if( ei[2] == 52 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[86] = timc;
						// Same pattern as the previous type, with event_list[26][6] added at 87
						// and frames 113 and 114.
						m_iReg[87] = event_list[26][6];
						m_iReg[88] = event_list[36][6];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
						if( esi[4] == 113 )
						{
							if( runCounter % 3 == 0 )
							{
								esi[4] = 113;
							}
							else
							{
								esi[4] = 114;
							}
						}
					}
					if( ( ei[2] == 58 ) ||
						( ei[2] == 59 ) || 
						( ei[2] == 66 ) || 
						( ei[2] == 61 ) || 
						( ei[2] == 68 ) || 
						( ei[2] == 69 ) || 
						( ei[2] == 74 ) || 
						( ei[2] == 75 ) || 
						( ei[2] == 76 ) )
					{
						// State 1024 stands the sprite at the base frame with fixed offsets, and
						// state 512 removes it. The type 43 death sets 512 on five trailing slots,
						// so any of these types there disappear.
						if( ei[3] == 1024 )
						{
							setSprStand(i0,4,enemy_data[i3][2],1);
							esi[9] = -9;
							esi[SPR_IDX_GIF_OFFSET_Y] = 14;
						}
						else if( ei[3] == 512 )
						{
							esi[0] = 0;
							ei[0] = 0;
						}						
					}
					if( ei[2] == 57 )
					{
						// Only player position and base frame are extra inputs, and no offset
						// lookup follows.
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
					}
					if( ei[2] == 77 )
					{
						// Sprite flag 0 is forced to 2 on every frame for this type.
						esi[0] = 2;
						if( ei[3] == 1 )
						{
							ewi[2] = 0;
							ewi[1] = 0;
							ewi[3] = 0;
							// State 1 clears the work row and starts the firing state 32.
							ei[3] = 32;
						}
						else if( ei[3] == 32 )
						{
							// ewi[1] counts 0, 1, 2, so a shot fires every third frame. ewi[2]
							// cycles through four velocity pairs: frames 0, 3, 6, 9 fire patterns
							// 0 to 3, and frame 12 starts again at pattern 0.
							if( ewi[1] == 0 )
							{
								if( ewi[2] == 0 )
								{
									setWeapon(3,0,ei[8] + 10,ei[9]+60,-1440,264);
								}
								else if( ewi[2] == 1 )
								{
									setWeapon(3,0,ei[8] + 10,ei[9]+60,-1420,600);
								}
								else if( ewi[2] == 2 )
								{
									setWeapon(3,0,ei[8] + 10,ei[9]+60,-1050,1050);
								}
								else
								{
									setWeapon(3,0,ei[8] + 10,ei[9]+60,-630,1350);
								}
								ewi[2]++;
								if( ewi[2] >= 4 )
								{
									ewi[2] = 0;
								}
							}
							ewi[1]++;
							if( ewi[1] >= 3 )
							{
								ewi[1] = 0;
							}
						}
						else if( ei[3] == 256 || ei[3] == 512 )
						{
							// Defeat runs in three phases held in ewi[3]. Phase 0 starts event 28
							// by switching to game state 8, setting the state to return to and
							// stopping all sound. Phase 1 puts the next two slots into state 1
							// with 30-frame countdowns. Phase 2 counts down 30 frames and then
							// moves to area 49 with a 60 time limit.
							if( ewi[3] == 0 )
							{
								event_no = 28;
								prevGameState = 2;
								prevGameSubState = 3;
								gameState = 8;
								gameSubState = 0;
								nextGameState = -1;
								stopAllSound();
								ewi[3] = 1;
							}
							else if( ewi[3] == 1 )
							{
								enemy_list[i0 + 1][3] = 1;
								enemy_work[i0+1][1] = 30;
								enemy_list[i0 + 2][3] = 1;
								enemy_work[i0+2][1] = 30;
								ewi[3] = 2;
								ewi[1] = 30;
								player_inv = 51;
							}
							else
							{
								ewi[1]--;
								if( ewi[1] <= 0 )
								{
									ei[0] = 0;
									area_no = 49;
									door_no = 0;
									limit_time = 60;
									limit_cnt = 1;
									vibrate(0);
									gameState = 2;
									gameSubState = 0;
								}
							}
						}
					}
					if( ei[2] == 79 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						
						// The second sprite is copied in and back like type 41, while the owner
						// slot at 89 is input only.
						Array.Copy(spr[ei[5]],0,m_iReg,60,20);
						Array.Copy(enemy_list[i0+ei[17]],0,m_iReg,89,21);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						
						Array.Copy(m_iReg,60,spr[ei[5]],0,20);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					
						// The second sprite's offsets come from the same type's table, based on
						// its own frame.
						x3 = em_img_offset_idx[ei[2]][0] + (spr[ei[5]][4] - enemy_data[i3][2]) * 2;
						spr[ei[5]][9] = em_img_offset[x3];
						spr[ei[5]][SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];					
					}
					if( ei[2] == 80 )
					{
						Array.Copy(ei,0,m_iReg,10,27);
						Array.Copy(esi,0,m_iReg,40,20);
						Array.Copy(ewi,0,m_iReg,80,4);
						// Same as type 78 except that offsets are looked up after the script.
						Array.Copy(enemy_list[i0+ei[17]],0,m_iReg,89,21);
						m_iReg[37] = player_x;
						m_iReg[38] = player_y;
						m_iReg[39] = enemy_data[i3][2];
						m_iReg[84] = map_x;
						m_iReg[85] = map_y;
						Execute(enemy_script[ei[2]]);
						Array.Copy(m_iReg,10,ei,0,27);
						Array.Copy(m_iReg,40,esi,0,20);
						Array.Copy(m_iReg,80,ewi,0,4);
						x3 = em_img_offset_idx[ei[2]][0] + (esi[4] - enemy_data[i3][2]) * 2;
						esi[9] = em_img_offset[x3];
						esi[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[x3 + 1];
					}
					// enemy_data[i3][1] gives how many sprites the type uses, and their indices
					// are stored from ei[4] onward.
					for( i1 = 0 ; i1 < enemy_data[i3][1] ; i1++ )
					{
						moveSpriteXY(ei[4+i1]);
					}
					// The damage count ticks down to 0 and stops there; the type 43 hit effect
					// reads it.
					if( ei[ENEMY_LIST_DAMAGE_COUNT] != 0 )
					{
						ei[ENEMY_LIST_DAMAGE_COUNT]--;
					}
				}
			}

			// Weapon entry n is drawn with sprite 80 + n. Example: entry 2 uses sprite 82. Its
			// frame comes from column 1 + enemy_wp[n][6] of its weapon-type row, and its offsets
			// from columns 3 and 4. Every entry is processed, whatever its state.
			for( i0 = 0 ; i0 < enemy_wp.Length ; i0++ )
			{
				i1 = 80 + i0;
				i2 = enemy_wp[i0][0];
				spr[i1][4] = enemy_weapon[i2][1 + enemy_wp[i0][6]];
				spr[i1][9] = enemy_weapon[i2][3];
				spr[i1][SPR_IDX_GIF_OFFSET_Y] = enemy_weapon[i2][4];
				moveSpriteXY(i1);	
			}
		}

	}
}
