/*
 * Runs one frame of enemy behaviour by walking the enemy slots and skipping any whose enemy[1] is
 * 0. Most types are scripted: the enemy row, its sprite row and its work row are copied into the
 * shared m_iReg array, the script chosen from enemy_script runs through Execute, and the registers
 * are copied back. Types 8, 9, 11, 54, 55 and 81 are instead driven directly here as small state
 * machines keyed on enemy[3]. Many types also read or write neighbouring rows (i-4 to i+4, or i
 * plus the relative link in enemy[17]), so the order of slots in enemy_list is part of the
 * contract. The loop ends each slot by storing a state-change flag in work[0].
 */
namespace Bionic {
	using System;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	
	public partial class BionicWM : Form, PlayerListener {
		/// <summary>
		/// Runs one frame of enemy logic. Each enemy's state, its sprite and its work slots go into
		/// m_iReg, the script runs, and the registers are copied back. The scripts only see the
		/// register layout: enemy at 10 (27 values), sprite at 40 (20 values), work at
		/// 80 (4 values), with extra slots per type.
		/// </summary>
		private void enemyMove() {
			// Linked types reach up to four rows past i, so enemy_list and enemy_work need those
			// rows to exist even for slots near the end of the loop.
			for (int i = 0; i < exp_st_no + 5; i++) {
				// copro acts on enemy i0.
				i0 = i;
				int[] enemy = enemy_list[i];
				// An inactive slot is skipped completely, so its work[0] flag keeps whatever value
				// it last had.
				if (enemy[1] == 0) continue;
				// sprite and work are references to rows of spr and enemy_work, so every later
				// write to them, including the Array.Copy write-backs, changes those tables in
				// place.
				int[] sprite = spr[enemy[4]];
				int[] work = enemy_work[i];
				int type = enemy[2];
				// The state is saved before any handler runs so that the final block can tell
				// whether this frame changed it.
				int prevState = enemy[3];
				// Each handler tests enemy[2] again rather than using type, so a script that
				// rewrites enemy[2] decides which of the later blocks also run for this slot in
				// the same frame.
				if (enemy[2] == 3) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					// Picks the image offset pair for the current frame. For example, with
					// em_img_offset_idx[3][0] = 40, a first frame of 100 and sprite[4] = 103,
					// offsetIdx = 40 + 3 * 2 = 46, so x comes from entry 46 and y from entry 47.
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
				}
				if (enemy[2] == 6) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					// Type 6 also exposes the first 21 values of the next row at register 126 and
					// writes them back, so its script can change that partner row.
					Array.Copy(enemy_list[i + 1], 0, m_iReg, 126, 21);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 126, enemy_list[i + 1], 0, 21);
				}
				if (enemy[2] == 7) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					// enemy[17] is a relative offset to a linked enemy, not an absolute index.
					Array.Copy(spr[enemy_list[i + enemy[17]][4]], 0, m_iReg, 110, 16);
					// Type 7 is handed spr[92]'s position in place of player_x and player_y, and
					// the x value is written back afterwards, so the script can move spr[92]
					// sideways.
					m_iReg[37] = spr[92][SPR_IDX_PLUS_X];
					m_iReg[38] = spr[92][12];
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					m_iReg[86] = timc;
					m_iReg[255] = area_no;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					spr[92][SPR_IDX_PLUS_X] = m_iReg[37];

					// These checks swap a frame for its pair on odd runCounter values. Their order
					// matters: 123 is tested before 122, so on an odd frame 122 becomes 123 and
					// stops there. If the order were reversed, it would go on to 124.
					if (sprite[4] == 127) {
						if (runCounter % 2 == 0) {
							sprite[4] = 127;
						} else {
							sprite[4] = 128;
						}
					}
					if (sprite[4] == 123) {
						if (runCounter % 2 == 0) {
							sprite[4] = 123;
						} else {
							sprite[4] = 124;
						}
					}
					if (sprite[4] == 122) {
						if (runCounter % 2 == 0) {
							sprite[4] = 122;
						} else {
							sprite[4] = 123;
						}
					}
					if (sprite[4] == 117) {
						if (runCounter % 2 == 0) {
							sprite[4] = 117;
						} else {
							sprite[4] = 118;
						}
					}
					if (sprite[4] == 144) {
						if (runCounter % 2 == 0) {
							sprite[4] = 144;
						} else {
							sprite[4] = 145;
						}
					}
				}
				if (enemy[2] == 8) {
					// State 1 runs once. It shows the frame, sets the image offsets and clears the
					// contact flag, then moves to state 2.
					if (enemy[3] == 1) {
						enemy[12] = 1;
						enemy[3] = 2;
						setSprStand(i, 4, enemy_data[type][2], 1);
						sprite[9] = -15;
						sprite[SPR_IDX_GIF_OFFSET_Y] = 30;
						enemy[15] = 0;
					} else if (enemy[3] == 2) {
						// Moves only while enemy[15] is nonzero, neither 0x18000 bit of
						// player_wire is set, and the x distance to spr[92] is under 9 pixels.
						// Each step drags spr[92]'s y along with it.
						if (enemy[15] != 0 && ((player_wire & 0x18000) == 0) && Math.Abs(sprite[SPR_IDX_PLUS_X] - spr[92][SPR_IDX_PLUS_X]) < 9) {
							if (isPadPressed(key_up) && collisionMap(sprite[SPR_IDX_PLUS_X], sprite[12] - 30) == 1) {
								sprite[12] -= 6;
								spr[92][12] = sprite[12];
							}
							if (isPadPressed(key_down) && player_stat != 256) {
								sprite[12] += 6;
								if (collisionMap(sprite[SPR_IDX_PLUS_X], sprite[12]) == 4) {
									// Snaps back up when the new position lands on tile value 4.
									// For example, 128 becomes 128 - 8 - 5 = 115, which is 5
									// pixels above the 15-pixel tile line.
									sprite[12] = sprite[12] - sprite[12] % 15 - 5;
								}
								spr[92][12] = sprite[12];
							}
						}
						// The contact flag is cleared every frame, so it has to be set again each
						// frame for the movement to continue.
						enemy[15] = 0;
					}
				}
				if (enemy[2] == 9) {
					if (enemy[3] == 1) {
						enemy[12] = 1;
						setSprStand(i, 4, enemy_data[type][2], 1);
						sprite[9] = -15;
						sprite[SPR_IDX_GIF_OFFSET_Y] = 30;
						// State 1 waits for contact within 4 pixels in x. Until then the frame and
						// offsets are reapplied each frame.
						if (enemy[15] != 0 && Math.Abs(sprite[SPR_IDX_PLUS_X] - spr[92][SPR_IDX_PLUS_X]) < 4) {
							enemy[3] = 2;
						}
						enemy[15] = 0;
					} else if (enemy[3] == 2) {
						// The tile 15 pixels below is checked before moving, so the frame that
						// leaves solid ground still falls its 10 pixels before state 0x200 removes
						// the enemy.
						if (collisionMap(sprite[SPR_IDX_PLUS_X], sprite[12] + 15) != 1) {
							enemy[3] = 0x200;
						}
						// Falls 10 pixels each frame, carrying the player only while
						// touched.
						sprite[12] += 10;
						if (enemy[15] != 0) {
							spr[92][12] = sprite[12];
						}
						enemy[15] = 0;
					} else if (enemy[3] == 0x200) {
						enemy[0] = 0;
						setSprStand(i, 4, enemy_data[type][2], 0);
					}
				}
				if (enemy[2] == 10 || enemy[2] == 83) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
				}
				if (enemy[2] == 11) {
					if (enemy[3] == 1) {
						// A core in area 42 or 46 that core_break already marks as broken is made
						// inert straight away.
						if (area_no == 42 && core_break[0] == 1
							|| area_no == 46 && core_break[1] == 1) {
							enemy[0] = 0;
							sprite[0] = 2;
						} else {
							enemy[0] = 1;
							sprite[0] = 2;
							if (area_no == 8 || area_no == 19 || area_no == 33
								|| area_no == 35 || area_no == 37 || area_no == 39
								|| area_no == 42 || area_no == 46) {
								// Counts down from 55 and fires below zero, so volleys come 56
								// frames apart in the listed areas.
								work[1]--;
								if (work[1] < 0) {
									work[1] = 55;
									// rand.Next(3) gives 0 to 2, which picks one six-value row of
									// core_bullet_rand_posi. That row holds three pairs for three
									// shots from (enemy[8] - 45, enemy[9] - 60). For example,
									// work[3] = 2 uses entries 12 to 17.
									work[3] = Math.Abs(rand.Next(3));
									setWeapon(2, 0, enemy[8] - 45, enemy[9] - 60,
										core_bullet_rand_posi[6 * work[3]], core_bullet_rand_posi[6 * work[3] + 1]);
									setWeapon(2, 0, enemy[8] - 45, enemy[9] - 60,
										core_bullet_rand_posi[6 * work[3] + 2], core_bullet_rand_posi[6 * work[3] + 3]);
									setWeapon(2, 0, enemy[8] - 45, enemy[9] - 60,
										core_bullet_rand_posi[6 * work[3] + 4], core_bullet_rand_posi[6 * work[3] + 5]);
								}
							}
						}
					} else if (enemy[3] == 0x100) {
						if (area_no == 42 && core_break[0] == 1
							|| area_no == 46 && core_break[1] == 1) {
							enemy[0] = 1;
							sprite[0] = 2;
						} else {
							enemy[0] = 1;
							spr[93][0] = 0;
							// Above 8, spr[93] is shown with fixed geometry and sound 7 on even
							// damage counts only, which makes it flash. At 8 or below, the core
							// returns to state 1.
							if (enemy[ENEMY_LIST_DAMAGE_COUNT] > 8) {
								if (enemy[ENEMY_LIST_DAMAGE_COUNT] % 2 == 0) {
									spr[93][0] = 1;
									spr[93][1] = 2;
									spr[93][5] = 7;
									spr[93][SPR_IDX_PLUS_X] = 0;
									spr[93][12] = 30;
									spr[93][7] = 240;
									spr[93][8] = 210;
									playSound(7);
								}
							} else {
								enemy[3] = 1;
							}
							// On death the core waits 30 counts in enemy[18]. The two rows after
							// it are put into state 1 with work[1] = 30, and player_inv is set to
							// 51.
							if (enemy[ENEMY_LIST_LIFE] <= 0) {
								enemy[3] = 0x200;
								enemy[18] = 30;
								enemy_list[i + 1][3] = 1;
								enemy_work[i + 1][1] = 30;
								enemy_list[i + 2][3] = 1;
								enemy_work[i + 2][1] = 30;
								player_inv = 51;
							}
						}
					} else if (enemy[3] == 0x200) {
						spr[93][0] = 0;
						// Once the countdown ends, areas 42 and 46 only record their broken core.
						// Any other area stops all sound and switches gameState to 7.
						if (enemy[18] <= 0) {
							enemy[0] = 0;
							if (area_no == 42) {
								core_break[0] = 1;
							} else if (area_no == 46) {
								core_break[1] = 1;
							} else {
								stopAllSound();
								gameState = 7;
								gameSubState = 0;
							}
						}
					}
				}
				if (enemy[2] == 54) {
					// For this type enemy[3] holds a door_list index rather than a state. The
					// sprite is stood as -1 while that door's entry 8 is 0 or door_open is 0.
					int door = enemy[3];
					if (door_list[door][8] == 0 || door_open == 0) {
						setSprStand(i, 4, -1, 2);
					} else {
						setSprStand(i, 4, enemy_data[type][2], 1);
						sprite[9] = -11;
						sprite[SPR_IDX_GIF_OFFSET_Y] = 9;
					}
				} else if (enemy[2] == 55) {
					// State 1024 keeps the door shut, parks its chain of linked members and waits
					// until the player distance is under 100.
					if (enemy[3] == 1024) {
						enemy[12] = 1;
						setSprStand(i, 4, -1, 1);
						sprite[5] = 0;
						sprite[7] = 0;
						sprite[8] = 30;
						sprite[9] = 15;
						// Walks a chain of relative links: each member's enemy[17] offset is added to
						// the running base. The walk stops at the first offset of zero or below,
						// so the last member must hold 0. Every member is parked in state 0x800
						// and hidden.
						for (int link = enemy[17], linkBase = i; link > 0; linkBase += link, link = enemy_list[linkBase][17]) {
							enemy_list[linkBase + link][3] = 0x800;
							enemy_list[linkBase + link][0] = 0;
							spr[enemy_list[linkBase + link][4]][0] = 0;
						}
						if (playerDist(i) < 100) {
							enemy[3] = 0x1000;
						}
					} else if (enemy[3] == 4) {
						enemy[12] = 1;
						setSprStand(i, 4, -1, 1);
						sprite[5] = 0;
						sprite[7] = 0;
						sprite[8] = 30;
						sprite[9] = 15;
						// work[3] = 1 marks the door as one that stays open once fully slid, which
						// is checked in state 0x1000.
						work[3] = 1;
					} else if (enemy[3] == 0x1000) {
						// Slides 3 pixels a frame until sprite[7] reaches 15, where a door set to
						// stay open (work[3]) stays. The closing state 0x2000 reverses the step.
						if (sprite[7] >= 15) {
							if (work[3] != 1) {
								enemy[18] = 5;
								enemy[3] = 0x800;
							}
						} else {
							// sprite[7] and sprite[9] move in opposite directions. From 0 and 15,
							// five frames bring them to 15 and 0.
							sprite[7] += 3;
							sprite[9] -= 3;
						}
					} else if (enemy[3] == 0x800) {
						// Once the enemy[18] countdown is done, only the first linked row, at i +
						// enemy[17], is woken into state 0x400. The door itself starts closing.
						if (enemy[18] <= 0) {
							enemy[3] = 0x2000;
							enemy_list[i + enemy[17]][3] = 0x400;
							enemy_list[i + enemy[17]][0] = 1;
						}
					} else if (enemy[3] == 0x2000) {
						sprite[7] -= 3;
						sprite[9] += 3;
						if (sprite[7] <= 0) {
							// Closing ends when sprite[7] reaches 0, and the door drops to state
							// 1.
							enemy[3] = 1;
						}
					}
				}
				if (enemy[2] == 0) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					// Types 0 and 1 have a second sprite, whose index is in enemy[5]. It is passed
					// at register 60, written back, and gets its own offset pair from the same
					// table row.
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
					offsetIdx = em_img_offset_idx[enemy[2]][0] + (spr[enemy[5]][4] - enemy_data[type][2]) * 2;
					spr[enemy[5]][9] = em_img_offset[offsetIdx];
					spr[enemy[5]][SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
				}
				if (enemy[2] == 1) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					m_iReg[86] = timc;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
					offsetIdx = em_img_offset_idx[enemy[2]][0] + (spr[enemy[5]][4] - enemy_data[type][2]) * 2;
					spr[enemy[5]][9] = em_img_offset[offsetIdx];
					spr[enemy[5]][SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
					// The swap happens after the offsets have been computed, so a swapped frame
					// keeps frame 110's or 111's offset pair. With runCounter % 3, the base frame
					// shows one frame in three.
					if (sprite[4] == 110) {
						if (runCounter % 3 == 0) {
							sprite[4] = 110;
						} else {
							sprite[4] = 112;
						}
					}
					if (sprite[4] == 111) {
						if (runCounter % 3 == 0) {
							sprite[4] = 111;
						} else {
							sprite[4] = 113;
						}
					}
				}
				// Types 31 and 32 share the script in enemy_script[31]. Type 31 passes its second
				// sprite at 60 and writes it back. Type 32 instead passes its linked row at 89 and
				// that row's sprite at 110, read only.
				if (enemy[2] == 31 || enemy[2] == 32) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					if (enemy[2] == 31) {
						Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					} else {
						Array.Copy(enemy_list[i + enemy[17]], 0, m_iReg, 89, 21);
						Array.Copy(spr[enemy_list[i + enemy[17]][4]], 0, m_iReg, 110, 16);
					}
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					m_iReg[86] = timc;
					m_iReg[237] = player_dir;
					// Map size in pixels at 15 per tile. For example, 20 tiles across gives 300.
					m_iReg[249] = map_x_num * 15;
					m_iReg[250] = map_y_num * 15;
					Execute(enemy_script[31]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					if (enemy[2] == 31) {
						Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					}
					Array.Copy(m_iReg, 80, work, 0, 4);
					
				}
				if (enemy[2] == 42) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[251] = spr[92][SPR_IDX_PLUS_X];
					m_iReg[252] = spr[92][12];
					m_iReg[39] = enemy_data[type][2];
					// Type 42 also sees the state of row i + 4 and the work[1] counters of rows i
					// + 1 to i + 4. These, the player position and spr[92]'s position are all
					// written back after the script.
					m_iReg[241] = enemy_list[i + 4][3];
					m_iReg[242] = enemy_work[i + 1][1];
					m_iReg[243] = enemy_work[i + 2][1];
					m_iReg[244] = enemy_work[i + 3][1];
					m_iReg[245] = enemy_work[i + 4][1];
					m_iReg[255] = player_stat;
					// Partner rows sit 37 registers apart, at 126, 163 and 200, with 21 values
					// each. Type 14 uses the same layout.
					Array.Copy(enemy_list[i + 1], 0, m_iReg, 126, 21);
					Array.Copy(enemy_list[i + 2], 0, m_iReg, 163, 21);
					Array.Copy(enemy_list[i + 3], 0, m_iReg, 200, 21);
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 126, enemy_list[i + 1], 0, 21);
					Array.Copy(m_iReg, 163, enemy_list[i + 2], 0, 21);
					Array.Copy(m_iReg, 200, enemy_list[i + 3], 0, 21);
					player_x = m_iReg[37];
					player_y = m_iReg[38];
					spr[92][SPR_IDX_PLUS_X] = m_iReg[251];
					spr[92][12] = m_iReg[252];
					enemy_list[i + 4][3] = m_iReg[241];
					enemy_work[i + 1][1] = m_iReg[242];
					enemy_work[i + 2][1] = m_iReg[243];
					enemy_work[i + 3][1] = m_iReg[244];
					enemy_work[i + 4][1] = m_iReg[245];
					// The script signals a capture by setting work[2] to 1. This frame then sets
					// player_capture and calls wireCut.
					if (work[2] == 1) {
						player_capture = 1;
						wireCut();
					}
				} else if (enemy[2] == 81) {
					if (enemy[3] == 1) {
						// State 1 sets the pair's frames to the first frame and the one after it,
						// puts the second sprite at the first's position and shows both.
						sprite[4] = enemy_data[type][2];
						spr[enemy[5]][4] = enemy_data[type][2] + 1;
						spr[enemy[5]][SPR_IDX_PLUS_X] = sprite[SPR_IDX_PLUS_X];
						spr[enemy[5]][12] = sprite[12];
						sprite[0] = 2;
						spr[enemy[5]][0] = 2;
						enemy[12] = 3;
					} else if (enemy[3] == 2) {
						// Adds 150 to entry 15 of both sprites each frame. Starting from the -800
						// set at launch, this reaches 100 after six frames.
						sprite[15] += 150;
						spr[enemy[5]][15] += 150;
					} else if (enemy[3] == 0x400) {
						sprite[0] = 1;
						spr[enemy[5]][0] = 1;
						sprite[14] = -300;
						spr[enemy[5]][14] = 300;
						sprite[15] = -800;
						spr[enemy[5]][15] = -800;
						// The launch point comes from row i - 3 when that row is type 42, and
						// otherwise from row i - 4. The two sprites start 20 or 40 pixels apart
						// and have opposite values in entry 14.
						if (enemy_list[i - 3][2] == 42) {
							sprite[SPR_IDX_PLUS_X] = enemy_list[i - 3][8] - 10;
							spr[enemy[5]][SPR_IDX_PLUS_X] = sprite[SPR_IDX_PLUS_X] + 20;
							sprite[12] = enemy_list[i - 3][9] - 20;
						} else {
							sprite[SPR_IDX_PLUS_X] = enemy_list[i - 4][8] - 20;
							spr[enemy[5]][SPR_IDX_PLUS_X] = sprite[SPR_IDX_PLUS_X] + 40;
							sprite[12] = enemy_list[i - 4][9] - 20;
						}
						spr[enemy[5]][12] = sprite[12];
						enemy[3] = 2;
					}
				}
				if (enemy[2] == 24) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					// The next row is passed at 126 and written back together with the second
					// sprite.
					Array.Copy(enemy_list[i + 1], 0, m_iReg, 126, 21);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					Array.Copy(m_iReg, 126, enemy_list[i + 1], 0, 21);
				}
				if (enemy[2] == 25) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					// Type 25 reads the previous row and its sprite at 89 and 110. Neither is
					// written back.
					Array.Copy(enemy_list[i - 1], 0, m_iReg, 89, 21);
					Array.Copy(spr[enemy_list[i - 1][4]], 0, m_iReg, 110, 16);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
				}
				if (enemy[2] == 19) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					// player_stat goes into register 237, which types 31, 32 and 13 use for
					// player_dir.
					m_iReg[237] = player_stat;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
					// Shifts the image by one tile toward the facing side. enemy[10] = 0
					// gives +15 and 1 gives -15.
					if (enemy[3] == 32 && work[2] == 1 && player_stat != 4) {
						sprite[9] -= (enemy[10] * 2 - 1) * 15;
					}
				}
				if (enemy[2] == 13) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					Array.Copy(enemy_list[i + 1], 0, m_iReg, 126, 21);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					m_iReg[237] = player_dir;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					Array.Copy(m_iReg, 126, enemy_list[i + 1], 0, 21);
					// enemy[20] is raised after the write-back, so the script sees how many type
					// 13 frames have run before this one.
					enemy[20]++;
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					// Both sprites of this type get an extra 20 on top of the table offset.
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1] + 20;
					offsetIdx = em_img_offset_idx[enemy[2]][0] + (spr[enemy[5]][4] - enemy_data[type][2]) * 2;
					spr[enemy[5]][9] = em_img_offset[offsetIdx];
					spr[enemy[5]][SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1] + 20;
				}
				if (enemy[2] == 14) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Array.Copy(enemy_list[i + 1], 0, m_iReg, 126, 21);
					Array.Copy(enemy_list[i + 2], 0, m_iReg, 163, 21);
					Array.Copy(enemy_list[i + 3], 0, m_iReg, 200, 21);
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 126, enemy_list[i + 1], 0, 21);
					Array.Copy(m_iReg, 163, enemy_list[i + 2], 0, 21);
					Array.Copy(m_iReg, 200, enemy_list[i + 3], 0, 21);
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
				} else if (enemy[2] == 15) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					// The linked row at i + enemy[17] is read at 89 but not written back.
					Array.Copy(enemy_list[i + enemy[17]], 0, m_iReg, 89, 21);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
				}
				if (enemy[2] == 18) {
					// Entry 5 of the shared type-18 data row is reset to -1 before every type 18
					// script run.
					enemy_data[18][5] = -1;
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					// Only the state values of the next three rows are passed, at 251 to 253, and
					// they are written back after the script.
					m_iReg[251] = enemy_list[i + 1][3];
					m_iReg[252] = enemy_list[i + 2][3];
					m_iReg[253] = enemy_list[i + 3][3];
					m_iReg[7] = area_no;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					enemy_list[i + 1][3] = m_iReg[251];
					enemy_list[i + 2][3] = m_iReg[252];
					enemy_list[i + 3][3] = m_iReg[253];
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
				}
				if (enemy[2] == 36) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					m_iReg[37] = spr[92][SPR_IDX_PLUS_X];
					m_iReg[38] = spr[92][12];
					m_iReg[39] = enemy_data[type][2];
					// Registers 8 and 9 come from this slot's enemy_set row. The player-position
					// registers hold spr[92]'s position, which is written back, and player_fall is
					// both passed in and written back.
					m_iReg[8] = enemy_set[i][2];
					m_iReg[9] = enemy_set[i][3];
					m_iReg[248] = player_wire;
					m_iReg[255] = player_fall;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					spr[92][SPR_IDX_PLUS_X] = m_iReg[37];
					spr[92][12] = m_iReg[38];
					player_fall = m_iReg[255];
				}
				if (enemy[2] == 21) {
					Array.Copy(enemy, 0, m_iReg, 10, 27);
					Array.Copy(sprite, 0, m_iReg, 40, 20);
					Array.Copy(work, 0, m_iReg, 80, 4);
					Array.Copy(spr[enemy[5]], 0, m_iReg, 60, 20);
					m_iReg[37] = player_x;
					m_iReg[38] = player_y;
					m_iReg[39] = enemy_data[type][2];
					m_iReg[84] = map_x;
					m_iReg[85] = map_y;
					Execute(enemy_script[enemy[2]]);
					Array.Copy(m_iReg, 10, enemy, 0, 27);
					Array.Copy(m_iReg, 40, sprite, 0, 20);
					Array.Copy(m_iReg, 80, work, 0, 4);
					Array.Copy(m_iReg, 60, spr[enemy[5]], 0, 20);
					int offsetIdx = em_img_offset_idx[enemy[2]][0] + (sprite[4] - enemy_data[type][2]) * 2;
					sprite[9] = em_img_offset[offsetIdx];
					sprite[SPR_IDX_GIF_OFFSET_Y] = em_img_offset[offsetIdx + 1];
					// The second sprite's offset grows 4 pixels per step of enemy[20]. For
					// example, 3 gives -16.
					spr[enemy[5]][9] = -4 - enemy[20] * 4;
					spr[enemy[5]][SPR_IDX_GIF_OFFSET_Y] = -30;
				}
				// work[0] reaches the next script run at register 80. Type 42 gets its own state
				// there, and every other type gets 1 if enemy[3] changed during this frame's
				// handling and 0 otherwise. For example, a state that went from 1 to 2 gives 1.
				if (enemy[2] == 42) {
					work[0] = enemy[3];
				} else if (prevState != enemy[3]) {
					work[0] = 1;
				} else {
					work[0] = 0;
				}
			}
		}
	}
}
