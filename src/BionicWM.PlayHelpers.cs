/*
 * Per-frame helpers for the play screen that work on shared jagged arrays rather than return
 * values: spr holds sprites, row 92 being the one playerDist and playerParaFall use as the player,
 * and enemy_list holds enemy slots. enemyListInit fills a slot from enemy_set and enemy_data,
 * enemyEntry shows or hides each slot's sprites as it enters or leaves the view, and expGene
 * reuses five slots from exp_st_no. Movement helpers pair up: setLR, setUDLR and setDown load
 * speeds into spr columns 14 and 15 and a countdown into enemy_list column 19, and moveLR,
 * moveUDLR and moveDown count it down and report when motion ends.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Bionic
{
	public partial class BionicWM : Form, PlayerListener
	{
		//進行画面メソッド内の関数

		private void playerParaFall()
		{
			// Vertical speed grows 200 per call up to 800; nonzero horizontal speed moves 10
			// toward zero but keeps magnitude at least 10, so -35 becomes -25 and -15 becomes -10;
			// zero stays zero.
			spr[92][15] += 200;
			if (spr[92][15] > 800) spr[92][15] = 800;

			if (spr[92][14] != 0) {
				if (spr[92][14] < 0) {
					spr[92][14] += 10;
					if (spr[92][14] > -10) spr[92][14] = -10;
				} else {
					spr[92][14] -= 10;
					if (spr[92][14] < 10) spr[92][14] = 10;
				}
			}
		}

		private void itemGet(int id)
		{
			int it = enemy_list[id][2];
			if (it == 57) {
				player_exp++;
				if (player_exp > 300) player_exp = 300;
			}

			if (it == 58) {
				player_rest++;
				if (player_rest > 9) player_rest = 9;
				// enemyListInit reads bit 2 to keep type 58 from spawning again on this stage.
				stage_flg[stage_no] |= 2;
			}

			if (it == 59) {
				player_inv = 80; pow_use = 1;
			}
			if (it == 61) item_list[1][1] = 1;

			if (it == 66) item_list[0][4] = 1;

			if (it == 68) item_list[3][1] = 1;
			if (it == 69) {
				// Same value statusDisp assigns when player_next_exp advances.
				player_hp = player_next_exp + 2;
			}
			if (it == 74 || it == 75 || it == 76) {
				// Types 74, 75 and 76 set item_list[2] columns 1, 2 and 3.
				item_list[2][enemy_list[id][2]-73] = 1;
			}
			enemy_list[id][3] = 512;
			playSound(11);
		}

		private void wireCut()
		{
			if (player_wire != 0) {
				// Status 32 becomes 0x80; any other status without bits 0x80 or 0x20000 becomes 1,
				// and those with them are kept.
				if (player_stat == 32) {
					player_stat = 0x80;
				} else if ((player_stat & 0x20080) == 0) {
					player_stat = 1;
				}
				player_wire = 0; wire_stat = 0; wire_cnt = 0;
				wire_wait = 1;
				spr[91][0] = 0;
			}
		}

		private void enemyEntry(int x, int y)
		{
			// The bound includes the five slots expGene fills; set is the sprite count, whose
			// indices sit in enemy_list columns 4 onward.
			for (int i = 0; i < (exp_st_no + 5); ++i) {
				int set = enemy_data[enemy_list[i][2]][1];
				i1 = 0;
				// Column 16 value 2 slots start inactive and wake only while spr[92] lies inside
				// their gene_area rectangle; i1 lets them show even when outside the window below.
				if (enemy_list[i][16] == 2) {
					i0 = enemy_set[i][6];
					if (spr[92][SPR_IDX_PLUS_X] >= gene_area[i0][0] &&
						spr[92][SPR_IDX_PLUS_X] <= gene_area[i0][2] &&
						spr[92][12] >= gene_area[i0][1] &&
						spr[92][12] <= gene_area[i0][3] && 
						enemy_list[i][0] == 0){
						enemy_list[i][0] = 1;
						enemy_list[i][3] = 1024;
						i1 = 1;
					}
				}

				if (enemy_list[i][0] == 1){
					// Window is x-50 to x+290 and y to y+260; a nonzero enemy_data column 17
					// bypasses it and also keeps sprites on in the else branch.
					if ((enemy_list[i][8] >= (x - 50) && 
						enemy_list[i][8] <= (x + 0xf0 + 50) && 
						enemy_list[i][9] >= y && enemy_list[i][9] <= (y + 210 + 50)) || 
						(enemy_data[enemy_list[i][2]][17] != 0) || 
						(i1 != 0)){
						if (enemy_list[i][2] == 33){
							// Type 33 gets enemy_work column 3 = 99 when outside the tighter box
							// x-20 to x+260, y to y+240.
							if ((enemy_list[i][8] < x - 20 || 
								enemy_list[i][8] > (x + 240 + 20)) || 
								enemy_list[i][9] < y || enemy_list[i][9] > (y + 210 + 30)){
								enemy_work[i][3] = 99;
							}
						}

						// Column 1 records that sprites are on, so they are switched on once per
						// entry, not every frame.
						if (enemy_list[i][1] == 0){
							enemy_list[i][1] = 1;
							if (enemy_list[i][2] == 55 && stage_no != 12){
								enemy_list[i][3] = 1024;
							}

							for (int j = 0; j < set; j++){
								i2 = enemy_list[i][4 + j];
								spr[i2][0] = 1;
								if (enemy_data[enemy_list[i][2]][0] == 3){
									spr[i2][1] = 2;
								}else{
									spr[i2][1] = 0;
								}
							}
						}
					} else {
						// On leaving the window, area-triggered slots, types 57 and 28, and slots
						// with bit 256 or 512 in column 3 at zero life are deactivated.
						if (enemy_list[i][16] == 2){
							enemy_list[i][0] = 0;
						}
						if (enemy_list[i][2] == 57 || enemy_list[i][2] == 28){
							enemy_list[i][0] = 0;
						}
						if ((enemy_list[i][3] & 768) != 0 && enemy_list[i][ENEMY_LIST_LIFE] <= 0){
							enemy_list[i][0] = 0;
						}
						if (enemy_data[enemy_list[i][2]][17] == 0 && enemy_list[i][1] != 0){
							enemy_list[i][1] = 0;
							for (int j = 0; j < set; j++){
								i2 = enemy_list[i][4 + j];
								spr[i2][0] = 0;
							}
						}
					}
				} else if (enemy_list[i][1] != 0) {
					enemy_list[i][1] = 0;
					if (enemy_list[i][2] == 57) enemy_list[i][0] = 0;
					for (int j = 0; j < set; j++) {
						i2 = enemy_list[i][4+j];
						spr[i2][0] = 0;
					}
				}
			}
		}
		private void enemyListInit(int id)
		{
			int no = enemy_set[id][0];

			// enemy_set column 5 values 2 and 3 start inactive; value 0 copies column 3 from
			// enemy_set, otherwise 2048 for type 1 and 1024 for others.
			if (enemy_set[id][5] == 3) {
				enemy_list[id][0] = 0;
			} else if (enemy_set[id][5] == 2) {
				enemy_list[id][0] = 0;
			} else {
				enemy_list[id][0] = 1; 
			}

			enemy_list[id][2] = no;

			if (enemy_set[id][5] == 0) {
				enemy_list[id][3] = enemy_set[id][1];
			} else if (enemy_list[id][2] == 1) {
				enemy_list[id][3] = 2048;
			} else {
				enemy_list[id][3] = 1024;
			}
			enemy_list[id][8] = enemy_set[id][2];
			enemy_list[id][9] = enemy_set[id][3];
			enemy_list[id][10] = enemy_set[id][4];
			enemy_list[id][ENEMY_LIST_LIFE] = enemy_data[no][7];
			enemy_list[id][14] = enemy_data[no][14];
			enemy_list[id][16] = enemy_set[id][5];
			enemy_list[id][17] = enemy_set[id][8];
			if (no == 58 && (stage_flg[stage_no] & 2) != 0) {
				enemy_list[id][0] = 0;
			}

			// Only no in 60..76 except 69 matches; item_tbl row no-60 names an item_list cell, and
			// a set cell keeps the slot inactive, e.g. no 66 checks item_tbl[6].
			for (int i = 60; i <= 76; i++) {
				if (no == i && no != 69) {
					i1 = no - 60;
					if (item_list[item_tbl[i1][0]][item_tbl[i1][1]] != 0) {
						enemy_list[id][0] = 0;
					}
				}
			}
			//撃破済みボスは出ない
			if (area_no == 15 || area_no == 18) {
				if ((stage_flg[stage_no] & 4) != 0 && enemy_list[id][2] == 34) 
					enemy_list[id][0] = 0;
			}
			if (area_no == 40 && core_break[0] == 1 && enemy_list[id][2] == 7) enemy_list[id][0] = 0;
			if (area_no == 45 && core_break[1] == 1 && enemy_list[id][2] == 7) enemy_list[id][0] = 0;
		}
		private void expGene(int id)
		{
			// Takes the first free slot of the five and copies slot id's position; if all five are
			// active nothing happens.
			for (int i = exp_st_no; i < exp_st_no + 5; i++) {
				if (enemy_list[i][0] == 0) {					
					enemy_list[i][0] = 1;
					enemy_list[i][8] = enemy_list[id][8]; enemy_list[i][9] = enemy_list[id][9];
					enemy_list[i][3] = 1024;
					break;
				}
			}
		}
		private int  playerDist(int id)
		{
			// Manhattan distance: offsets 30 and -40 give 70.
			return Math.Abs(spr[92][SPR_IDX_PLUS_X] - enemy_list[id][8]) + Math.Abs(spr[92][12] - enemy_list[id][9]);
		}

		private void statusDisp()
		{
			// Sprites 26 to 37 are switched off again so the item loop below shows only owned
			// items.
			for (i0 = 4; i0 <= 38; i0++) spr[i0][0] = 1;
			for (i0 = 26; i0 < 38; i0++) spr[i0][0] = 0;

			// Digit images are 51 plus the digit: player_exp 257 gives 53, 56 and 58 on sprites 6,
			// 7 and 8.
			spr[5][4] = (51 + player_rest);
			spr[6][4] = (51 + player_exp / 100);
			spr[7][4] = (51 + (player_exp - player_exp/100*100) / 10);
			spr[8][4] = (51 + player_exp - player_exp/10*10);

			// Each exp_tbl threshold reached advances player_next_exp while below the last index
			// and resets player_hp; the 300 check ends the loop at the experience cap.
			while (player_exp >= exp_tbl[player_next_exp]) {
				if (player_next_exp < (exp_tbl.Length-1)) {
					//次のチェックポイントに移動
					player_next_exp++;
					player_hp = (player_next_exp + 2);
					hp_upgrade = true;
					runCounter = 0;
				}
				if (player_exp == 300) break;
			}

			i0 = exp_tbl[player_next_exp];
			spr[9][4] = (51 + i0/100);
			spr[10][4] = (51 + (i0 - i0/100*100)/10);
			spr[11][4] = (51 + i0 - i0/10*10);

			for (i0 = 12; i0 < 22; i0++) {
				// Sprites 12 to 21 show the first player_hp of ten; hp_hide hides all.
				if (i0 < (player_hp+12) && !hp_hide){
					spr[i0][0] = 1;
				}else{
					spr[i0][0] = 0;
				}
			}

			for (i0 = 0; i0 < 4; i0++) {
				for (i1 = 0; i1 < 5; i1++) {
					// Rows 0 and 3 light one sprite per owned column; rows 1 and 2 share one
					// sprite whose image comes from the highest owned column, since later columns
					// overwrite.
					if (item_list[i0][i1] != 0) {
						if (i0 == 0) spr[26+i1][0] = 1;
						if (i0 == 1) {spr[31][0] = 1; spr[31][4] = 67 + i1;}
						if (i0 == 2) {spr[32][0] = 1; spr[32][4] = 80 + i1;}
						if (i0 == 3) spr[33+i1][0] = 1;
					}
				}
			}
			// weapon_id 2 puts sprite 38 at x 45.
			spr[38][SPR_IDX_PLUS_X] = weapon_id * 20 + 5;
		}

		private int moveLR(int cnt)
		{
			int r = 0;
			// Returns 0 while moving, 2 or 3 when blocked, and 1 at countdown end, which overrides
			// 2 or 3; zero x speed probes right.
			enemy_list[cnt][19]--;

			int tx;
			if (spr[enemy_list[cnt][4]][14] < 0){							//left
				tx = enemy_list[cnt][8] - 15;
			}else{															//right
				tx = enemy_list[cnt][8] + 15;
			}

			// Checks one step ahead. collisionMap gives 1 for air, and the feet are in the floor
			// row, so air there (a ledge) returns 2 and a solid tile a row up (a wall) returns 3;
			// either stops the enemy.
			if (collisionMap(tx, enemy_list[cnt][9]) == 1){					//no floor ahead?
				r = 2;
			}else if(collisionMap(tx, enemy_list[cnt][9] - 15) != 1){		//wall ahead?
				r = 3;
			}

			if (r != 0){	//stop if return 2or3
				spr[enemy_list[cnt][4]][14] = 0;
				spr[enemy_list[cnt][4]][15] = 0;
			}

			if (enemy_list[cnt][19] <= 0){
				spr[enemy_list[cnt][4]][14] = 0;
				spr[enemy_list[cnt][4]][15] = 0;
				r = 1;														// time over
			}

			return r;
		}

		private void setLR(int i0, int spd, int fr)
		{
			enemy_list[i0][19] = fr;
			spr[enemy_list[i0][4]][14] = spd;
		}
		private int  moveDown(int cnt)
		{
			spr[enemy_list[cnt][4]][4] = enemy_data[i3][2] + 8 + enemy_list[cnt][10];
			enemy_list[cnt][19]--;
			// At countdown end, if the map below is not 1 and sprite y exceeds enemy_work column 2
			// by more than 5, columns 18, 19 and 3 become 3, 3 and 1 and 1 is returned.
			if (enemy_list[cnt][19] <= 0){
				enemy_list[cnt][12] = 0;

				if (collisionMap(enemy_list[cnt][8], enemy_list[cnt][9] + 1) != 1 && enemy_work[cnt][2] + 5 < spr[enemy_list[cnt][4]][12]){
					enemy_list[cnt][18] = 3;
					enemy_list[cnt][19] = 3;
					enemy_list[cnt][3] = 1;
					enemy_list[cnt][12] = 0;
					return 1;
				}
			}
			return 0;
		}

		private int setDown(int cnt)
		{
			// Needs spr[92] within 90 horizontally and below, and map value 1 sixteen pixels under
			// the enemy; the post-decrement fires once column 19 was already 0 or less.
			if (Math.Abs(spr[enemy_list[cnt][4]][SPR_IDX_PLUS_X] - spr[92][SPR_IDX_PLUS_X]) < 90 && spr[enemy_list[cnt][4]][12] < spr[92][12]
					&& collisionMap(spr[enemy_list[cnt][4]][SPR_IDX_PLUS_X], (spr[enemy_list[cnt][4]][12] + 16)) == 1
				){
				if (enemy_list[cnt][19]-- <= 0)		
				{
					enemy_list[cnt][3] = 8;
					enemy_list[cnt][12] = 2;
					enemy_list[cnt][18] = 15;
					spr[enemy_list[cnt][4]][14] = 0;
					spr[enemy_list[cnt][4]][15] = -800;
					enemy_list[cnt][19] = 15;

					return 1;
				}
			}
			return 0;
		}

		private void setSprStand(int cnt, int spn, int img, int sw)
		{
			spr[enemy_list[cnt][spn]][14] = 0;
			spr[enemy_list[cnt][spn]][15] = 0;
			// Passing -1 for img or sw leaves that sprite field unchanged.
			if (img != -1) spr[enemy_list[cnt][spn]][4] = img;
			if (sw != -1) spr[enemy_list[cnt][spn]][0] = sw;
		}

		private void setDmgBlink(int cnt)
		{
			// Visibility alternates 2 and 1 on even and odd damage counts.
			if (enemy_list[cnt][ENEMY_LIST_DAMAGE_COUNT] % 2 == 0) spr[enemy_list[cnt][4]][0] = 2;
			else spr[enemy_list[cnt][4]][0] = 1;
		}

		private void setUDLR(int cnt, int spdx, int spdy, int fr)
		{
			enemy_list[cnt][19] = fr;
			spr[enemy_list[cnt][4]][14] = spdx;
			spr[enemy_list[cnt][4]][15] = spdy;
		}

		private int moveUDLR(int cnt)
		{
			int r = 0;
			enemy_list[cnt][19]--;
			// A countdown set to 0 or less stops on the first call.
			if (enemy_list[cnt][19] <= 0) {
				spr[enemy_list[cnt][4]][14] = 0;
				spr[enemy_list[cnt][4]][15] = 0;
				r = 1;
			}

			return r;
		}

		private bool isShoot(int i0)
		{
			// True when an active shot among 0 to 4 is within 40 of player_y and its sprite moves
			// toward the enemy's side of player_x; dist 0 never matches.
			for (int wi = 0; wi < 5; wi++) {
				if (weapon_stat[wi][1] == 1 &&
					Math.Abs(weapon_stat[wi][3] - player_y) < 40) {
					int dist = enemy_list[i0][8] - player_x;
					if ((dist > 0 && spr[86+wi][14] > 0) ||
						(dist < 0 && spr[86+wi][14] < 0)) {
						return true;
					}
				}
			}
			return false;
		}

		private int setWeapon(int img, int dir, int x, int y, int xs, int ys)
		{
			// Claims the first enemy_wp slot whose column 1 is not 1, storing the start position
			// in columns 2/3 and 4/5 and driving sprite 80+i; returns 0 when none is free.
			for (int i = 0; i < enemy_wp.Length; i++) {
				if (enemy_wp[i][1] != 1) {
					enemy_wp[i][1] = 1;
					enemy_wp[i][0] = img; enemy_wp[i][6] = dir;
					enemy_wp[i][2] = enemy_wp[i][4] = x;
					enemy_wp[i][3] = enemy_wp[i][5] = y;
					spr[80+i][SPR_IDX_PLUS_X] = x; spr[80+i][12] = y;
					spr[80+i][14] = xs; spr[80+i][15] = ys;
					spr[80+i][0] = 1;
					return 1;
				}
			}
			return 0;
		}
	}	
}
