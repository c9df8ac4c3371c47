/*
 * Runs the play loop as a state machine on gameSubState. Sub-state 0 loads the area's images, area
 * record, map, door table and enemy images. Sub-state 1 pauses briefly. Sub-state 2 puts the
 * player at door_no and resets player, shot, wire, enemy and event state. Sub-state 3 plays one
 * frame. Sub-state 4 refills health after a death and goes back to 2. Each frame turns sprite
 * positions back into world positions, simulates, then writes screen positions back before
 * drawing.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;

namespace Bionic
{
	public partial class BionicWM : Form, PlayerListener
	{
		#region Game Logic

		#region main

		/// <summary>
		/// i0–i3, x0–x3, y0–y3, hit and hit_t are not declared here, so they are shared fields used
		/// as scratch. Any step may overwrite them, and no value carries meaning from one block to
		/// the next unless it is set just before use.
		/// </summary>
		private void gameMain()
		{
			// q carries a shot's or the wire's facing into enemy knockback. v becomes -1 or +1 as
			// the horizontal probe direction for wall checks. Both are set right before each use.
			int q, v, w;
			// tmp offsets the first soft-key label. It stays 0 in sub-states 0 and 2, and
			// sub-state 3 sets it to 1 while the wire is anchored or reeling.
			sbyte tmp = 0;
			// sndflg limits a batch of shots, or a batch of spark deflections, to one sound per
			// frame. It is reset before each batch.
			bool sndflg = false;

			switch (gameSubState)
			{
				case 0:
					// Both soft keys are blanked while the area loads, so no key input acts during
					// loading.
					setSoftLabel(SOFT_KEY_1, SOFT_KEY_NONE);
					setSoftLabel(SOFT_KEY_2, SOFT_KEY_NONE);

					// The caller's state is kept in prevGameState/prevGameSubState, and the
					// progress bar is set for four steps. updateProgress is called exactly four
					// times below: after the header images, after the area record, after the map,
					// and after the enemy images.
					prevGameState = gameState;
					prevGameSubState = gameSubState;
					gameState = GAME_STATE_LOADING;
					gameSubState = 2;
					initProgress(bootText[0], 4);

					try
					{
						// The header and the three tile images are only created while null, so
						// they are loaded once and reused on every later area load. A load failure
						// is printed and loading goes on with whatever images exist.
						if (inGameHeader == null)
						{
							inGameHeader = createImageFromResource("ingame_header.png");
						}

						if (inGameTileLeft == null)
						{
							inGameTileLeft = createImageFromResource("tile_left_ingame.png");
						}

						if (inGameTileRight == null)
						{
							inGameTileRight = createImageFromResource("tile_right_ingame.png");
						}

						if (inGameTileMiddle == null)
						{
							inGameTileMiddle = createImageFromResource("tile_middle_ingame.png");
						}
					}
					catch (Exception e)
					{
						print(e.ToString());
					}

					updateProgress();
					area_data = null;
					// The area record is read as big or little pairs by spdByteToLong, two bytes
					// per value. Length >> 1 drops a trailing odd byte. For example, an 11-byte
					// record yields 5 shorts.
					sbyte[] spr_data = spdLoadData("biob", area_no);

					i1 = spr_data.Length >> 1;
					area_data = new short[i1];

					for (i0 = 0; i0 < i1; i0++)
					{
						area_data[i0] = (short)spdByteToLong(spr_data, i0 * 2, 2);

						// Entry 4 is the music track later passed to playBGM. For the eight listed
						// areas it is replaced with 6 whatever the record holds, so those areas
						// share that track.
						if (i0 == 4)
						{
							if (area_no == 52 || area_no == 53 || area_no == 55 || area_no == 56 || area_no == 58 || area_no == 59 || area_no == 61 || area_no == 62)
							{
								area_data[i0] = 6;
							}
						}
					}

					// Entry 0 selects the image set and entry 1 the map. CollectGarbage runs
					// between the large loads so that the old data can be freed before the new
					// data is allocated.
					loadImage(area_data[0]);
					updateProgress();
					CollectGarbage();
					loadMap(area_data[1]);

					CollectGarbage();
					updateProgress();

					// tutorial
					if (tutorial)
					{
						// In the tutorial, record 51 replaces area_data, but only its first value
						// is decoded, so every later entry of the new array stays 0. Only the
						// image set is then reloaded from it.
						spr_data = spdLoadData("biob", 51);
						i1 = spr_data.Length >> 1;
						area_data = new short[i1];

						for (i0 = 0; i0 < 1; i0++)
						{
							area_data[i0] = (short)spdByteToLong(spr_data, i0 * 2, 2);
						}

						loadImage(area_data[0]);
					}

					// The old door table is dropped and collected first. The new one comes from
					// record 63 + area_no with 9 values per door. In the tutorial,
					// door_tutorial.dat overrides it.
					door_list = null;
					CollectGarbage();
					door_list = loadBinalyShort(63 + area_no, 9);

					if (tutorial)
					{
						door_list = loadShortData("door_tutorial.dat", 9);
					}

					// When no door table loads, the method returns with gameSubState 0 and
					// gameState still GAME_STATE_LOADING, so the next call retries the whole load
					// from the start.
					if (door_list == null)
					{
						gameSubState = 0;
						return;
					}

					// 敵画像準備
					createSpriteData(spdLoadData("biob", 265));
					// enemy_img_st_idx[area] holds a start offset and a pair count into
					// enemy_img_st. Each pair is an enemy type and the image to store in
					// enemy_data[type][2]. For example, start 10 and count 2 reads the pairs at
					// 10–11 and 12–13.
					i2 = enemy_img_st_idx[area_no][0];

					for (i0 = 0; i0 < enemy_img_st_idx[area_no][1]; i0++)
					{
						i1 = enemy_img_st[i2 + (i0 * 2) + 0];
						enemy_data[i1][2] = enemy_img_st[i2 + (i0 * 2) + 1];
					}

					// tutorial
					if (tutorial)
					{
						// The tutorial then applies the pairs for row 51 on top of the area's own,
						// so its types win where both rows name the same type.
						i2 = enemy_img_st_idx[51][0];
						for (i0 = 0; i0 < enemy_img_st_idx[51][1]; i0++)
						{
							i1 = enemy_img_st[i2 + (i0 * 2) + 0];
							enemy_data[i1][2] = enemy_img_st[i2 + (i0 * 2) + 1];
						}
					}

					updateProgress();

					// 使った装備品等クリア
					hp_upgrade = false;
					// These equipment flags are cleared on every area load. They do not survive a
					// door transition.
					hp_hide = false;
					clearKeyPress();
					waiting(500);

					// Loading ends by entering play sub-state 1 after a half-second wait.
					// Sub-state 1 then waits again before placement.
					gameState = GAME_STATE_GAME;
					gameSubState = 1;
					break;
				case 1:
					waiting(200);
					// This is only a short delay step between loading and placing the player.
					gameState = GAME_STATE_GAME;
					gameSubState = 2;
					break;
				case 2:
					// Sprite data from record 277 is rebuilt on every placement, including
					// respawns from sub-state 4, which resets any sprite changes made during the
					// last life.
					createSpriteData(spdLoadData("biob", 277));
					int msg_height = 0;

					// message
					spr[94][SPR_IDX_PLUS_Y] = 142 - (gameFont.getHeight(FONT_MENU_FONT) + msg_height) - 1;
					spr[94][8] = (gameFont.getHeight(FONT_MENU_FONT) + msg_height) + 2;

					// 主人公の状態をゲートの位置の状態にセット
					player_x = door_list[door_no][3] * TW;
					player_y = door_list[door_no][4] * TH;
					map_x = door_list[door_no][5] * TW;
					map_y = door_list[door_no][6] * TH;

					spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = player_x - map_x;
					spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = player_y - map_y;
					spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
					spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
					player_img = PL_IMG_STAND_RIGHT;

					spr[SPR_IDX_PLAYER][SPR_IDX_GIF_TYPE] = player_img;
					spr[SPR_IDX_PLAYER][SPR_IDX_GIF_OFFSET_X] = pl_img_offset[player_img][0];
					spr[SPR_IDX_PLAYER][SPR_IDX_GIF_OFFSET_Y] = pl_img_offset[player_img][1];
					// initMap runs after map_x/map_y are set from the door, so the first drawn
					// view matches the camera position.
					initMap();

					// 主人公入場
					spr[SPR_IDX_PLAYER][SPR_IDX_VISIBLE] = SPR_VISIBLE_VISIBLE;
					player_stat = PL_ST_STAND;
					player_dir = PL_DIR_RIGHT;

					// 主人公の状態
					player_wire = 0;
					player_inv = 0;
					player_fall = 0;
					player_fall_dead = 0;
					player_cnt = 0;
					wire_stat = 0;

					// Every player shot slot is deactivated and hidden.
					for (i0 = 0; i0 < weapon_stat.Length; i0++)
					{
						weapon_stat[i0][1] = 0;
						spr[SPR_IDX_WP_START + i0][SPR_IDX_VISIBLE] = 0;
					}
					m_shot = 0;
					m_shot_cnt = 0;
					pow_use = 0;
					player_capture2 = 0;
					statusDisp();

					// 敵をセット
					enemy_set = null;

					// Areas 0, 1 and 9 read their enemy layout from a .dat file named by door
					// column 7. Other areas read a binary record with that number and 9 values per
					// row. The tutorial replaces both with loadEnemySet().
					if (area_no == 0 || area_no == 1 || area_no == 9)
					{
						enemy_set = loadEnemySet(door_list[door_no][7] + ".dat");
					}
					else
					{
						enemy_set = loadBinalyShort(door_list[door_no][7], 9);
					}

					// tutorial
					if (tutorial)
					{
						enemy_set = loadEnemySet();
					}

					enemy_list = null;
					CollectGarbage();
					// enemy_list is a fixed 60×27 table. Enemies take rows 0..enemy_set.Length-1
					// and five explosion rows follow, so a layout longer than 55 rows would index
					// past its end.
					enemy_list = Utilities.create2DJaggedIntegerArray(60, 27);
					// Sprite slots are handed out in sequence from SPR_IDX_ENEMY_START, and
					// enemy_data[type][1] sprites go to each enemy from column 4 on. For example,
					// enemies needing 2 and 1 sprites from start S get S,S+1 and S+2, and the five
					// explosions then take S+3..S+7.
					i3 = SPR_IDX_ENEMY_START;
					for (i0 = 0; i0 < enemy_set.Length; i0++)
					{
						enemyListInit(i0);
						enemy_work[i0][0] = 0;
						enemy_work[i0][1] = 0;
						enemy_work[i0][2] = 0;
						enemy_work[i0][3] = 0;
						i2 = enemy_set[i0][0];
						for (i1 = 0; i1 < enemy_data[i2][1]; i1++)
						{
							enemy_list[i0][2 + 2 + i1] = i3;
							spr[i3][SPR_IDX_GIF_TYPE] = enemy_data[i2][2];
							i3++;
						}
					}

					// 爆発
					exp_st_no = enemy_set.Length;
					for (i0 = exp_st_no; i0 < exp_st_no + 5; i0++)
					{
						// Every explosion row uses type 57 with state 1, takes its life and column
						// 14 from enemy_data[57], and owns a single sprite in column 4.
						i1 = 57;
						enemy_list[i0][2] = i1;
						enemy_list[i0][3] = 1;
						enemy_list[i0][ENEMY_LIST_LIFE] = enemy_data[i1][7];
						enemy_list[i0][14] = enemy_data[i1][14];

						enemy_list[i0][4] = i3;
						spr[i3][SPR_IDX_GIF_TYPE] = enemy_data[i1][2];
						i3++;
					}

					// 敵の武器クリア
					for (i0 = 0; i0 < enemy_wp.Length; i0++)
					{
						enemy_wp[i0][1] = 0;
					}

					// イベント
					for (i0 = 0; i0 < event_list.Length; i0++)
					{
						// Column 6 of event_list is cleared on each placement so that events can
						// fire again. Rows 15, 26, 36 and 48 keep their value.
						if (i0 != 15 && i0 != 26 && i0 != 36 && i0 != 48)
						{
							event_list[i0][6] = 0;
						}
					}

					// A value of -1 in entry 4 leaves the music alone. Any other value starts that
					// track.
					if (area_data[4] != -1)
					{
						playBGM(area_data[4]);
					}

					// tmp is still 0 here, so the first label starts at its base value. The frame
					// loop then updates it.
					setSoftLabel(SOFT_KEY_1, (sbyte)(EasyPlayContext.SOFT_POST_GAME + tmp));
					setSoftLabel(SOFT_KEY_2, EasyPlayContext.SOFT_PAUSE);
					gameSubState = 3;
					waiting(500);
					break;
				case 3: 	// ゲームメイン

					// Values other than 0 and 1<<14 mean the wire is anchored (1<<15) or reeling
					// (1<<16), and in that case the first soft key shows the alternate label.
					if (player_wire != 0 && player_wire != 16384)
					{
						tmp = 1;
					}
					setSoftLabel(SOFT_KEY_1, (sbyte)(EasyPlayContext.SOFT_POST_GAME + tmp));

					if (tutorial)
					{
						// In the tutorial, HP is pinned to 2 and the weapon to 0 at the start of
						// every frame, so damage there never kills and weapon changes do not
						// stick.
						player_hp = 2;
						weapon_id = 0;
					}

					if (explode)
					{
						// While explode is set, vibration pulses at runCounter 0, 2, 5 and 8 and
						// then stays on from 12. runCounter is not advanced in this method.
						if (runCounter == 0)
						{
							vibrate(100);
						}
						else if (runCounter == 2)
						{
							vibrate(200);
						}
						else if (runCounter == 5)
						{
							vibrate(200);
						}
						else if (runCounter == 8)
						{
							vibrate(300);
						}
						else if (runCounter >= 12)
						{
							vibrate(1800);
						}
					}

					// Sprites hold screen coordinates from the end of the last frame. Here they
					// are turned back into world coordinates from player_x/wire_x, the weapon_stat
					// positions and the enemy_list copies, and all simulation below works in world
					// space.
					spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = player_x;
					spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = player_y;

					spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = wire_pre_x = wire_x;
					spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = wire_pre_y = wire_y;

					// weapon_stat columns 4–5 keep the position from the start of this frame. The
					// hit tests later sweep from them to the moved sprite position.
					for (i0 = 0; i0 < 5; i0++)
					{
						weapon_stat[i0][4] = weapon_stat[i0][2];
						weapon_stat[i0][5] = weapon_stat[i0][3];
						spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X] = weapon_stat[i0][2];
						spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y] = weapon_stat[i0][3];
					}

					enemyEntry(map_x, map_y);
					for (i0 = 0; i0 < exp_st_no + 5; i0++)
					{
						// Only active rows (column 1 non-zero) are restored. A sprite id of 0 in
						// the left or right column means that enemy has no such sprite.
						if (enemy_list[i0][1] != 0)
						{
							i1 = enemy_list[i0][ENEMY_LIST_SPRITEID_LEFT];
							if (i1 != 0)
							{
								spr[i1][SPR_IDX_PLUS_X] = enemy_list[i0][ENEMY_LIST_PRE_X];
								spr[i1][SPR_IDX_PLUS_Y] = enemy_list[i0][ENEMY_LIST_PRE_Y];
							}
							i1 = enemy_list[i0][ENEMY_LIST_SPRITEID_RIGHT];
							if (i1 != 0)
							{
								spr[i1][SPR_IDX_PLUS_X] = enemy_list[i0][21];
								spr[i1][SPR_IDX_PLUS_Y] = enemy_list[i0][22];
							}
						}
					}
					for (i0 = 0; i0 < enemy_wp.Length; i0++)
					{
						// Enemy shots keep their start-of-frame position in columns 4–5 for the
						// same swept tests.
						enemy_wp[i0][4] = enemy_wp[i0][2];
						enemy_wp[i0][5] = enemy_wp[i0][3];
						spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] = enemy_wp[i0][2];
						spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] = enemy_wp[i0][3];
					}

					for (i0 = 0; i0 < 5; i0++)
					{
						i1 = SPR_IDX_WP_START + i0;
						i2 = weapon_stat[i0][0];

						if (weapon_stat[i0][1] != 0)
						{
							spr[i1][SPR_IDX_VISIBLE] = 1;
						}

						// Column 7 is a shot's remaining lifetime in frames, and -1 never expires.
						// For example, 3 counts 2, 1, 0, and the shot is removed on the third
						// frame.
						if (weapon_stat[i0][7] != -1)
						{
							weapon_stat[i0][7]--;

							if (weapon_stat[i0][7] <= 0)
							{
								weapon_stat[i0][1] = 0;
								spr[i1][SPR_IDX_VISIBLE] = 0;
							}
						}
						// A shot's image is picked from player_weapon[id][1] or [2] by the
						// direction stored at launch, and then moveSpriteXY advances it by its
						// velocity.
						spr[i1][SPR_IDX_GIF_TYPE] = player_weapon[i2][1 + weapon_stat[i0][6]];
						spr[i1][SPR_IDX_GIF_OFFSET_X] = player_weapon[i2][3];
						spr[i1][SPR_IDX_GIF_OFFSET_Y] = player_weapon[i2][4];

						moveSpriteXY(i1);
					}

					// 主人公の移動
					if (isPadPressed(key_down))
					{
						if ((player_stat & (PL_ST_STAND | PL_ST_WALK | PL_ST_ROLL)) != 0 && player_wire == 0 && player_numa == 0)
						{
							player_stat = PL_ST_CROUCH;
						}
					}
					else if (isPadPressed(key_left))
					{
						if ((player_stat & (PL_ST_STAND | PL_ST_CROUCH | PL_ST_WALK | PL_ST_ROLL)) != 0 && player_wire == 0)
						{
							// A crouching player who presses a direction becomes WALK without
							// turning on that frame. The turn happens on the next frame, once the
							// state is WALK.
							if (player_stat != PL_ST_CROUCH)
								player_dir = PL_DIR_LEFT;
							player_stat = PL_ST_WALK;
						}
						// In the air or while attacking or climbing, a direction only turns the
						// player and does not change the state.
						if ((player_stat & (PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL | PL_ST_CLIMB)) != 0 && player_wire == 0)
						{
							player_dir = PL_DIR_LEFT;
						}
					}
					else if (isPadPressed(key_right))
					{
						if ((player_stat & (PL_ST_STAND | PL_ST_CROUCH | PL_ST_WALK | PL_ST_ROLL)) != 0 && player_wire == 0)
						{
							if (player_stat != PL_ST_CROUCH)
								player_dir = PL_DIR_RIGHT;
							player_stat = PL_ST_WALK;
						}
						if ((player_stat & (PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL | PL_ST_CLIMB)) != 0 && player_wire == 0)
						{
							player_dir = PL_DIR_RIGHT;
						}
					}
					else
					{
						if (player_wire == 0 && (player_stat & (PL_ST_WALK | PL_ST_CROUCH)) != 0)
						{
							player_stat = PL_ST_STAND;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
						}
					}

					// 主人公の伏せ
					if (isTrgPressed(key_wire_crouch) || isPadPressed(key_fire_crouch))
					{
						// Either crouch key crouches from standing, walking or the ROLL state, but
						// not while the wire is out or player_numa is set.
						if ((player_stat & (PL_ST_STAND | PL_ST_WALK | PL_ST_ROLL)) != 0 && player_wire == 0 && player_numa == 0)
						{
							player_stat = PL_ST_CROUCH;
						}
					}

					// 鞭
					if (isTrgPressed(key_wire) || isTrgPressed(key_wire_up) || isTrgPressed(key_wire_forward) || isTrgPressed(key_wire_crouch))
					{
						// A wire can only start when none is out and wire_wait is 0. It begins
						// extending (1<<14) at frame 1 with wire_stat 4.
						if (player_wire == 0 && wire_wait == 0 && (player_stat & (PL_ST_STAND | PL_ST_WALK | PL_ST_CROUCH | PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL)) != 0)
						{
							wire_stat = 4;
							player_wire = 1 << 14;
							wire_cnt = 1;
							if (player_numa == 0)
							{
								// Sideways input on the ground, the forward key, a crouch or the
								// crouch-wire key switch wire_stat to 2. Up on the ground or in
								// the air, or the up-wire key, sets 1, and since that test runs
								// last, it wins over 2.
								if (isPadPressed(key_left | key_right) && (player_stat & (PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL)) == 0 || isTrgPressed(key_wire_forward))
								{
									wire_stat = 2;
								}
								if (player_stat == PL_ST_CROUCH || isTrgPressed(key_wire_crouch))
								{
									wire_stat = 2;
								}
							}

							if (isPadPressed(key_up) && (player_stat & (PL_ST_STAND | PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL)) != 0 || isTrgPressed(key_wire_up))
							{
								wire_stat = 1;
							}
							playSound(EasyPlayContext.SND_PLAYER_WHIP);
						}
					}

					// 武器選択
					if (isTrgPressed(key_item) && area_no != 48 && !tutorial)
					{
						// The weapon index steps forward and wraps from 4 to 0, skipping every
						// weapon whose item_list entry is 0. Area 48 and the tutorial keep the
						// current weapon.
						do
						{
							weapon_id++;
							if (weapon_id > 4)
							{
								weapon_id = 0;
							}
						} while (item_list[ITEM_LIST_TYPE_WEAPON][weapon_id] == 0);
					}

					// 主人公武器(メイン)発射
					i1 = 0;

					bool bFired = false;
					if ((player_stat & (PL_ST_STAND | PL_ST_WALK | PL_ST_CROUCH | PL_ST_ATTACK | PL_ST_CLIMB | PL_ST_JUMP | PL_ST_PARAFALL)) != 0 && (player_wire & (1 << 14 | 1 << 16)) == 0)
					{
						if (isTrgPressed(key_fire) || isTrgPressed(key_fire_crouch) || bAutoFire)
						{
							// Weapons 1 and 3 count their free slots and only fire a full volley
							// when all of them are free. For example, a limit of 3 with one shot
							// still flying gives i1 = 2, so nothing fires.
							if (weapon_id == 1 || weapon_id == 3)
							{
								i1 = 0;
								for (i0 = 0; i0 < weapon_lim[weapon_id]; i0++)
								{
									if (weapon_stat[i0][1] == 0)
									{
										i1++;
									}
								}
							}
							else
							{
								i1 = weapon_lim[weapon_id];
							}

							// A weapon-4 press starts a three-frame burst. While m_shot_cnt is
							// above 0, i1 is forced to the limit, so the burst fires on the
							// following frames with no key held.
							if (weapon_id == 4 && m_shot_cnt == 0)
							{
								m_shot = 0;
								m_shot_cnt = 3;
							}
							bFired = true;
						}
					}

					if (m_shot_cnt > 0)
					{
						i1 = weapon_lim[weapon_id];
						m_shot_cnt--;
					}

					if (i1 == weapon_lim[weapon_id])
					{
						i1 = 0;
						sndflg = false;

						// Each free slot below the limit gets a shot. Weapons other than 1 and 3
						// stop after the first slot they fill, so they launch one shot per frame.
						for (i0 = 0; i0 < weapon_lim[weapon_id]; i0++)
						{
							if (weapon_stat[i0][1] == 0)
							{
								weapon_stat[i0][1] = 1;
								weapon_stat[i0][0] = weapon_id;
								i2 = 1;

								// i2 becomes -1 for direction 0 and +1 otherwise. It flips spawn
								// offsets and speeds to the facing side.
								if (player_dir == 0)
								{
									i2 = -1;
								}

								weapon_stat[i0][6] = player_dir;
								// The shot appears 20 px ahead of the player with its previous x
								// 18 px ahead, so its first swept box is only 2 px wide. It sits
								// 15 px above the feet when crouching and 21 px above otherwise.
								weapon_stat[i0][2] = player_x + 20 * i2;
								weapon_stat[i0][4] = player_x + 18 * i2;

								spr[SPR_IDX_WP_START + i0][SPR_IDX_VISIBLE] = 1;

								if (weapon_id == 4)
								{
									// Burst shots read speed pairs at m_shot, which steps 0, 2, 4,
									// 1, 3 as it moves by 2 modulo 5. Slot 1 of weapon 4 is given
									// visibility 2 instead of 1.
									spr[SPR_IDX_WP_START + i0][SPR_IDX_VELOCITY_X] = player_wp_speed[weapon_id][m_shot] * i2;
									spr[SPR_IDX_WP_START + i0][SPR_IDX_VELOCITY_Y] = player_wp_speed[weapon_id][1 + m_shot];
									if (i0 == 1)
									{
										spr[SPR_IDX_WP_START + i0][SPR_IDX_VISIBLE] = 2;
									}
								}
								else
								{
									// Volley shots read speed pairs at i1 = 0, 2, 4, so each shot
									// in the volley takes the next x,y pair from player_wp_speed.
									spr[SPR_IDX_WP_START + i0][SPR_IDX_VELOCITY_X] = player_wp_speed[weapon_id][i1] * i2;
									spr[SPR_IDX_WP_START + i0][SPR_IDX_VELOCITY_Y] = player_wp_speed[weapon_id][1 + i1];
								}

								if (player_stat == PL_ST_CROUCH)
								{
									weapon_stat[i0][3] = player_y - 15;
								}
								else
								{
									weapon_stat[i0][3] = player_y - 21;
								}
								weapon_stat[i0][5] = weapon_stat[i0][3];
								weapon_stat[i0][7] = player_weapon[weapon_id][8];

								spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X] = weapon_stat[i0][2];
								spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y] = weapon_stat[i0][3];
								spr[SPR_IDX_WP_START + i0][SPR_IDX_GIF_TYPE] = player_weapon[weapon_id][1 + player_dir];
								spr[SPR_IDX_WP_START + i0][SPR_IDX_GIF_OFFSET_X] = player_weapon[weapon_id][3];
								spr[SPR_IDX_WP_START + i0][SPR_IDX_GIF_OFFSET_Y] = player_weapon[weapon_id][4];

								if (!sndflg)
								{
									playSound(player_weapon[weapon_id][7]);
									sndflg = true;
								}

								i1 += 2;
								m_shot = (m_shot + 2) % 5;

								if (weapon_id != 1 && weapon_id != 3)
								{
									break;
								}
							}
						}
					}

					// Normal scrolling is chosen here. The swing and roll branches switch it to 2
					// so that the camera follows the hook.
					scroll_stat = 1;

					// 主人公の無敵状態(敵に攻撃を受けた)
					if (player_inv != 0)
					{
						// pow_use is cleared only on a frame where invincibility has already
						// reached 0.
						player_inv--;
					}
					else
					{
						pow_use = 0;
					}

					if (player_inv > 0 && (player_stat & PL_ST_DIE_1) == 0)
					{
						// The sprite blinks while invincible. For example, inv 5 gives 6 % 3 = 0
						// and visibility 2, while inv 4 gives 5 % 3 = 2 and stays visible, so one
						// frame in three shows value 2.
						if (((player_inv + 1) % 3) > 0)
						{
							spr[SPR_IDX_PLAYER][SPR_IDX_VISIBLE] = SPR_VISIBLE_VISIBLE;
						}
						else
						{
							spr[SPR_IDX_PLAYER][SPR_IDX_VISIBLE] = 2;
						}
					}
					else if (area_no != 6)
					{
						spr[SPR_IDX_PLAYER][SPR_IDX_VISIBLE] = SPR_VISIBLE_VISIBLE;
					}

					switch (player_stat)
					{
						case PL_ST_STAND: 	// 立ち止まり
							player_cnt = 0;
							// Stand and crouch images are left/right pairs, so adding player_dir
							// (0 or 1) picks the side.
							player_img = PL_IMG_STAND_LEFT + player_dir;
							break;
						case PL_ST_CROUCH: 	// 伏せ
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							player_cnt = 0;
							player_img = PL_IMG_CROUCH_LEFT + player_dir;
							break;
						case PL_ST_WALK: 	// 歩行
							// Walking speed is -600 for direction 0 and +600 for direction 1. The
							// image alternates between two walk frames each frame, and player_cnt
							// wraps at 10000.
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 600 * (player_dir * 2 - 1);
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							player_img = PL_IMG_WALK_1_LEFT + player_dir + (player_cnt & 1) * 2;
							player_cnt = (player_cnt + 1) % 10000;
							break;
						case PL_ST_SWING: 	// 攻撃（鞭のぶら下がり後）
							spr[SPR_IDX_WIRE][SPR_IDX_VISIBLE] = 1;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							player_cnt = 0;

							scroll_stat = 2;
							// pl_swing rows hold the wire image, the player image, x and y offsets
							// scaled by wire_len percent, a y adjustment, the facing, and the
							// frames per step.
							spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = pl_swing[wire_cnt][0];
							player_img = pl_swing[wire_cnt][1];
							player_dir = pl_swing[wire_cnt][6];

							// swing_frm is refilled when it reaches 0 and counted down below, and
							// wire_cnt advances once it hits 0 again. For example, a step length
							// of 3 holds each pose for three frames.
							if (swing_frm <= 0)
							{
								swing_frm = pl_swing[wire_cnt][7];
							}
							spr[SPR_IDX_WIRE][5] = 0;
							spr[SPR_IDX_WIRE][6] = 0;
							// The wire sprite is clipped to the image width, and to the image
							// height scaled by wire_len percent plus 3. For example, a 40 px
							// half-zoom height at wire_len 50 gives 23.
							spr[SPR_IDX_WIRE][7] = image_data[pl_swing[wire_cnt][0]].Width / SPR_HALF_ZOOM;
							spr[SPR_IDX_WIRE][8] = image_data[pl_swing[wire_cnt][0]].Height / SPR_HALF_ZOOM * wire_len / 100 + 3;
							spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = hook_x;
							spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = hook_y;
							spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_Y] = 0;
							spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x + pl_swing[wire_cnt][2] * wire_len / 100;

							// Wire images below 39 are drawn to the left of the hook and the
							// others to the right, hence the two x offsets.
							if (pl_swing[wire_cnt][0] < 39)
							{
								spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = -spr[SPR_IDX_WIRE][7] + 3;
							}
							else
							{
								spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = -3;
							}

							spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = hook_y + pl_swing[wire_cnt][3] * wire_len / 100 + pl_swing[wire_cnt][5];

							// Wire or up releases the swing into a stand with the wire reeling in
							// (1<<16).
							if (isTrgPressed(key_wire | key_up))
							{
								player_stat = PL_ST_STAND;
								player_wire = 1 << 16;
							}
							else
							{
								swing_frm--;
								if (swing_frm <= 0)
								{
									wire_cnt = (wire_cnt + 1) % pl_swing.Length;
								}
							}

							// Dismounts only launch at swing frame 6 facing left or frame 13
							// facing right. Down dismounts at any frame once wire_wait is 0. All
							// three clear the wire and go airborne as ATTACK.
							if (isPadPressed(key_left) && player_dir == 0 && wire_cnt == 6)
							{
								player_stat = PL_ST_ATTACK;
								player_wire = 0;
								wire_stat = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = -500;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
							}
							else if (isPadPressed(key_right) && player_dir != 0 && wire_cnt == 13)
							{
								player_stat = PL_ST_ATTACK;
								player_wire = 0;
								wire_stat = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
							}
							else if (isPadPressed(key_down) && wire_wait == 0)
							{
								player_stat = PL_ST_ATTACK;
								player_wire = 0;
								wire_stat = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (player_dir * 2 - 1);
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -600;
							}
							break;
						case PL_ST_ATTACK: 	// 攻撃
							player_img = PL_IMG_STAND_LEFT + player_dir;
							break;
						case PL_ST_CLIMB: 	// 攻撃（鞭にぶら下がり静止時）
							if (isPadPressed(key_up))
							{
								// Pulling up onto a ledge needs a map value of 1 two tiles above
								// the hook, a wire no taller than 20 px, and an anchored wire. It
								// then lands via the FALL state.
								if (collisionMap(hook_x, hook_y - 15 - 30) == 1 && spr[SPR_IDX_WIRE][8] <= 20 && player_wire == (1 << 15))
								{
									player_stat = PL_ST_FALL;
									player_wire = 0;
									player_cnt = 0;
								}
							}
							else if (isTrgPressed(key_down))
							{
								player_stat = PL_ST_JUMP;
								player_wire = 0;
							}
							else if (isPadPressed(key_left))
							{
								player_dir = PL_DIR_LEFT;
								player_img = PL_IMG_STAND_ON_WIRE_LEFT;
								spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x - 2;
							}
							else if (isPadPressed(key_right))
							{
								player_dir = PL_DIR_RIGHT;
								player_img = PL_IMG_STAND_ON_WIRE_RIGHT;
								spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x + 1;
							}
							break;
						case PL_ST_FALL:
							player_img = PL_IMG_CROUCH_LEFT + player_dir;
							// FALL places the feet two tiles above the hook's tile row and becomes
							// a stand at once. For example, with TH 15 and hook_y 300 the feet go
							// to (20 - 2) * 15 = 270.
							spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = (hook_y / TH - 2) * TH;
							player_stat = PL_ST_STAND;
							break;
						case PL_ST_JUMP:
						case PL_ST_PARAFALL:
							player_img = PL_IMG_STAND_LEFT + player_dir;
							break;
						case PL_ST_DAMAGE:
							// If HP has dropped below 0 and the volatile item 0 is held, it
							// revives once per life to player_next_exp + 2. kusuri_use blocks a
							// second use until sub-state 4 clears it.
							if (player_hp < 0 && item_list[ITEM_LIST_TYPE_VOLATILE][0] != 0 && kusuri_use == 0)
							{
								player_hp = player_next_exp + 2;
								kusuri_use = 1;
							}

							// player_cnt is compared before the decrement, so a count of 5 keeps
							// the damage pose for six frames, and only then returns to air control
							// if HP is not negative.
							if (player_cnt-- <= 0 && player_hp >= 0)
							{
								player_stat = PL_ST_PARAFALL;
							}
							player_img = 31 + player_dir;
							break;
						case PL_ST_DIE_1:
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							// The death sound plays when the countdown passes 10, after all other
							// sounds are stopped.
							if (player_cnt == 10)
							{
								stopAllSound();
								playSound(EasyPlayContext.SND_PLAYER_DEAD);
							}

							if (player_cnt-- <= 0)
							{
								// player_rest is also tested before its decrement. At 0 the game
								// ends and the count is set back to 0, and above 0 one life is
								// spent and sub-state 4 respawns.
								if (player_rest-- <= 0)
								{
									gameState = GAME_STATE_GAMEOVER;
									gameSubState = 0;
									player_rest = 0;
								}
								else
								{
									gameSubState = 4;
								}
							}
							// The body switches to visibility 2 when dying in player_numa, falling
							// off the map, or at the end of the countdown.
							if (player_numa != 0 || player_fall_dead != 0 || player_cnt <= 0)
							{
								spr[SPR_IDX_PLAYER][SPR_IDX_VISIBLE] = 2;
							}
							player_img = 33 + player_dir;
							break;
					}

					// 鞭のアニメーションと消去
					if (wire_wait != 0)
					{
						// wire_wait blocks relaunching and some dismounts for the frames it is
						// non-zero. It drops by one per frame.
						wire_wait--;
					}
					// wire_roll_end is rebuilt every frame by the reel and wall checks and read
					// near the end of the frame to release the wire.
					wire_roll_end = 0;

					switch (player_wire)
					{
						// 鞭を繰り出し中
						case 1 << 14:
							spr[SPR_IDX_WIRE][SPR_IDX_VISIBLE] = SPR_VISIBLE_VISIBLE;
							// Extending the wire stops ground movement. In the air or standing,
							// the velocity is kept so a jump carries on while whipping.
							if (player_stat != PL_ST_ATTACK && player_stat != PL_ST_JUMP && player_stat != PL_ST_PARAFALL && player_stat != PL_ST_STAND)
							{
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							}
							player_cnt = 0;
							if ((player_stat & (PL_ST_CROUCH | PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL)) == 0)
							{
								player_stat = PL_ST_STAND;
							}

							// wire_no selects the animation table row: wire_stat 4 uses 0/1, 2
							// uses 2/3 standing or 4/5 crouching, and 1 uses 6/7, each offset by
							// facing.
							if (wire_stat == 4)
							{
								if (player_dir == 0)
								{
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 41;
								}
								else
								{
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 37;
								}
								wire_no = player_dir;
								player_img = 15 + player_dir;
							}
							if (wire_stat == 2)
							{
								if (player_stat == PL_ST_CROUCH)
								{
									if (player_dir == 0)
									{
										spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 43;
									}
									else
									{
										spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 35;
									}
									wire_no = 4 + player_dir;
									player_img = 9 + player_dir;
								}
								else
								{
									if (player_dir == 0)
									{
										spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 43;
									}
									else
									{
										spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 35;
									}
									wire_no = 2 + player_dir;
									player_img = 11 + player_dir;
								}
							}
							if (wire_stat == 1)
							{
								spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = 39;
								wire_no = 6 + player_dir;
								player_img = 29 + player_dir;
							}

							// Each animation frame is 8 values in wire_img_offset: sprite offsets,
							// draw offsets, then clip x, y, width and height. Frame n of row r
							// starts at wire_img_offset_idx[r][0] + 8n.
							i0 = wire_img_offset_idx[wire_no][0] + (wire_cnt * 8);
							spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = wire_img_offset[i0];
							spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = wire_img_offset[i0 + 1];
							spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = wire_img_offset[i0 + 2];
							spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_Y] = wire_img_offset[i0 + 3];
							spr[SPR_IDX_WIRE][5] = wire_img_offset[i0 + 4];
							spr[SPR_IDX_WIRE][6] = wire_img_offset[i0 + 5];
							spr[SPR_IDX_WIRE][7] = wire_img_offset[i0 + 6];
							spr[SPR_IDX_WIRE][8] = wire_img_offset[i0 + 7];

							wire_cnt++;
							// When the frame count for the row runs out with no anchor, the wire
							// retracts. wire_wait = 1 blocks a new launch on the next frame.
							if (wire_cnt >= wire_img_offset_idx[wire_no][1])
							{
								wire_cnt = 0;
								player_wire = 0;
								wire_stat = 0;
								wire_wait = 1;
							}
							break;
						// 鞭地面固定中
						case 1 << 15:
							if (player_stat != PL_ST_SWING)
							{
								if (wire_stat == 2)
								{
									if (player_stat == PL_ST_CROUCH)
									{
										player_img = 9 + player_dir;
									}
									else
									{
										player_img = 13 + player_dir;
										player_stat = PL_ST_STAND;
									}

									// While anchored sideways, pressing away from the hook lets
									// go, and the wire button starts reeling the player toward it
									// (1<<16).
									if ((isPadPressed(key_left) && player_dir != 0) || (isPadPressed(key_right) && player_dir == 0))
									{
										player_wire = 0;
										wire_stat = 0;
									}
									else if (isTrgPressed(key_wire))
									{
										player_wire = 1 << 16;
									}
								}

								if (wire_stat == 1)
								{
									player_img = 29 + player_dir;
									// On a vertical anchor, left or right face the player with the
									// on-wire image and sit it 2 px left or 1 px right of the
									// hook.
									if (isPadPressed(key_left))
									{
										player_dir = 0;
										player_img = PL_IMG_STAND_ON_WIRE_LEFT;
										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x - 2;
									}
									if (isPadPressed(key_right))
									{
										player_dir = 1;
										player_img = PL_IMG_STAND_ON_WIRE_RIGHT;
										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x + 1;
									}
									spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
									spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;

									if (isTrgPressed(key_down))
									{
										player_stat = PL_ST_JUMP;
										player_wire = 0;
										wire_stat = 0;
										break;
									}
									else if (isTrgPressed(key_wire | key_up))
									{
										player_wire = 1 << 16;
										// Reeling up on a vertical wire also cuts wire_len to 75
										// percent, for example from 100 to 75.
										wire_len = wire_len * 75 / 100;
									}
								}

								if (wire_stat == 4)
								{
									player_img = 17 + player_dir;
									if (isTrgPressed(key_down))
									{
										player_wire = 0;
										wire_stat = 0;
									}
									else if ((isPadPressed(key_left) && player_dir == 0) || (isPadPressed(key_right) && player_dir != 0))
									{
										player_stat = PL_ST_SWING;
										swing_frm = 1;
										wire_len = spr[SPR_IDX_WIRE][8] * 57 / 39;
									}
									else if (isTrgPressed(key_wire | key_up))
									{
										player_wire = 1 << 16;
										// Reeling on the wire_stat 4 anchor cuts wire_len to 65
										// percent, for example from 100 to 65.
										wire_len = wire_len * 65 / 100;
									}
								}
							}
							break;
						// 鞭地面固定解除アニメーション
						case 1 << 16:
							if (player_stat != PL_ST_SWING)
							{
								switch (wire_stat)
								{
									case 1:
										// The vertical reel climbs unless a tile with bit 1 is
										// directly above or the wire is already under 20 px. In
										// those cases the player hangs as CLIMB with the wire
										// anchored again.
										hit = collisionMap(hook_x - 1, spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - 30);
										hit |= collisionMap(hook_x + 1, spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - 30);

										if ((hit & (1 << 1)) != 0)
										{
											player_stat = PL_ST_CLIMB;
											player_wire = 1 << 15;
										}
										else if (spr[SPR_IDX_WIRE][8] < 20)
										{
											player_stat = PL_ST_CLIMB;
											player_wire = 1 << 15;
										}
										else
										{
											// Climbing moves 8 px per frame. When the remaining
											// length drops under 20 px, the player and wire are
											// pushed back so the wire is exactly 20 px.
											spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] -= 8;
											spr[SPR_IDX_WIRE][8] -= 8;
											if (spr[SPR_IDX_WIRE][8] < 20)
											{
												if (player_stat == PL_ST_CLIMB)
												{
													spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] += 20 - spr[SPR_IDX_WIRE][8];
													spr[SPR_IDX_WIRE][8] += 20 - spr[SPR_IDX_WIRE][8];
												}
												player_stat = PL_ST_CLIMB;
												player_wire = 1 << 15;
											}
										}
										player_img = 29 + player_dir;
										break;
									case 2:
										// The sideways reel moves the player 8 px toward the hook
										// each frame and shortens the wire width by 8. It stops at
										// 15 px and sets wire_roll_end so the wire is dropped
										// later this frame.
										if (player_dir == 0)
										{
											if (spr[SPR_IDX_WIRE][7] < 15)
											{
												wire_roll_end = 1;
												break;
											}
											spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] -= 8;
											spr[SPR_IDX_WIRE][7] -= 8;
											if (spr[SPR_IDX_WIRE][7] < 15)
											{
												spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] += 15 - spr[SPR_IDX_WIRE][7];
												spr[SPR_IDX_WIRE][7] += 15 - spr[SPR_IDX_WIRE][7];
												wire_roll_end = 1;
											}
										}
										else
										{
											if (spr[SPR_IDX_WIRE][7] < 15)
											{
												wire_roll_end = 1;
												break;
											}
											// Facing right, the wire is drawn from its far end, so
											// its draw offset and clip x move with the player to
											// keep the hooked end in place. Overshoot below 15 is
											// pulled back on all four values.
											spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] += 8;
											spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] += 8;
											spr[SPR_IDX_WIRE][5] += 8;
											spr[SPR_IDX_WIRE][7] -= 8;
											if (spr[SPR_IDX_WIRE][7] < 15)
											{
												spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] -= 15 - spr[SPR_IDX_WIRE][7];
												spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] -= 15 - spr[SPR_IDX_WIRE][7];
												spr[SPR_IDX_WIRE][5] -= 15 - spr[SPR_IDX_WIRE][7];
												spr[SPR_IDX_WIRE][7] += 15 - spr[SPR_IDX_WIRE][7];
												wire_roll_end = 1;
											}
										}
										break;
									case 4:
										// wire_stat 4 reeling plays the pl_roll table the same way
										// the swing plays pl_swing, with the camera following the
										// hook.
										spr[SPR_IDX_WIRE][SPR_IDX_VISIBLE] = 1;
										spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
										spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
										player_cnt = 0;

										scroll_stat = 2;
										spr[SPR_IDX_WIRE][SPR_IDX_GIF_TYPE] = pl_roll[wire_cnt][0];
										player_img = pl_roll[wire_cnt][1];
										player_dir = pl_roll[wire_cnt][6];
										if (swing_frm <= 0)
										{
											swing_frm = pl_roll[wire_cnt][7];
										}
										spr[SPR_IDX_WIRE][5] = 0;
										spr[SPR_IDX_WIRE][6] = 0;
										spr[SPR_IDX_WIRE][7] = image_data[pl_roll[wire_cnt][0]].Width / SPR_HALF_ZOOM;
										spr[SPR_IDX_WIRE][8] = image_data[pl_roll[wire_cnt][0]].Height / SPR_HALF_ZOOM * wire_len / 100 + 3;
										spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = hook_x;
										spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = hook_y;
										spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_Y] = 0;
										if (pl_roll[wire_cnt][0] < 39)
										{
											spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = -spr[SPR_IDX_WIRE][7] + 3;
											spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x + pl_roll[wire_cnt][2] * wire_len / 100;
										}
										else
										{
											spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = -3;
											spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x + pl_roll[wire_cnt][2] * wire_len / 100;
										}

										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = hook_y + pl_roll[wire_cnt][3] * wire_len / 100 + pl_roll[wire_cnt][5];

										// 巻き付き
										if (wire_len <= 20)
										{
											if (wire_cnt == 3 || wire_cnt == 10)
											{
												player_stat = PL_ST_CLIMB;
												player_wire = 1 << 15;
												wire_stat = 1;
												if (player_dir == 0)
												{
													spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x - 2;
												}
												else
												{
													spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = hook_x + 2;
												}
											}
										}
										else
										{
											wire_len -= 3;
										}

										// As in the swing, the roll can be left with a jump at
										// frame 6 facing left or frame 13 facing right, or dropped
										// with down at any frame.
										if (isPadPressed(key_left) && player_dir == 0 && wire_cnt == 6)
										{
											player_stat = PL_ST_ATTACK;
											player_wire = 0;
											wire_stat = 0;
											spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = -500;
											spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
										}
										if (isPadPressed(key_right) && player_dir != 0 && wire_cnt == 13)
										{
											player_stat = PL_ST_ATTACK;
											player_wire = 0;
											wire_stat = 0;
											spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500;
											spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
										}
										if (isTrgPressed(key_down))
										{
											player_stat = PL_ST_JUMP;
											player_wire = 0;
											wire_stat = 0;
										}

										swing_frm--;
										if (swing_frm <= 0)
										{
											wire_cnt = (wire_cnt + 1) % pl_roll.Length;
										}
										break;
								}
							}
							break;
					}

					// The first soft key's held bit is cleared every frame.
					iKeyState &= ~Key_SOFT1;

					// 鞭が消えている場合、鞭固定物を見えないようにする
					if (player_wire == 0)
					{
						// With no wire out, the wire sprite is hidden whatever state the branches
						// above left it in.
						spr[SPR_IDX_WIRE][SPR_IDX_VISIBLE] = 0;
					}

					if (player_numa == 0)
					{
						// The player is not moved by velocity while player_numa is set. The ground
						// code below moves it explicitly in that case.
						moveSpriteXY(SPR_IDX_PLAYER);
					}

					spr[SPR_IDX_PLAYER][SPR_IDX_GIF_TYPE] = player_img;
					spr[SPR_IDX_PLAYER][SPR_IDX_GIF_OFFSET_X] = pl_img_offset[player_img][0];
					spr[SPR_IDX_PLAYER][SPR_IDX_GIF_OFFSET_Y] = pl_img_offset[player_img][1];

					// 敵との当たり
					player_capture = 0;
					enemyMove();
					enemyMove2();
					player_fall = 0;
					sndflg = false;
					for (i0 = 0; i0 < exp_st_no + 5; i0++)
					{
						if (enemy_list[i0][1] != 0)
						{
							for (i1 = 0; i1 < 5; i1++)
							{
								// Shots are tested only against live enemies whose type class is
								// not 2 or 4. Those classes are handled as doors and pickups in
								// the touch switch below.
								if (weapon_stat[i1][1] != 0 && enemy_data[enemy_list[i0][2]][0] != 2 && enemy_data[enemy_list[i0][2]][0] != 4 && enemy_list[i0][0] != 0)
								{
									// Weapon 3 adds 6 px on the far side of its sweep. The box
									// runs from the start-of-frame position to the moved sprite
									// position, so fast shots cannot skip past a target.
									if (weapon_stat[i1][0] == 3)
									{
										i2 = 6;
									}
									else
									{
										i2 = 0;
									}

									if (spr[SPR_IDX_WP_START + i1][SPR_IDX_PLUS_X] > weapon_stat[i1][4])
									{
										x0 = weapon_stat[i1][4];
										x1 = spr[SPR_IDX_WP_START + i1][SPR_IDX_PLUS_X] + i2;
									}
									else
									{
										x0 = spr[SPR_IDX_WP_START + i1][SPR_IDX_PLUS_X] - i2;
										x1 = weapon_stat[i1][4];
									}

									if (spr[SPR_IDX_WP_START + i1][SPR_IDX_PLUS_Y] > weapon_stat[i1][5])
									{
										y0 = weapon_stat[i1][5];
										y1 = spr[SPR_IDX_WP_START + i1][SPR_IDX_PLUS_Y] + i2;
									}
									else
									{
										y0 = spr[SPR_IDX_WP_START + i1][SPR_IDX_PLUS_Y] - i2;
										y1 = weapon_stat[i1][5];
									}

									q = weapon_stat[i1][6];

									// Enemies in state 4 use the second hitbox pair, columns 5–6
									// instead of 3–4.
									if (enemy_list[i0][3] == 4)
									{
										i2 = 2;
									}
									else
									{
										i2 = 0;
									}

									// The enemy box runs half-width each side of x and height
									// above its feet. For example, x 100, half-width 8, height 20
									// at y 200 covers 92..108 by 180..200.
									x2 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_X] - enemy_data[enemy_list[i0][2]][3 + i2];
									x3 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_X] + enemy_data[enemy_list[i0][2]][3 + i2];
									y2 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] - enemy_data[enemy_list[i0][2]][4 + i2];
									y3 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y];

									if (x0 <= x3 && x1 >= x2 && y0 <= y3 && y1 >= y2)
									{
										// These specific hits (weapon 2 in area 15, weapon 3 in
										// area 18 on type 34) remove the target and set
										// stage flag bit 2.
										if (area_no == 15 && weapon_stat[i1][0] == 2 && enemy_list[i0][2] == 34)
										{
											enemy_list[i0][0] = 0;
											spr[enemy_list[i0][4]][SPR_IDX_VISIBLE] = 0;
											stage_flg[stage_no] |= 0x0004;
										}

										if (area_no == 18 && weapon_stat[i1][0] == 3 && enemy_list[i0][2] == 34)
										{
											enemy_list[i0][0] = 0;
											spr[enemy_list[i0][4]][SPR_IDX_VISIBLE] = 0;
											stage_flg[stage_no] |= 0x0004;
										}

										// Targets with flag bit 0 or 2 set ignore shots
										// completely: no damage and no spark.
										if ((enemy_list[i0][12] & 0x0005) == 0)
										{
											i2 = 0;

											// Type 42 only takes damage in a band from 3 px below
											// its top to 32 px above its feet. A hit outside that
											// band sets i2 = 1 and is deflected. Types with column
											// 15 set always deflect.
											if (enemy_list[i0][2] == 42)
											{
												y2 += 3;
												y3 -= 32;

												if (x0 <= x3 && x1 >= x2 && y0 <= y3 && y1 >= y2)
												{
													i2 = 0;
												}
												else
												{
													i2 = 1;
												}
											}
											else if (enemy_data[enemy_list[i0][2]][15] != 0)
											{
												i2 = 1;
											}

											if (i2 == 0)
											{
												// Shots whose weapon has column 5 at 0 are used up
												// on a hit. Others pierce, except against type 42,
												// which stops every shot.
												if (player_weapon[weapon_stat[i1][0]][5] == 0 || enemy_list[i0][2] == 42)
												{
													weapon_stat[i1][1] = 0;
													spr[SPR_IDX_WP_START + i1][SPR_IDX_VISIBLE] = 0;
												}
												// Each hit takes the weapon's damage value from
												// life, starts a 10-frame damage count and puts the
												// enemy in state 256.
												enemy_list[i0][ENEMY_LIST_LIFE] -= player_weapon[weapon_stat[i1][0]][0];
												enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] = 10;
												enemy_list[i0][3] = 256;

												if (enemy_list[i0][ENEMY_LIST_LIFE] <= 0)
												{
													// A killed type 22 only records the shot's direction
													// in column 10. Other types are flagged with column
													// 12 = 1, and unless column 14 is set they are
													// knocked up and away from the shot.
													if (enemy_list[i0][2] == 22)
													{
														enemy_list[i0][10] = q;
													}
													else
													{
														enemy_list[i0][12] = 1;
														if (enemy_list[i0][14] == 0)
														{
															spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_Y] = -400;
															spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_X] = 300 * (q * 2 - 1);
															enemy_list[i0][10] = 1 - q;
															moveSpriteXY(enemy_list[i0][4]);
														}
													}
												}
											}
											else
											{
												// A deflected shot reverses horizontally, drops with
												// vy 1800 and is no longer active, so it can hit
												// nothing more while its sprite flies off.
												spr[SPR_IDX_WP_START + i1][SPR_IDX_VELOCITY_X] *= -1;
												spr[SPR_IDX_WP_START + i1][SPR_IDX_VELOCITY_Y] = 1800;
												weapon_stat[i1][1] = 0;
												if (!sndflg)
												{
													playSound(EasyPlayContext.SND_WEAPON_SPARK);
													sndflg = true;
												}
											}
										}
									}
								}
							}

							// Touch checks skip enemies that are dead (column 0 not 1) or in
							// states 256 or 512.
							if (enemy_list[i0][0] == 1 && enemy_list[i0][3] != 512 && enemy_list[i0][3] != 256)
							{
								if (enemy_list[i0][2] == 36)
								{
									// Type 36 with FIRE_STAT set acts as a platform: the player is
									// placed 21 px above it.
									if (player_hp >= 0 && enemy_list[i0][FIRE_STAT] != 0)
									{
										player_fall = 1;
										if (player_stat != PL_ST_CROUCH)
											player_stat = PL_ST_STAND;
										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] - 21;
										player_y = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y];
									}
								}

								if ((player_stat & (PL_ST_DAMAGE | PL_ST_DIE_1)) == 0)
								{
									// Enemies in state 4 whose column 5 is -1, or enemies with
									// flag bit 2, cannot be touched and skip straight to the next
									// row.
									if (enemy_list[i0][3] == 4 && enemy_data[enemy_list[i0][2]][5] == -1 || (enemy_list[i0][12] & (1 << 2)) != 0)
									{
										continue;
									}

									if (enemy_list[i0][3] == 4)
									{
										i2 = 2;
									}
									else
									{
										i2 = 0;
									}

									x2 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_X] - enemy_data[enemy_list[i0][2]][3 + i2];
									x3 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_X] + enemy_data[enemy_list[i0][2]][3 + i2];
									y2 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] - enemy_data[enemy_list[i0][2]][4 + i2];
									y3 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y];

									// The player's box is 7 px either side of x and reaches 28 px
									// above the feet standing or 13 px crouching.
									if (player_stat == PL_ST_CROUCH)
									{
										i2 = 13;
									}
									else
									{
										i2 = 28;
									}

									if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 7 <= x3 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] + 7 >= x2 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - i2 <= y3 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] >= y2)
									{
										// Column 0 of enemy_data is the touch class: 0 and 1
										// fight, 2 is a door, 4 an item, and 5 an event trigger.
										switch (enemy_data[enemy_list[i0][2]][0])
										{
											case 0:
											case 1:
												// 薙刀
												if (player_stat == PL_ST_SWING || (player_wire == 1 << 16 && wire_stat == 4))
												{
													if (enemy_data[enemy_list[i0][2]][10] == 1)
													{
														if (enemy_list[i0][3] == 256 || (enemy_list[i0][12] & 1) != 0)
														{
															goto Continue;
														}
														if (item_list[ITEM_LIST_TYPE_VOLATILE][3] != 0)
														{
															enemy_list[i0][ENEMY_LIST_LIFE] -= 3;
														}
														enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] = 10;
														enemy_list[i0][3] = 256;
														spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_Y] = -400;
														spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_X] = 300 * (player_dir * 2 - 1);
														enemy_list[i0][10] = 1 - player_dir;
														moveSpriteXY(enemy_list[i0][4]);
														goto Continue;
													}
												}

												// 繰り出した鞭攻撃
												if (enemy_data[enemy_list[i0][2]][12] == 0)
												{
													if (enemy_data[enemy_list[i0][2]][13] == 0 || enemy_list[i0][FIRE_STAT] == 2 || (player_stat & (PL_ST_STAND | PL_ST_WALK | PL_ST_CROUCH | PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL)) == 0)
													{
														goto Continue;
													}

													// 鞭の焼いてくる炎
													if (enemy_list[i0][2] == 36 && enemy_list[i0][FIRE_STAT] == 0 && (enemy_list[i0][ENEMY_LIST_PRE_Y] - 10) < player_y && enemy_list[i0][3] != 4 && enemy_list[i0][3] != 1024)
													{
														wireCut();
														if (pow_use == 0)
														{
															player_hp--;
															player_stat = PL_ST_DAMAGE;
															vibrate(100);
															playSound(EasyPlayContext.SND_PLAYER_DAMAGE);
														}
														if (player_hp >= 0)
														{
															player_inv = 10;
															player_dir = 0;
															player_cnt = 1;

															if (enemy_list[i0][ENEMY_LIST_PRE_X] < player_x)
															{
																spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] -= 2;
															}
															else
															{
																spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] += 2;
															}
															spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] - 21;
														}
													}

													if (player_hp >= 0)
													{
														// With the wire anchored or reeling, no landing
														// happens. Otherwise the player lands on the enemy,
														// an air state bounces back by reversing velocity,
														// and column 15 records that the enemy is being
														// ridden.
														if ((player_wire & ((1 << 15) | (1 << 16))) != 0)
														{
															goto Continue;
														}

														player_fall = 1;
														if ((player_stat & (PL_ST_ATTACK | PL_ST_PARAFALL)) != 0)
														{
															spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] *= -1;
															moveSpriteXY(SPR_IDX_PLAYER);
														}

														if (player_stat != PL_ST_CROUCH)
														{
															player_stat = PL_ST_STAND;
														}

														enemy_list[i0][15] = 1;
														// Type 38 pushes the player 2 px away the first time
														// it is stood on, then marks FIRE_STAT 1 so the push
														// does not repeat.
														if (enemy_list[i0][2] == 38)
														{
															if (enemy_list[i0][FIRE_STAT] == 0)
															{
																if (enemy_list[i0][ENEMY_LIST_PRE_X] < player_x)
																{
																	spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] -= 2;
																}
																else
																{
																	spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] += 2;
																}
															}

															enemy_list[i0][FIRE_STAT] = 1;
														}
														spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
														spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
														// Type 36 keeps the player at the height it set
														// earlier. Every other rideable type snaps the feet
														// to the enemy's feet row.
														if (enemy_list[i0][2] == 36)
														{
															enemy_list[i0][FIRE_STAT] = 1;
														}
														else
														{
															spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y];
														}
													}
													else
													{
														// With HP below 0, type 36 throws the player up and
														// to the right with 20 frames of invincibility.
														// Other types do nothing.
														if (enemy_list[i0][2] == 36)
														{
															player_inv = 20;
															player_cnt = 5;
															player_dir = 0;
															spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
															spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (1 - player_dir * 2);
															moveSpriteXY(SPR_IDX_PLAYER);
															goto Continue;
														}

														goto Continue;
													}
												}
												else
												{
													// ダメージ受ける敵
													i1 = 0; // ゲートを開けれないように

													// 鞭攻撃
													if (player_stat == PL_ST_SWING || (player_wire == 1 << 16 && wire_stat == 4))
													{
														// Swinging into a harmful enemy damages it only with
														// volatile item 3 and column 10 at 0. Types 3 and 14
														// are also knocked back. Any other swing contact
														// falls through to hurt the player.
														if (item_list[ITEM_LIST_TYPE_VOLATILE][3] != 0 && enemy_data[enemy_list[i0][2]][10] == 0)
														{
															if (enemy_list[i0][3] != 256 && (enemy_list[i0][12] & 1) == 0)
															{
																enemy_list[i0][ENEMY_LIST_LIFE] -= 3;
																enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] = 10;
																enemy_list[i0][3] = 256;

																if (enemy_list[i0][2] == 3 || enemy_list[i0][2] == 14)
																{
																	spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_Y] = -400;
																	spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_X] = 300 * (player_dir * 2 - 1);
																	enemy_list[i0][10] = 1 - player_dir;
																	moveSpriteXY(enemy_list[i0][4]);
																}
															}
														}
														else
														{
															i1 = 1;
														}
													}
													else if ((player_stat & (PL_ST_ATTACK | PL_ST_JUMP | PL_ST_PARAFALL)) != 0)
													{
														// Landing on an enemy from more than 14 px above is
														// a stomp when column 9 is set and the enemy is not
														// flagged dead. The enemy freezes and is stunned,
														// and the player bounces with vy -800.
														if (spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] - spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] > 14)
														{
															// 空
															if (enemy_data[enemy_list[i0][2]][9] == 0)
															{
																i1 = 1;
															}
															else if ((enemy_list[i0][12] & 1) == 0)
															{
																player_stat = PL_ST_PARAFALL;
																spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_X] = 0;
																spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_Y] = 0;
																enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] = 10;
																enemy_list[i0][3] = 256;
																spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
																spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (player_dir * 2 - 1);
																moveSpriteXY(SPR_IDX_PLAYER);
															}
														}
														else
														{
															i1 = 1;
														}
													}
													else
													{
														i1 = 1;
													}

													// i1 = 0 means the contact was handled as an attack.
													// Contact while invincible also skips, so damage
													// only applies with i1 = 1 and no invincibility.
													if (i1 == 0 || player_inv != 0)
													{
														goto Continue;
													}

													// 敵ダメージ処理
													if (enemy_data[enemy_list[i0][2]][12] == 1)
													{
														// Enemies with column 12 = 1 cost 1 HP, except while
														// swinging, where only column 10 = 2 costs HP. Other
														// harmful classes knock the player back without HP
														// loss.
														if (player_stat == PL_ST_SWING)
														{
															if (enemy_data[enemy_list[i0][2]][10] == 2)
															{
																player_hp--;
																player_inv = 20;
															}
														}
														else
														{
															player_hp--;
															player_inv = 20;
														}
													}
													wireCut();
													player_stat = PL_ST_DAMAGE;
													player_cnt = 5;
													vibrate(100);
													spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
													// Except for types 31 and 32, the player is turned
													// to face the enemy, then thrown 500 px/s away from
													// that facing with vy -800.
													if (enemy_list[i0][2] != 31 && enemy_list[i0][2] != 32)
													{
														i2 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - spr[enemy_list[i0][4]][SPR_IDX_PLUS_X];
														if (player_dir == PL_DIR_LEFT)
														{
															if (i2 < 0)
															{
																player_dir = PL_DIR_RIGHT;
															}
														}
														else
														{
															if (i2 > 0)
															{
																player_dir = PL_DIR_LEFT;
															}
														}
													}
													spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (1 - player_dir * 2);
													moveSpriteXY(SPR_IDX_PLAYER);
													playSound(EasyPlayContext.SND_PLAYER_DAMAGE);
												}
												break;
											case 2:
												// Doors open only when standing and pressing up this
												// frame. Column 3 of the door enemy is its row in
												// door_list.
												if (player_stat != PL_ST_STAND || !isTrgPressed(key_up))
												{
													goto Continue;
												}

												// ゲート
												i1 = enemy_list[i0][3];
												// In the tutorial, any door ends it: event 1 plays,
												// a player_exp of 1 is reset, first completion is
												// saved in save_data[64], and the tutorial flag is
												// cleared before returning.
												if (tutorial)
												{
													gameState = GAME_STATE_INGAME_PROCESS;
													gameSubState = 0;

													event_no = 1;

													if (player_exp == 1)
													{
														player_exp = 0;
													}

													// 最初にチュートリアルをクリアしたか
													if (save_data[64] == 0)
													{
														save_data[64] = 1;
														saveGame();
													}

													stopAllSound();
													tutorial = false;
													return;
												}
												// 通常
												else
												{
													// Door type 1 plays the enemy's event first through
													// state 4, sub-state 10. To another area it sets the
													// target area and door and returns to sub-state 0;
													// within the same area it returns to sub-state 4 at
													// this door.
													if (door_list[i1][0] == 1)
													{
														event_no = enemy_set[i0][7];
														if (door_list[i1][1] != area_no)
														{
															prevGameState = GAME_STATE_GAME;
															prevGameSubState = 0;
															area_no = door_list[i1][1];
															door_no = door_list[i1][2];
														}
														else
														{
															door_no = i1;
															prevGameState = GAME_STATE_GAME;
															prevGameSubState = 4;
														}

														gameState = 4;
														gameSubState = 10;
														offSprite();
														return;
													}
													else if (door_list[i1][0] == 2 && (door_list[i1][8] == 0 || door_open == 0))
													{
														i2 = 0;
														if (area_no == 42 && core_break[0] == 0)
														{
															i2 = 1;
														}
														if (area_no == 46 && core_break[1] == 0)
														{
															i2 = 1;
														}
														if (area_no == 44 && enemy_list[1][0] != 0)
														{
															i2 = 1;
														}

														if (i2 != 0)
														{
															goto Continue;
														}

														area_no = door_list[i1][1];
														door_no = door_list[i1][2];
														gameState = GAME_STATE_GAME;
														gameSubState = 0;
														offSprite();
														return;
													}
												}
												break;
											case 4:
												itemGet(i0);
												break;
											case 5:
												// Event triggers need an event id in column 7 of the
												// layout. An event with column 5 at 0 and column 3
												// not 2 is re-armed on every touch.
												if (enemy_set[i0][7] == 0)
												{
													goto Continue;
												}

												i2 = enemy_set[i0][7];
												if (event_list[i2][5] == 0 && event_list[i2][3] != 2)
												{
													event_list[i2][6] = 0;
												}

												// The event starts only if it is armed, its column 3
												// is 1, and up was pressed this frame. Play resumes
												// at sub-state 3 after state 8.
												if (event_list[i2][6] != 0 || event_list[i2][3] != 1 || !isTrgPressed(key_up))
												{
													goto Continue;
												}

												event_no = (short)i2;
												prevGameState = GAME_STATE_GAME;
												prevGameSubState = 3;
												gameState = 8;
												gameSubState = 0;
												nextGameState = -1;
												break;
										}
									}

									// Event triggers are re-armed here as well while the player is
									// not hurt, even without touching them, so leaving one and
									// coming back works again.
									if (enemy_data[enemy_list[i0][2]][0] == 5 && i0 < exp_st_no && enemy_set[i0][7] != 0)
									{
										i2 = enemy_set[i0][7];
										if (event_list[i2][5] == 0 && event_list[i2][3] != 2)
										{
											event_list[i2][6] = 0;
										}
									}
								}
							}
							Continue: ;

							// Events with column 3 = 2 fire by distance: when playerDist falls
							// below the layout's column 6 and the event is armed. The break ends
							// the enemy loop for this frame. Moving back out re-arms them if
							// column 5 is 0.
							if (i0 < exp_st_no && enemy_set[i0][7] != 0)
							{
								i2 = enemy_set[i0][7];
								if (event_list[i2][3] == 2)
								{
									if (enemy_set[i0][6] > playerDist(i0) && event_list[i2][6] == 0)
									{
										event_no = (short)i2;
										prevGameState = GAME_STATE_GAME;
										prevGameSubState = 3;
										gameState = 8;
										gameSubState = 0;
										nextGameState = -1;
										break;
									}
									else if (enemy_set[i0][6] < playerDist(i0) && event_list[i2][5] == 0)
									{
										event_list[i2][6] = 0;
									}
								}
							}

							// Once core 0 or 1 is broken, or enemy row 1 in area 44 is gone, every
							// type 55 in that area is put into state 4096.
							if (area_no == 42 && core_break[0] == 1 && enemy_list[i0][2] == 55)
							{
								enemy_list[i0][3] = 4096;
							}

							if (area_no == 46 && core_break[1] == 1 && enemy_list[i0][2] == 55)
							{
								enemy_list[i0][3] = 4096;
							}

							if (area_no == 44 && enemy_list[1][0] == 0 && enemy_list[i0][2] == 55)
							{
								enemy_list[i0][3] = 4096;
							}
						}
					}

					// 鞭指示システムイベント
					if (tutorial)
					{
						bool bWhipHintShown = false;
						bool bRolledHintShown = false;
						bool bAccessHintShown = false;
						int eventWhipHint;

						// A wire that is anchored or reeling, with the player not crouching,
						// counts as a successful whip for the hint.
						if (player_wire != 0 && player_wire != 1 << 14 && player_stat != PL_ST_CROUCH)
						{
							bWhipHintShown = true;
						}

						// Past camera x 850, facing right with tutorial enemy row 2 alive,
						// crouching caps its life at 2. Firing instead adds 1 life, so the target
						// can only be beaten from a crouch.
						if (map_x > 850 && player_dir == 1 && enemy_list[2][ENEMY_LIST_LIFE] > 0)
						{
							if (player_stat == PL_ST_CROUCH)
							{
								if (enemy_list[2][ENEMY_LIST_LIFE] > 2)
								{
									enemy_list[2][ENEMY_LIST_LIFE] = 2;
								}
								bAccessHintShown = true;
							}
							else if (bFired)
							{
								bRolledHintShown = true;
								enemy_list[2][ENEMY_LIST_LIFE]++;
							}
						}

						// イベント番号
						eventWhipHint = -1;

						// Hints are picked in this order: whip inside the box around tiles 25–29
						// by 24–28, any whip, positions along the floor rows, and finally the
						// rolled and crouch results. Only the first match is used.
						if (player_x > (25 * 15) && player_x < (29 * 15) &&
							player_y > (24 * 15) && player_y < (28 * 15) && bWhipHintShown != false)
						{
							eventWhipHint = 53;
						}
						else if (bWhipHintShown)
						{
							eventWhipHint = 50;
						}
						else if (player_x > (5 * 15) && player_x < (11 * 15) && player_y == (28 * 15))
						{
							eventWhipHint = 51;
						}
						else if (player_x > (18 * 15) && player_x < (24 * 15) && player_y == (28 * 15))
						{
							eventWhipHint = 52;
						}
						else if (player_x > (44 * 15) && player_x < (51 * 15) && player_y == (28 * 15))
						{
							eventWhipHint = 54;
						}
						else if (player_x > (60 * 15) && player_x < 950 && player_y == (33 * 15))
						{
							eventWhipHint = 55;
						}
						else if (bRolledHintShown)
						{
							eventWhipHint = 56;
						}
						else if (bAccessHintShown)
						{
							eventWhipHint = 57;
						}

						// A hint shows only if that event is a distance event (column 3 = 2) that
						// is still armed. It runs as event state 8 and returns to sub-state 3.
						if (eventWhipHint != -1 && event_list[eventWhipHint][3] == 2 && event_list[eventWhipHint][6] == 0)
						{
							event_no = (short)eventWhipHint;
							prevGameState = GAME_STATE_GAME;
							prevGameSubState = 3;
							gameState = 8;
							gameSubState = 0;
							nextGameState = -1;
						}
					}

					// 敵の武器との当たり
					if ((player_stat & (PL_ST_DAMAGE | PL_ST_DIE_1)) == 0 && player_inv == 0)
					{
						// プレイヤーの当たり判定：立ち:30pixel, 伏せ:15pixel
						for (i0 = 0; i0 < enemy_wp.Length; i0++)
						{
							if (enemy_wp[i0][1] != 0)
							{
								// Against enemy shots the player box is 7 px either side and 30 px
								// tall standing or 15 px crouching, and the shot box is 4 px
								// either side and 3 px tall. Only the first hitting shot is
								// handled each frame.
								i2 = 30;
								if (player_stat == PL_ST_CROUCH)
								{
									i2 = 15;
								}

								if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 7 <= spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] + 4 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] + 7 >= spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] - 4 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - i2 <= spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] + 3 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - 3 >= spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y])
								{
									// オバブ・ガフガン
									if (area_no == 48)
									{
										wireCut();
										player_stat = PL_ST_DAMAGE;
										player_hp = -1;
										player_cnt = 5;
										vibrate(100);
										player_inv = 20;
										spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
										spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (enemy_wp[i0][6] * 2 - 1);
										player_dir = 1 - enemy_wp[i0][6];
										moveSpriteXY(SPR_IDX_PLAYER);
										playSound(EasyPlayContext.SND_PLAYER_DAMAGE);
										break;
									}
									else
									{
										// Each protect charge reflects one shot: its x speed
										// reverses (or is set toward the facing if it was 0), it
										// drops at vy 600, and it stops being active.
										if (protect_cnt > 0)
										{
											protect_cnt--;
											spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_X] *= -1;
											if (spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_X] == 0)
											{
												spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_X] = 600 * (player_dir * 2 - 1);
											}
											spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_Y] = 600;
											enemy_wp[i0][1] = 0;
											break;
										}

										// An unreflected shot is removed and costs 1 HP, with 20
										// frames of invincibility and a throw along the shot's
										// direction.
										enemy_wp[i0][1] = 0;
										spr[SPR_IDX_EWS + i0][SPR_IDX_VISIBLE] = 0;

										wireCut();
										player_stat = PL_ST_DAMAGE;
										player_hp--;
										player_cnt = 5;
										vibrate(100);
										player_inv = 20;
										spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
										spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (enemy_wp[i0][6] * 2 - 1);
										player_dir = 1 - enemy_wp[i0][6];
										moveSpriteXY(SPR_IDX_PLAYER);
										playSound(EasyPlayContext.SND_PLAYER_DAMAGE);
										break;
									}
								}
							}
						}
					}

					// マップチップ逸脱武器消滅
					for (i0 = 0; i0 < 5; i0++)
					{
						// The pass-through flag is read from each shot's own weapon.
						if (player_weapon[weapon_stat[i0][0]][6] == 0 && weapon_stat[i0][1] != 0)
						{
							x1 = weapon_stat[i0][4] / TW;
							x2 = spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X] / TW;
							y1 = weapon_stat[i0][5] / TH;
							y2 = spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y] / TH;
							hit_t = collisionMap(x1, y1, x2, y2);
							if (hit_t[0] != 1)
							{
								weapon_stat[i0][1] = 0;
								spr[SPR_IDX_WP_START + i0][SPR_IDX_VISIBLE] = 0;
							}
						}
					}

					// 敵武器マップチップ逸脱
					for (i0 = 0; i0 < enemy_wp.Length; i0++)
					{
						// Enemy shots of type 2 are never stopped by tiles.
						if (enemy_wp[i0][0] != 2)
						{
							if (enemy_wp[i0][1] != 0)
							{
								x1 = enemy_wp[i0][4] / TW;
								x2 = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] / TW;
								y1 = enemy_wp[i0][5] / TH;
								y2 = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] / TH;
								hit_t = collisionMap(x1, y1, x2, y2);
								if (hit_t[0] != 1)
								{
									enemy_wp[i0][1] = 0;
									spr[SPR_IDX_EWS + i0][SPR_IDX_VISIBLE] = 0;
								}
							}
						}
					}

					// 鞭・ハマーと地面との当たり
					if (spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] == 0)
					{
						// v is the probe side: the sign of the x velocity, or the facing when
						// still, mapped to -1 or +1.
						v = player_dir;
					}
					else if (spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] < 0)
					{
						v = 0;
					}
					else
					{
						v = 1;
					}
					v = v * 2 - 1;

					x1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] + 7 * v;
					// The probe row is one tile above the feet for a y on a tile boundary. For
					// example, with TH 15, y 435 gives 420 and y 437 gives 424.
					y1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - TH + spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] % TH;

					hit = collisionMap(x1, y1);

					// A non-1 result in front pushes a grounded, wire-free player back. x becomes
					// (x - 7v) / TW * TW + 7, so with TW 15, v = 1 and x 52, the player goes to
					// 52.
					if (player_wire == 0 && (player_stat & (PL_ST_SWING | PL_ST_ATTACK | PL_ST_CLIMB | PL_ST_DAMAGE | PL_ST_PARAFALL)) == 0)
					{
						if (hit != 1 && (player_numa == 0 || (hit & (1 << 7)) == 0))
						{
							spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 7 * v) / TW * TW + 7;
						}
					}

					// A wall in front also ends a sideways reel.
					if (hit != 1 && player_wire == (1 << 16) && wire_stat == 2)
					{
						wire_roll_end = 1;
					}

					// The probe is extended one tile higher to cover the body.
					hit |= collisionMap(x1, y1 - TH);

					if (player_stat == PL_ST_SWING || (player_wire == 1 << 16 && wire_stat == 4))
					{
						// Swinging or rolling into a tile with bit 1 cuts the wire and knocks the
						// player back off the wall without HP loss.
						if ((hit & (1 << 1)) != 0)
						{
							wireCut();
							player_stat = PL_ST_DAMAGE;
							player_cnt = 5;
							vibrate(100);
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
							spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 7 * v) / TW * TW + 7;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = -500 * v;
							moveSpriteXY(SPR_IDX_PLAYER);
						}
					}
					else
					{
						// Otherwise one more tile below is added. A bit-1 tile pushes the player
						// out, except while climbing or hanging on a vertical wire.
						hit |= collisionMap(x1, y1 + TH);

						if ((hit & (1 << 1)) != 0 && player_stat != PL_ST_CLIMB)
						{
							if ((player_wire != (1 << 16) && player_wire != (1 << 15)) || wire_stat != 1)
							{
								spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 7 * v) / TW * TW + 7;

								x1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 16 * v;
								// If the tile 16 px behind is 1 but the player's own tile is 2,
								// the player is moved a further tile out, so it does not stay
								// inside that tile.
								if (collisionMap(x1, y1) == 1)
								{
									x1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X];
									hit = collisionMap(x1, y1);
									if (hit == 2)
									{
										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 15 * v) / TW * TW + 7 + 7;
									}
								}
							}
						}
					}

					// 敵との当たり(プレイヤーは２キャラ分初期値がTW*-1)
					x1 = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 2) / TW;
					// The feet are probed across the tiles under x ± 2 px. A result of exactly 1
					// means nothing to stand on and leads to the fall branch below.
					x2 = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] + 2) / TW;
					y1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] / TH;

					hit = 0;
					i2 = x2 - x1 + 1;

					// 画面外（ゲームオーバー）
					if (y1 >= map_y_num)
					{
						// Dropping past the last map row kills the player once: the wire is cut,
						// the body hidden, and player_fall_dead set so the death stays invisible.
						if (player_stat != PL_ST_DIE_1)
						{
							wireCut();
							spr[SPR_IDX_PLAYER][SPR_IDX_VISIBLE] = 2;
							player_stat = PL_ST_DIE_1;
							player_cnt = 10;
							player_fall_dead = 1;
						}

						hit = 1;
					}
					else
					{
						for (i0 = 0; i0 < i2; i0++)
						{
							hit |= collisionMap((x1 + i0) * TW, y1 * TH);
						}
					}

					// 梯子のぶら下がり中
					if (hit != 1)
					{
						// A value of 2 two tiles above the feet also counts as nothing underfoot.
						if (collisionMap(spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X], spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - TH - TH) == 2)
						{
							hit = 1;
						}
					}

					// 梯子を上から確認・鞭に掛かっている場合は除く
					if (((hit & (1 << 7)) != 0) && ((player_stat & PL_ST_SWING) == 0))
					{
						if ((player_wire != (1 << 16)) || (wire_stat != 4))
						{
							// Bit 7 underfoot sinks the player unless it is on the wire. Sprite
							// column 2 becomes 10 and the clip height shrinks by how far the feet
							// are below y 630.
							spr[SPR_IDX_PLAYER][2] = 10;

							spr[SPR_IDX_PLAYER][7] = image_data[spr[SPR_IDX_PLAYER][SPR_IDX_GIF_TYPE]].Width / SPR_HALF_ZOOM;
							i0 = image_data[spr[SPR_IDX_PLAYER][SPR_IDX_GIF_TYPE]].Height / SPR_HALF_ZOOM - (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - 630);

							// For example, a 30 px sprite with feet at y 640 clips to 20, and the
							// clip never goes below 0.
							if (i0 < 0)
							{
								i0 = 0;
							}

							spr[SPR_IDX_PLAYER][8] = i0;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;

							if (player_wire == (1 << 15) || player_wire == (1 << 16))
							{
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							}
							else
							{
								// Walking is slowed to 300 and the player sinks 50 per frame as a
								// standing player. With the wire out, the vertical speed is zeroed
								// instead.
								if (player_stat == PL_ST_WALK)
								{
									spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 300 * (player_dir * 2 - 1);
								}
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 50;
								player_stat = PL_ST_STAND;
								moveSpriteXY(SPR_IDX_PLAYER);
							}

							player_numa = 1;
							hit = 1;
							goto Skip;
						}
					}

					// Any frame without that bit resets sprite column 2 and player_numa.
					spr[SPR_IDX_PLAYER][2] = 2;
					player_numa = 0;

					Skip: ;
					// 対称物が地面だった場合、落下できる
					if (hit == 1 && (player_stat & (PL_ST_SWING | PL_ST_CLIMB | PL_ST_FALL)) == 0 && player_numa == 0)
					{
						// Hanging on the wire over empty ground, a vertical wire just stops the
						// player. A sideways or launched wire turns the fall into a swing, with
						// wire_len taken from the wire sprite size.
						if (player_wire == (1 << 15) || player_wire == (1 << 16))
						{
							if (player_stat != PL_ST_DIE_1)
							{
								if (wire_stat == 1)
								{
									spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
									spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
									player_stat = PL_ST_STAND;
								}
								else
								{
									if (player_wire != (1 << 16) || wire_stat != 4)
									{
										if (wire_stat == 4)
										{
											// For example, a 39 px tall wire gives wire_len 57,
											// and a 49 px wide wire gives 65.
											wire_len = spr[SPR_IDX_WIRE][8] * 57 / 39;
										}
										else
										{
											wire_len = spr[SPR_IDX_WIRE][7] * 65 / 49;
										}
										player_stat = PL_ST_SWING;
										wire_stat = 4;
										swing_frm = 1;
										wire_wait = 1;
									}
								}
							}
						}
						else if (player_fall == 0)
						{
							// 地
							if ((player_stat & (PL_ST_STAND | PL_ST_ATTACK | PL_ST_DAMAGE | PL_ST_DIE_1 | PL_ST_PARAFALL)) != 0)
							{
								playerParaFall();
							}
							else
							{
								player_stat = PL_ST_JUMP;
								player_cnt = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
								spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] += 10;
							}
						}

						// 地面対象物のマップチップを取得
						x1 = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - 2) / TW;
						x2 = (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] + 2) / TW;
						y1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] / TH;

						i2 = x2 - x1 + 1;
						hit = 0;
						if (y1 >= map_y_num)
						{
							y1 = map_y_num - 1;
							hit = 1;
						}
						else
						{
							for (i0 = 0; i0 < i2; i0++)
							{
								hit |= collisionMap((x1 + i0) * TW, y1 * TH);
							}
						}
					}

					// 地面対称物に触れたが罠対称物だった場合、プレイヤーは死ぬ
					if ((hit & 3168) != 0 && player_stat != PL_ST_DIE_1)
					{
						if (player_hp < 0)
						{
							wireCut();
							player_stat = PL_ST_DIE_1;
							player_cnt = 10;
						}
						else
						{
							wireCut();
							player_stat = PL_ST_DAMAGE;
							if ((hit & 1056) != 0)
							{
								player_hp--;
							}
							else
							{
								player_hp -= 3;
							}
							player_cnt = 5;
							vibrate(100);
							player_inv = 20;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -800;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (1 - player_dir * 2);
							moveSpriteXY(SPR_IDX_PLAYER);
							playSound(EasyPlayContext.SND_PLAYER_DAMAGE);
							hit = 1;
						}
					}

					// 地面対象物に触れたが溶岩オブジェクトの場合
					if ((hit & 264) != 0 && (player_stat & (PL_ST_SWING | PL_ST_CLIMB | PL_ST_FALL)) == 0)
					{
						if (player_wire != (1 << 16) || wire_stat != 4)
						{
							if (player_hp >= 0)
							{
								if (player_wire != 0)
								{
									wireCut();
								}
								player_stat = PL_ST_PARAFALL;
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 500 * (player_dir * 2 - 1);
								spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = -1150;
								hit = 1;
							}
						}
					}

					if (hit != 1 && (player_stat & (PL_ST_SWING | PL_ST_CLIMB | PL_ST_FALL)) == 0 && player_wire != (1 << 16))
					{
						// Standing ground is a non-1 result without bit 1, with no 2 one or two
						// tiles above. Bit 1 or a 2 above sends the player to playerParaFall
						// instead.
						if ((hit & 2) == 0)
						{
							if (collisionMap(spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X], spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - TH - TH) != 2 && collisionMap(spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X], spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - TH) != 2)
							{
								// Feet snap up to the tile boundary. For example, with TH 15, y
								// 437 becomes 435.
								i0 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] % TH;
								if (i0 != 0)
								{
									spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] -= i0;
								}

								i1 = 0;
								if (player_stat != PL_ST_DIE_1)
								{
									if (player_hp < 0)
									{
										wireCut();
										player_stat = PL_ST_DIE_1;
										player_cnt = 10;
									}
									else if ((player_stat & (PL_ST_STAND | PL_ST_ATTACK | PL_ST_JUMP | PL_ST_DAMAGE | PL_ST_PARAFALL)) != 0)
									{
										// A hurt player only lands when moving down or still, so
										// the knockback's upward start is not cut short. Landing
										// with HP below 0 kills.
										if (player_stat != PL_ST_DAMAGE || spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] >= 0)
										{
											player_stat = PL_ST_STAND;
											spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
											spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
										}
										else
										{
											i1 = 1;
										}
									}
								}

								if (player_stat != PL_ST_DIE_1 && i1 == 0)
								{
									// If the tile one row up is neither 1 nor 2 and the row above
									// that is not 2, the player is lifted a full tile, so a solid
									// tile at the feet lifts the player out of it.
									hit = collisionMap(spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X], spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - TH);
									if (hit != 1 && hit != 2 && collisionMap(spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X], spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - TH - TH) != 2)
									{
										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] -= TH;
									}
								}
							}
							else
							{
								playerParaFall();
							}
						}
						else
						{
							playerParaFall();
						}
					}

					// エリアの変更
					// -プレイヤーがマップ左右に接したら前の画面が切り替わる
					if (area_no >= 51 && area_no % 3 == 0)
					{
						// Areas from 51 that are multiples of 3 end at their side edges: 30 px
						// from the left or within two tiles of the right. The game is saved and
						// play hands over to the in-game process state.
						if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] < 30 || (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] > (map_x_num - 2) * TW))
						{
							saveGame();
							gameState = GAME_STATE_INGAME_PROCESS;
							gameSubState = 0;
							offSprite();
							stopAllSound();
						}
					}

					// バトル会社視察
					if (area_no == 40 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] > (42 * 15))
					{
						area_no = 45;
						door_no = 0;
						gameState = GAME_STATE_GAME;
						gameSubState = 0;
						offSprite();
					}

					if (area_no == 45 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] < (2 * 15))
					{
						area_no = 40;
						door_no = 4;
						gameState = GAME_STATE_GAME;
						gameSubState = 0;
						offSprite();
					}

					// ブラックマール撃破
					if (area_no == 49 && spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] < (4 * 15))
					{
						stage_flg[stage_no] |= 0x0001;
						saveGame();

						event_no = 46;
						gameState = 4;
						gameSubState = 10;
						prevGameState = 9;
						prevGameSubState = 0;
						stopAllSound();
					}

					// 敵と鞭の当たり
					if (player_wire == (1 << 14))
					{
						// The extending wire's offsets are relative to the player, so the player
						// position is added here to get world coordinates for the tile and enemy
						// tests.
						spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] += spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X];
						spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] += spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y];
						player_y = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y];
					}

					if (player_wire == (1 << 14))
					{
						// On frame 2 the wire's previous tip is reset near its current tip, so the
						// first swept test starts at the wire's base.
						if (wire_cnt == 2)
						{
							if (wire_stat == 2)
							{
								wire_pre_x = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] - (player_dir * 2 - 1) * 2;
								wire_pre_y = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y];
							}

							if (wire_stat == 4)
							{
								wire_pre_x = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] - (player_dir * 2 - 1) * 2;
								wire_pre_y = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] + 2;
							}

							if (wire_stat == 1)
							{
								wire_pre_x = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X];
								wire_pre_y = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] + 2;
							}
						}

						// The wire tip is tested as a tile path from its previous to its current
						// position, 30 px higher, matching the 30 px offset used for shots on
						// screen.
						x1 = wire_pre_x / TW;
						x2 = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] / TW;
						y1 = (wire_pre_y - 30) / TH;
						y2 = (spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] - 30) / TH;

						hit_t = collisionMap(x1, y1, x2, y2);

						// Mask 3844 is bits 2, 8, 9, 10 and 11 and anchors the wire. The distances
						// from the player's first wire frame to the hooked tile's centre set what
						// fraction of full length the wire reached.
						if ((hit_t[0] & 3844) != 0)
						{
							player_wire = 1 << 15;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_X] = 0;
							spr[SPR_IDX_PLAYER][SPR_IDX_VELOCITY_Y] = 0;
							i2 = wire_img_offset_idx[wire_no][0];

							i0 = Math.Abs(wire_img_offset[i2] + spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - (hit_t[1] + 7));
							i1 = Math.Abs(wire_img_offset[i2 + 1] + spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - 30 - (hit_t[2] + 7));

							switch (wire_no)
							{
								case 0:
								case 1:
									// For wire_no 0–1, the length is the mean distance over 39.
									// For example, i0 30 and i1 48 give 7800 / 2 / 39 = 100, which
									// is also the cap.
									wire_len = (i0 + i1) * 100 / 2 / 39;
									if (wire_len > 100)
									{
										wire_len = 100;
									}

									// The hooked wire reuses frame 5 of its row (offset 40),
									// scaled to wire_len. Facing right, the clip x adds 53 so that
									// the clip keeps the tip side.
									i2 = wire_img_offset_idx[wire_no][0] + 40;
									spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = wire_img_offset[i2 + 1] * wire_len / 100;
									spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] * (player_dir * -2 + 1) + (player_dir * 2 - 1) * 13;
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = wire_img_offset[i2 + 2] * wire_len / 100;
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_Y] = wire_img_offset[i2 + 3] * wire_len / 100;

									if (player_dir == 0)
									{
										spr[SPR_IDX_WIRE][5] = wire_img_offset[i2 + 4] * wire_len / 100;
									}
									else
									{
										spr[SPR_IDX_WIRE][5] = 53 + wire_img_offset[i2 + 2] * wire_len / 100;
									}

									spr[SPR_IDX_WIRE][6] = wire_img_offset[i2 + 5] * wire_len / 100;
									spr[SPR_IDX_WIRE][7] = wire_img_offset[i2 + 6] * wire_len / 100;
									spr[SPR_IDX_WIRE][8] = wire_img_offset[i2 + 7] * wire_len / 100;
									break;

								case 2:
								case 3:
								case 4:
								case 5:
									// For wire_no 2–5, the length is (horizontal distance + 6)
									// over 49. For example, i0 43 gives 100 and i0 18 gives 48.
									// Frame 4 is used, and the clip x adds 49 when facing right.
									wire_len = (i0 + 6) * 100 / 49;
									if (wire_len > 100)
									{
										wire_len = 100;
									}
									i2 = wire_img_offset_idx[wire_no][0] + 32;
									spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = wire_img_offset[i2] * wire_len / 100;
									spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = wire_img_offset[i2 + 1];
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = wire_img_offset[i2 + 2] * wire_len / 100;
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_Y] = wire_img_offset[i2 + 3];

									if (player_dir == PL_DIR_LEFT)
									{
										spr[SPR_IDX_WIRE][5] = wire_img_offset[i2 + 4] * wire_len / 100;
									}
									else
									{
										spr[SPR_IDX_WIRE][5] = 49 + wire_img_offset[i2 + 2] * wire_len / 100;
									}
									spr[SPR_IDX_WIRE][6] = wire_img_offset[i2 + 5];
									spr[SPR_IDX_WIRE][7] = wire_img_offset[i2 + 6] * wire_len / 100;
									spr[SPR_IDX_WIRE][8] = wire_img_offset[i2 + 7];
									break;

								case 6:
								case 7:
									// For wire_no 6–7, only the vertical distance counts, over 56.
									// For example, i1 28 gives 50. Frame 3 is scaled vertically
									// only.
									wire_len = i1 * 100 / 56;

									if (wire_len > 100)
									{
										wire_len = 100;
									}
									i2 = wire_img_offset_idx[wire_no][0] + 24;
									spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = wire_img_offset[i2];
									spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = wire_img_offset[i2 + 1] * wire_len / 100;
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_X] = wire_img_offset[i2 + 2];
									spr[SPR_IDX_WIRE][SPR_IDX_GIF_OFFSET_Y] = wire_img_offset[i2 + 3] * wire_len / 100;
									spr[SPR_IDX_WIRE][5] = wire_img_offset[i2 + 4];
									spr[SPR_IDX_WIRE][6] = wire_img_offset[i2 + 5] * wire_len / 100;
									spr[SPR_IDX_WIRE][7] = wire_img_offset[i2 + 6];
									spr[SPR_IDX_WIRE][8] = wire_img_offset[i2 + 7] * wire_len / 100;
									break;
							}

							spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] += spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X];
							spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] += spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y];

							// The anchor point is stored in hook_x/hook_y, and the swing and roll
							// tables start at frame 0 facing left or 7 facing right.
							hook_x = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X];
							hook_y = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y];

							wire_cnt = player_dir * 7;
							playSound(EasyPlayContext.SND_PLAYER_WHIP_STOP);
						}
						else if ((hit_t[0] & 122) != 0)
						{
							wire_cnt = 0;
							player_wire = 0;
							wire_stat = 0;
							wire_wait = 1;
							spr[SPR_IDX_WIRE][SPR_IDX_VISIBLE] = 0;
						}
					}

					if (player_wire != 0)
					{
						if (player_wire == (1 << 14))
						{
							// The extending wire sweeps the box from its previous tip to its
							// current tip. An anchored or reeling wire only covers 4 px around the
							// hook and 8 px below it. Both boxes are moved up 30 px.
							if (player_dir == PL_DIR_LEFT)
							{
								x0 = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X];
								x1 = wire_pre_x;
							}
							else
							{
								x0 = wire_pre_x;
								x1 = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X];
							}

							q = player_dir;
							if (spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] > wire_pre_y)
							{
								y0 = wire_pre_y - 3;
								y1 = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] + 2;
							}
							else
							{
								y0 = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] - 3;
								y1 = wire_pre_y + 2;
							}
						}
						else
						{
							q = PL_DIR_LEFT;
							x0 = hook_x - 4;
							x1 = hook_x + 4;
							y0 = hook_y;
							y1 = hook_y + 8;
						}

						y0 -= 30;
						y1 -= 30;

						for (i0 = 0; i0 < exp_st_no + 5; i0++)
						{
							// Only live enemies with column 13 at 0 and without flag bit 2 are
							// tested.
							if (enemy_list[i0][1] != 0 && enemy_data[enemy_list[i0][2]][13] == 0 && (enemy_list[i0][12] & 4) == 0)
							{
								if (enemy_list[i0][0] != 0)
								{
									i1 = 0;

									if (enemy_list[i0][3] == 4)
									{
										i1 = 2;
									}

									x2 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_X] - enemy_data[enemy_list[i0][2]][3 + i1];
									x3 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_X] + enemy_data[enemy_list[i0][2]][3 + i1];
									y2 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] - enemy_data[enemy_list[i0][2]][4 + i1];

									y3 = spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y];
									if (x0 <= x3 && x1 >= x2 && y0 <= y3 && y1 >= y2)
									{
										switch (enemy_data[enemy_list[i0][2]][0])
										{
											case 0:
											case 1:
												// The extending wire always retracts on contact with
												// a fighting enemy. An anchored wire is cut by any
												// such enemy except type 0.
												if (player_wire == 1 << 14)
												{
													// An extending wire stuns enemies that have column
													// 11 set and are not already flagged dead. It
													// always retracts on contact.
													if ((enemy_list[i0][12] & 1) == 0 && enemy_data[enemy_list[i0][2]][11] != 0)
													{
														enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] = 10;
														enemy_list[i0][3] = 256;
														spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_Y] = -400;
														spr[enemy_list[i0][4]][SPR_IDX_PLUS_Y] -= 4;
														spr[enemy_list[i0][4]][SPR_IDX_VELOCITY_X] = 300 * (q * 2 - 1);
														enemy_list[i0][10] = 1 - q;
														moveSpriteXY(enemy_list[i0][4]);
													}

													wireCut();
												}
												else
												{
													if (enemy_list[i0][2] != 0)
													{
														wireCut();
													}
												}
												break;
											// Touching an item with the wire collects it through
											// itemGet, just as touching it with the body does.
											case 4:
												itemGet(i0);
												break;
										}
									}
								}
							}
						}

						for (i0 = 0; i0 < enemy_wp.Length; i0++)
						{
							if (enemy_wp[i0][1] != 0)
							{
								x2 = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] - 3;
								x3 = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] + 3;
								y2 = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] - 6;
								y3 = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y];

								// Only the extending wire deflects enemy shots: they reverse, or
								// go toward the facing when still, drop with vy 680 and stop being
								// active.
								if (x0 <= x3 && x1 >= x2 && y0 <= y3 && y1 >= y2 && player_wire == 1 << 14)
								{
									spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_X] *= -1;
									if (spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_X] == 0)
									{
										spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_X] = 600 * (player_dir * 2 - 1);
									}
									spr[SPR_IDX_EWS + i0][SPR_IDX_VELOCITY_Y] = 680;
									enemy_wp[i0][1] = 0;
								}
							}
						}
					}

					// 敵と地面との当たり
					for (i0 = 0; i0 < exp_st_no + 5; i0++)
					{
						if (enemy_list[i0][1] != 0)
						{
							i3 = enemy_list[i0][4];
							// Only enemies with column 8 set take part in ground physics. They are
							// first clamped inside the map so they cannot escape out of reach.
							if (enemy_data[enemy_list[i0][2]][8] != 0)
							{
								// 画面外に逃げられたら殺せない
								if (spr[i3][SPR_IDX_PLUS_X] < 0)
								{
									spr[i3][SPR_IDX_PLUS_X] = 0;
								}
								if (spr[i3][SPR_IDX_PLUS_X] > map_x_num * TW)
								{
									spr[i3][SPR_IDX_PLUS_X] = map_x_num * TW;
								}
								if (spr[i3][SPR_IDX_PLUS_Y] < 0)
								{
									spr[i3][SPR_IDX_PLUS_Y] = 0;
								}

								if (spr[i3][SPR_IDX_PLUS_Y] > map_y_num * TH)
								{
									spr[i3][SPR_IDX_PLUS_Y] = map_y_num * TH;
								}

								// 方向転換
								if ((enemy_list[i0][12] & 2) == 0)
								{
									// Column 8 bit 0 enables wall turning. Such an enemy probing a
									// non-1 tile one half-width ahead is snapped back. For
									// example, x 52, half-width 8, v = 1 gives 45 + 8 - 2 = 51.
									if ((enemy_data[enemy_list[i0][2]][8] & 1) != 0)
									{
										if (spr[i3][SPR_IDX_VELOCITY_X] == 0)
										{
											v = enemy_list[i0][10];
										}
										else if (spr[i3][SPR_IDX_VELOCITY_X] < 0)
										{
											v = 0;
										}
										else
										{
											v = 1;
										}
										v = v * 2 - 1;

										x1 = spr[i3][SPR_IDX_PLUS_X] + enemy_data[enemy_list[i0][2]][3] * v;
										y1 = spr[i3][SPR_IDX_PLUS_Y] - TH;

										hit = collisionMap(x1, y1);
										if (hit != 1)
										{
											spr[i3][SPR_IDX_PLUS_X] = spr[i3][SPR_IDX_PLUS_X] / 15 * 15 + enemy_data[enemy_list[i0][2]][3] - 2 * v;
										}
									}
								}

								x1 = (spr[i3][SPR_IDX_PLUS_X] - enemy_data[enemy_list[i0][2]][3]) / TW;
								x2 = (spr[i3][SPR_IDX_PLUS_X] + enemy_data[enemy_list[i0][2]][3]) / TW;
								y1 = spr[i3][SPR_IDX_PLUS_Y] / TH;
								hit = 0;
								i2 = x2 - x1 + 1;

								// 地面に埋もれてしまった敵を倒す
								if (y1 >= map_y_num)
								{
									if (enemy_list[i0][3] != 512)
									{
										if (enemy_list[i0][2] == 32)
										{
											enemy_list[i0][3] = 4;
										}
										else
										{
											enemy_list[i0][0] = 0;
										}
									}
									hit = 1;
								}
								else
								{
									for (i1 = 0; i1 < i2; i1++)
									{
										hit |= collisionMap((x1 + i1) * TW, y1 * TH);
									}
								}

								// 落下中
								if (hit == 1 && enemy_list[i0][14] == 0)
								{
									// 2840 is bits 3, 4, 8, 9 and 11. In those states enemies fall
									// with +200 per frame up to 800, and horizontal speed decays
									// by 10 toward ±10.
									if ((enemy_list[i0][3] & 2840) != 0)
									{
										spr[i3][SPR_IDX_VELOCITY_Y] += 200;
										if (spr[i3][SPR_IDX_VELOCITY_Y] > 800)
										{
											spr[i3][SPR_IDX_VELOCITY_Y] = 800;
										}
										if (spr[i3][SPR_IDX_VELOCITY_X] != 0)
										{
											if (spr[i3][SPR_IDX_VELOCITY_X] < 0)
											{
												spr[i3][SPR_IDX_VELOCITY_X] += 10;
												if (spr[i3][SPR_IDX_VELOCITY_X] > -10)
												{
													spr[i3][SPR_IDX_VELOCITY_X] = -10;
												}
											}
											else
											{
												spr[i3][SPR_IDX_VELOCITY_X] -= 10;
												if (spr[i3][SPR_IDX_VELOCITY_X] < 10)
												{
													spr[i3][SPR_IDX_VELOCITY_X] = 10;
												}
											}
										}
									}
									else
									{
										// Other enemies over air enter state 128 (falling) and
										// drop 10 px.
										enemy_list[i0][3] = 128;
										// Ground probes are repeated after the fall, and a type 36
										// carrying the player in FIRE_STAT 1 keeps the player 21
										// px above it.
										spr[i3][SPR_IDX_VELOCITY_X] = 0;
										spr[i3][SPR_IDX_VELOCITY_Y] = 0;
										spr[i3][SPR_IDX_PLUS_Y] += 10;
									}

									x1 = (spr[i3][SPR_IDX_PLUS_X] - enemy_data[enemy_list[i0][2]][3]) / TW;
									x2 = (spr[i3][SPR_IDX_PLUS_X] + enemy_data[enemy_list[i0][2]][3]) / TW;
									y1 = spr[i3][SPR_IDX_PLUS_Y] / TH;

									i2 = x2 - x1 + 1;
									hit = 0;
									if (y1 >= map_y_num)
									{
										y1 = map_y_num - 1;
										hit = 1;
									}
									else
									{
										for (i1 = 0; i1 < i2; i1++)
										{
											hit |= collisionMap((x1 + i1) * TW, y1 * TH);
										}
									}

									if (enemy_list[i0][2] == 36 && enemy_list[i0][FIRE_STAT] == 1)
									{
										spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = spr[i3][SPR_IDX_PLUS_Y] - 21;
									}
								}

								// Column 13 stores this frame's ground result for the enemy's own
								// logic.
								enemy_list[i0][13] = hit;

								// 地面の上に立たせる
								if ((enemy_list[i0][12] & (1 << 1)) == 0)
								{
									// Column 8 bit 1 makes an enemy stand on solid ground. Feet
									// snap to the 15 px row, and falling states 128 or 8 return to
									// state 1.
									if ((enemy_data[enemy_list[i0][2]][8] & (1 << 1)) != 0 && hit != 1)
									{
										i1 = spr[i3][SPR_IDX_PLUS_Y] % 15;
										if (i1 != 0)
										{
											spr[i3][SPR_IDX_PLUS_Y] -= i1;
										}

										if (enemy_list[i0][3] == 128 || enemy_list[i0][3] == 8)
										{
											enemy_list[i0][3] = 1;
										}

										if (enemy_list[i0][3] == 256)
										{
											// A stunned enemy (256) is handled once its damage
											// count has moved off 10. With no life left it becomes
											// 512 with a new 10 count. Otherwise types 0 and 1
											// recover when moving and others when the count
											// reaches 0.
											if (enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] != 10)
											{
												if (enemy_list[i0][ENEMY_LIST_LIFE] <= 0)
												{
													enemy_list[i0][3] = 512;
													enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] = 10;
												}
												else
												{
													if (spr[i3][SPR_IDX_VELOCITY_X] != 0)
													{
														if (enemy_list[i0][2] == 0 || enemy_list[i0][2] == 1)
														{
															enemy_list[i0][3] = 1;
															spr[i3][SPR_IDX_VELOCITY_X] = 0;
															spr[i3][SPR_IDX_VELOCITY_Y] = 0;
														}
													}
													else
													{
														if (enemy_list[i0][ENEMY_LIST_DAMAGE_COUNT] <= 0)
														{
															enemy_list[i0][3] = 1;
															spr[i3][SPR_IDX_VELOCITY_X] = 0;
															spr[i3][SPR_IDX_VELOCITY_Y] = 0;
														}
													}
												}
											}
										}

										// An enemy whose point just above the feet is neither 1
										// nor 2 is lifted one tile, so it climbs out of solid
										// tiles.
										hit = collisionMap(spr[i3][SPR_IDX_PLUS_X], spr[i3][SPR_IDX_PLUS_Y] - 1);
										if (hit != 1 && hit != 2)
										{
											spr[i3][SPR_IDX_PLUS_Y] -= TH;
										}

										if (enemy_list[i0][2] == 36 && enemy_list[i0][FIRE_STAT] == 1)
										{
											spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = spr[i3][SPR_IDX_PLUS_Y] - 21;
										}
									}

									// 鞭巻きつき中の炎は炎の温度で上に持ち上がる
									if (enemy_list[i0][2] == 36 && enemy_list[i0][FIRE_STAT] == 1 && player_wire == (1 << 14))
									{
										// While type 36 carries the player and the wire is
										// extending, the wire moves by the same amount the player
										// moved this frame.
										spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] += spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - player_y;
									}
								}
							}
						}
					}

					// A reel that finished this frame drops the wire, unless a swing has taken
					// over.
					if (wire_roll_end != 0 && player_stat != PL_ST_SWING)
					{
						player_wire = 0;
						spr[SPR_IDX_WIRE][SPR_IDX_VISIBLE] = 0;
					}

					// マップチップのスクロール処理
					x1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] - map_x;
					y1 = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] - map_y;
					x2 = hook_x - map_x;

					map_pre_x = map_x;
					map_pre_y = map_y;

					switch (scroll_stat)
					{
						// ノーマル
						case 1:
							// Horizontal dead zone is 107 to 133 px on screen, and the vertical
							// target is 150 px. Each frame scrolls at most 10 px.
							if (x1 > 133)
							{
								// For example, a player at screen x 150 is 17 past 133, so the
								// camera moves only the 10 px cap, while x 138 moves it by 5.
								if (x1 - 133 > 10)
								{
									map_x += 10;
								}
								else
								{
									map_x += x1 - 133;
								}
							}
							if (x1 < 107)
							{
								if (x1 - 107 < -10)
								{
									map_x -= 10;
								}
								else
								{
									map_x += x1 - 107;
								}
							}
							if (y1 > 150)
							{
								if (y1 - 150 > 10)
								{
									map_y += 10;
								}
								else
								{
									map_y += y1 - 150;
								}
							}
							if (y1 < 150)
							{
								if (y1 - 150 < -10)
								{
									map_y -= 10;
								}
								else
								{
									map_y += y1 - 150;
								}
							}
							break;
						// スイング
						case 2:
							// Swing mode follows the hook horizontally with a 115–125 px dead zone
							// and the same 10 px cap, and does not scroll vertically.
							if (x2 > 125)
							{
								if (x2 - 125 > 10)
								{
									map_x += 10;
								}
								else
								{
									map_x += x2 - 125;
								}
							}
							if (x2 < 115)
							{
								if (115 - x2 > 10)
								{
									map_x -= 10;
								}
								else
								{
									map_x += x2 - 115;
								}
							}

							w = wire_cnt - 1;
							if (w < 0)
							{
								w = pl_swing.Length - 1;
							}
							break;
					}

					if (map_x < 0)
					{
						map_x = 0;
					}
					// The camera is clamped to 16 tiles of view inside the map width and 210 px of
					// height. For example, a 40-tile map with TW 15 limits map_x to 360.
					if (map_x + (TW << 4) > (map_x_num * TW))
					{
						map_x = (map_x_num * TW) - (TW << 4);
					}
					if (map_y < 0)
					{
						map_y = 0;
					}

					if (map_y + 210 > (map_y_num * TW))
					{
						map_y = (map_y_num * TW) - 210;
					}

					// The player is kept between the first and last map columns and above the
					// map's bottom. Hitting a side while swinging, or the top or bottom with any
					// wire out, cuts the wire.
					if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] < TW)
					{
						spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = TW;

						if (player_stat == PL_ST_SWING || (player_wire == 1 << 16 && wire_stat == 4))
						{
							wireCut();
						}
					}
					if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] > ((map_x_num - 1) * TW))
					{
						spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = ((map_x_num - 1) * TW);
						if (player_stat == PL_ST_SWING || (player_wire == 1 << 16 && wire_stat == 4))
						{
							wireCut();
						}
					}
					if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] < 0)
					{
						spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = 0;
						if (player_wire != 0)
						{
							wireCut();
						}
					}
					if (spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] > (map_y_num * TH))
					{
						spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = map_y_num * TH;
						if (player_wire != 0)
						{
							wireCut();
						}
					}
					// World positions are saved back into player_x/player_y, the wire position
					// (only while a wire is out), weapon_stat and the enemy_list copies. The next
					// frame restores sprites from these.
					player_x = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X];
					player_y = spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y];

					if (player_wire != 0)
					{
						wire_x = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X];
						wire_y = spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y];
					}

					// 武器の座標修正
					for (i0 = 0; i0 < 5; i0++)
					{
						weapon_stat[i0][2] = spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X];
						weapon_stat[i0][3] = spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y];
					}

					for (i0 = 0; i0 < exp_st_no + 5; i0++)
					{
						if (enemy_list[i0][1] != 0)
						{
							i1 = enemy_list[i0][ENEMY_LIST_SPRITEID_LEFT];
							if (i1 != 0)
							{
								enemy_list[i0][ENEMY_LIST_PRE_X] = spr[i1][SPR_IDX_PLUS_X];
								enemy_list[i0][ENEMY_LIST_PRE_Y] = spr[i1][SPR_IDX_PLUS_Y];
							}

							i1 = enemy_list[i0][ENEMY_LIST_SPRITEID_RIGHT];

							if (i1 != 0)
							{
								enemy_list[i0][21] = spr[i1][SPR_IDX_PLUS_X];
								enemy_list[i0][22] = spr[i1][SPR_IDX_PLUS_Y];
							}
						}
					}

					for (i0 = 0; i0 < enemy_wp.Length; i0++)
					{
						enemy_wp[i0][2] = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X];
						enemy_wp[i0][3] = spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y];
					}

					// 背景のスクロールに合わせて動く
					spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_X] = player_x - map_x;
					spr[SPR_IDX_PLAYER][SPR_IDX_PLUS_Y] = player_y - map_y;
					spr[SPR_IDX_WIRE][SPR_IDX_PLUS_X] = wire_x - map_x;
					spr[SPR_IDX_WIRE][SPR_IDX_PLUS_Y] = wire_y - map_y;

					for (i0 = 0; i0 < 5; i0++)
					{
						spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X] = weapon_stat[i0][2] - map_x;
						spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y] = weapon_stat[i0][3] - map_y + 30;

						// マップ外ならば武器が消える
						if (spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X] < 0 || spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_X] > 240 || spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y] < 0 || spr[SPR_IDX_WP_START + i0][SPR_IDX_PLUS_Y] > 240)
						{
							weapon_stat[i0][1] = 0;
							spr[SPR_IDX_WP_START + i0][SPR_IDX_VISIBLE] = 0;
						}
					}

					for (i0 = 0; i0 < exp_st_no + 5; i0++)
					{
						if (enemy_list[i0][1] != 0)
						{
							i1 = enemy_list[i0][ENEMY_LIST_SPRITEID_LEFT];
							if (i1 != 0)
							{
								spr[i1][SPR_IDX_PLUS_X] = enemy_list[i0][ENEMY_LIST_PRE_X] - map_x;
								spr[i1][SPR_IDX_PLUS_Y] = enemy_list[i0][ENEMY_LIST_PRE_Y] - map_y;
							}

							i1 = enemy_list[i0][ENEMY_LIST_SPRITEID_RIGHT];

							if (i1 != 0)
							{
								spr[i1][SPR_IDX_PLUS_X] = enemy_list[i0][21] - map_x;
								spr[i1][SPR_IDX_PLUS_Y] = enemy_list[i0][22] - map_y;
							}
						}
					}

					for (i0 = 0; i0 < enemy_wp.Length; i0++)
					{
						spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] = enemy_wp[i0][2] - map_x;
						spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] = enemy_wp[i0][3] - map_y + 30;

						// マップ外ならば武器が消える
						if (spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] < 0 || spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_X] > 240 || spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] < 0 || spr[SPR_IDX_EWS + i0][SPR_IDX_PLUS_Y] > 240)
						{
							enemy_wp[i0][1] = 0;
							spr[SPR_IDX_EWS + i0][SPR_IDX_VISIBLE] = 0;
						}
					}

					// チュートリアル2進みすぎ防止
					if (tutorial)
					{
						// In the tutorial, the player cannot pass tile 70 while enemy row 2 is
						// alive.
						if (enemy_list[2][ENEMY_LIST_LIFE] > 0 && player_x > (TW * 70))
						{
							player_x = TW * 70;
						}
					}

					drawMap();

					statusDisp();

					// ブラックマール撃破イベント中のリミットタイム処理
					if (area_no == 49 && event_list[30][6] == 1)
					{
						if (limit_cnt++ % 15 == 0)
						{
							if (limit_time > 0)
							{
								limit_time--;
							}
							else
							{
								// 爆発
								if (!explode)
								{
									explode = true;
									runCounter = 0;
								}

								// 爆発エフェクト表示後、プレイヤーが死ぬ
								if (runCounter > 45)
								{
									if (player_stat != PL_ST_DIE_1)
									{
										wireCut();
										player_stat = PL_ST_DIE_1;
										player_cnt = 10;
										player_fall_dead = 1;
									}
									limit_time = 60;
									limit_cnt = 1;
								}
							}
						}
					}

					if (isTrgPressed(Key_SOFT2))
					{
						// Pause is only taken from live play when not dying. It records the state
						// to return to and resets the options cursor, and the held bit is cleared
						// either way.
						if (gameState == GAME_STATE_GAME && gameSubState == 3 && player_stat != PL_ST_DIE_1)
						{
							prevGameState = gameState;
							prevGameSubState = gameSubState;
							gameState = GAME_STATE_PAUSE;
							gameSubState = 0;
							optionsLastIndex = 0;
							stopAllSound();
							playSound(EasyPlayContext.SND_SELECT);
						}
						iKeyState &= ~Key_SOFT2;
					}
					break;
				case 4:
					offSprite();
					// A respawn after death refills HP to player_next_exp + 2. Protection comes
					// from peace item 0, raised to 3 by item 1 and to 5 by item 2, and the revive
					// item becomes usable again.
					if (player_stat == PL_ST_DIE_1)
					{
						player_hp = player_next_exp + 2;
						protect_cnt = item_list[ITEM_LIST_TYPE_PEACE][0];
						if (item_list[ITEM_LIST_TYPE_PEACE][1] != 0)
						{
							protect_cnt = 3;
						}

						if (item_list[ITEM_LIST_TYPE_PEACE][2] != 0)
						{
							protect_cnt = 5;
						}

						kusuri_use = 0;
					}
					statusDisp();
					// The timer, explosion and vibration are reset on every respawn, which then
					// goes back to sub-state 2 to be placed again at door_no.
					limit_time = 60;
					limit_cnt = 1;
					// 爆発、振動時
					explode = false;
					vibrate(0);
					clearKeyPress();
					gameState = GAME_STATE_GAME;
					gameSubState = 2;
					break;
			}

			// An external interrupt pauses the game after any sub-state except loading. The flag
			// stays set during loading, so the pause comes on the first call after it.
			if (m_receivedInterrupt && gameState != GAME_STATE_LOADING)
			{
				hideNotify();
				gameState = GAME_STATE_PAUSE;
				gameSubState = 0;
				optionsLastIndex = 0;
				m_receivedInterrupt = false;
			}
		}

		#endregion main

		#endregion Game Logic

	}
}
