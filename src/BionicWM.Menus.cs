/*
 * Handles, once per frame, the input for the game's menu and text screens: title, options, help,
 * about, the more-games prompt, the yes/no question, the sound prompt, language choice, the
 * stage-clear summary and story dialogs. Each handler moves the game on only by rewriting
 * gameState and gameSubState, so the next frame runs whichever screen those now name. A screen
 * that opens another stores its own position in prevGameState and prevGameSubState, and sometimes
 * a further target in nextGameState; runQuestion, runDialog and runHelp use these to decide where
 * to go afterwards. Shared fields such as selectionIndex, selectionItems, the dialog* layout
 * values and the scratch counters i0 and i2 carry state between frames and handlers. Soft-key bits
 * are cleared from iKeyState once a handler has acted on them.
 */
using System;
using System.Windows.Forms;
namespace Bionic
{
	public partial class BionicWM:Form, PlayerListener
	{
		/// <summary>
		/// Works by sub-state. Sub-state 0 resets the intro and hands off to gameState 10.
		/// Sub-state 1 runs the intro counter up to 100. Sub-state 2 is the menu, where confirming
		/// starts, loads or opens another screen.
		/// </summary>
		private void  runTitle()
		{
			sbyte[] src;
			switch (gameSubState)
			{
				
				case 0: 
					gameState = 10;
					gameSubState = 0;
					titleIntro = true;
					introPercentage = 0;
					
					break;
				
				
				
				case 1: 
					if (titleIntro)
					{
						// The intro grows by 7 per call. From 0 it reaches 98 after 14 calls and
						// 105 on the 15th, which is clamped to 100 before the menu sub-state
						// starts.
						introPercentage += (short) 7;
						if (introPercentage >= 100)
						{
							
							introPercentage = (short) 100;
							gameSubState = 2;
							titleIntro = false;
						}
					}
					else
					{
						gameSubState = 2;
					}
					break;
				
				
				
				case 2: 
					if (isTrgPressed(Key_UP))
					{
						// The post-decrement compares the old value. From index 0 the selection
						// wraps to the last item; from 2 it simply becomes 1.
						if ((selectionIndex--) <= 0)
						{
							
							selectionIndex = (sbyte) (selectionItems.Length - 1);
						}
						
						this.stopAllSound();
						this.playSound(8);
					}
					
					if (isTrgPressed(Key_DOWN))
					{
						if ((selectionIndex++) >= selectionItems.Length - 1)
						{
							selectionIndex = (sbyte) 0;
						}
						
						this.stopAllSound();
						this.playSound(8);
					}
					
					if (isTrgPressed(Key_SEL) || isTrgPressed(Key_SOFT1))
					{
						// titleLastIndex keeps the index as shown on screen, before the shift
						// below.
						titleLastIndex = selectionIndex;
						// Without a save (load_game 0) the list has no continue entry, so any
						// choice after the first is moved up one to match the case numbers. For
						// example, shown index 1 runs case 2.
						if (load_game == 0 && selectionIndex > 0)
						{
							selectionIndex++;
						}
						
						switch (selectionIndex)
						{
							
							case 0: 
								player_rest = 3;
								player_exp = 0;
								player_next_exp = 0;
								
								weapon_id = 0;
								
								// This is a zero-filled buffer. It is the source for clearing the
								// first five entries of each of the four item_list rows and all 20
								// stage_flg bytes.
								src = new sbyte[20];
								
								Array.Copy(src, 0, item_list[0], 0, 5);
								Array.Copy(src, 0, item_list[1], 0, 5);
								Array.Copy(src, 0, item_list[2], 0, 5);
								Array.Copy(src, 0, item_list[3], 0, 5);
								
								
								item_list[0][0] = (sbyte) 1;
								item_list[2][0] = (sbyte) 1;
								Array.Copy(src, 0, stage_flg, 0, 20);
								
								// Column 6 of an event is its shown flag, which runDialog sets to
								// 1. A new game clears it on every event.
								for (i0 = 0; i0 < event_list.Length; i0++)
								{
									
									event_list[i0][6] = (short) 0;
								}
								
								
								area_no = 0;
								stage_no = 0;
								event_no = 0;
								
								
								gameState = 21;
								gameSubState = (sbyte) 0;
								break;
							
							
							
							case 1: 
								if (load_game == 1)
								{
									// The save layout is: byte 0 stage, bytes 1–2 experience, byte
									// 3 next-level experience, byte 4 lives. Bytes 5–24 hold four
									// 5-byte item rows and bytes 25–44 the stage flags. Bytes 45,
									// 46 and 47 hold the shown flags of events 15, 26 and 36.
									stage_no = save_data[0];
									
									player_exp = (short) spdByteToLong(save_data, 1, 2);
									player_next_exp = save_data[3];
									
									player_rest = save_data[4];
									
									weapon_id = 0;
									
									i2 = 5;
									
									for (i0 = 0; i0 < 4; i0++)
									{
										Array.Copy(save_data, i2, item_list[i0], 0, 5);
										
										i2 += 5;
									}
									
									Array.Copy(save_data, i2, stage_flg, 0, 20);
									
									i2 += 20;
									event_list[15][6] = save_data[i2++];
									event_list[26][6] = save_data[i2++];
									event_list[36][6] = save_data[i2++];
									
									
									
									area_no = 0;
									
									gameState = 3;
									gameSubState = (sbyte) 0;
								}
								break;
							
							
							
							case 2: 
								// Options open in sub-state 2, which runOptions builds as the
								// short list. Returning lands on title sub-state 1, which moves
								// straight on to the menu sub-state because the intro has
								// finished.
								prevGameState = gameState;
								prevGameSubState = (sbyte) 1;
								
								
								
								gameState = 12;
								gameSubState = (sbyte) 2;
								optionsLastIndex = (sbyte) 0;
								break;
							
							
							
							case 3: 
								gameState = 13;
								// runHelp returns to nextGameState when Soft2 is pressed, so help
								// comes back to gameState 1.
								nextGameState = (sbyte) 1;
								break;
							
							
							
							case 4: 
								gameState = 14;
								break;
							
							
							
							case 5: 
								// The question opens in sub-state 0. In runQuestion, the second
								// choice with prevGameState 1 or 12 and any sub-state other than 1
								// or 2 sets gameState to -1.
								prevGameState = gameState;
								prevGameSubState = gameSubState;
								
								
								gameState = 16;
								gameSubState = (sbyte) 0;
								
								questionTitle = text[153];
								questionStr = text[154];
								break;
						}
						
						
						
						// The index is reset so the screen switched to starts on its first item.
						selectionIndex = (sbyte) 0;
					}
					
					if (isTrgPressed(Key_SOFT2))
					{
						prevGameState = gameState;
						prevGameSubState = gameSubState;
						
						
						gameState = 16;
						gameSubState = (sbyte) 0;
						
						
						questionTitle = text[153];
						questionStr = text[154];
						
						playSound(8);
						iKeyState &= ~Key_SOFT2;
					}
					
					// Typing the cheat keys in order on the title turns the cheat on; any other key
					// starts the sequence again.
					if (lastPressedKey == cheatKeys[cheatIndex])
					{
						if (++cheatIndex == cheatKeys.Length)
						{
							cheat = true;
							cheatIndex = 0;
						}
					}
					else if (lastPressedKey != Canvas.KEY_NONE)
					{
						// A key equal to the first cheat key counts as a fresh start, so progress
						// becomes 1 rather than 0. Frames with no key press leave progress
						// unchanged.
						cheatIndex = (sbyte) (lastPressedKey == cheatKeys[0] ? 1 : 0);
					}
					
					if (isTrgPressed(Key_STAR) && this.cheat)
					{
						// With a save, shown index 3 is case 3. Without one, shown index 2 is
						// shifted to case 3. The cheat shortcut therefore needs the same menu
						// entry highlighted in both layouts.
						if (selectionIndex == (load_game == 1?3:2))
						{
							
							gameState = 22;
						}
					}
					break;
				}
			
			// Both soft-key bits are cleared at the end whatever the sub-state, so an unhandled
			// press is dropped after this frame.
			iKeyState &= ~Key_SOFT1;
			iKeyState &= ~Key_SOFT2;
		}
		
		/// <summary>
		/// Rebuilds the menu list on every call. Sub-state 2 is the short list used from the title;
		/// any other sub-state uses the longer list whose first entry resumes the earlier screen.
		/// </summary>
		private void  runOptions()
		{
			if (gameSubState == 2)
			{
				selectionItems = new string[]{text[139], text[138], text[147]};
			}
			else
			{
				// The last entry's text depends on whether the earlier screen was state 2 outside
				// the tutorial. A null string becomes empty.
				selectionItems = new string[]{text[159], text[139], text[138], ((prevGameState == 2 && ! tutorial)?text[162]:text[160]) ?? ""};
			}
			
			// The kept entries are gathered by copying into an array one slot longer each time.
			string[] items = new string[0];
			
			for (int i = 0; i < selectionItems.Length; i++)
			{
				string[] longer = new string[items.Length + 1];
				string suffix = "";
				
				// The sound entry sits at index 0 in the short list and index 1 in the long list.
				// It gets the text[142] suffix when option_data[1] is 0 and text[143] otherwise.
				if (i == 1 - (gameSubState == 2?1:0))
				{
					suffix = (option_data[1] == (sbyte) 0)?text[142]:(option_data[1] == (sbyte) 1)?text[143]:text[143];
				}
				
				// One source entry is dropped: index 1 in the short list and index 2 in the long
				// one. This leaves two items (sound, clear data) and three items (resume, sound,
				// quit) respectively.
				if (i != 2 - (gameSubState == 2?1:0))
				{
					Array.Copy(items, 0, longer, 0, items.Length);
					longer[longer.Length - 1] = selectionItems[i] + suffix;
					items = longer;
				}
			}
			selectionItems = items;
			
			if (isTrgPressed(Key_UP))
			{
				this.selectionIndex -= (sbyte) (1);
				if (this.selectionIndex < 0)
				{
					this.selectionIndex = (sbyte) (selectionItems.Length - 1);
				}
				playSound(8);
			}
			if (isTrgPressed(Key_DOWN))
			{
				this.selectionIndex += (sbyte) (1);
				if (this.selectionIndex >= selectionItems.Length)
				{
					this.selectionIndex = (sbyte) 0;
				}
				playSound(8);
			}
			
			if (isTrgPressed(Key_SEL) || isTrgPressed(Key_SOFT1))
			{
				if (gameSubState == 0)
				{
					switch (selectionIndex)
					{
						
						case 0: 
							// Resuming into state 2 restores sprites and restarts the area music.
							// Music is skipped when area_data[4] is -1, or in area 48 once event
							// 28 has been shown.
							if (prevGameState == 2)
							{
								this.saveSprite();
								
								if (area_data[4] != - 1)
								{
									if (area_no != 48 || event_list[28][6] == 0)
									{
										
										playBGM(area_data[4]);
									}
								}
							}
							
							
							gameState = prevGameState;
							gameSubState = prevGameSubState;
							
							
							if (this.gameState == 8)
							{
								
								this.playBGM(this.lastSound);
							}
							iKeyState &= ~Key_SOFT1;
							break;
						
						
						
						
						case 1: 
							// option_data[1] toggles between 0 and 1. Sound 7 plays when it lands
							// on 0, and the option bytes are stored through writeTimes under the
							// key option_data.
							option_data[1] = (sbyte) (option_data[1] + (sbyte) 1);
							if (option_data[1] > (sbyte) 1)
							{
								option_data[1] = (sbyte) 0;
							}
							if (option_data[1] == (sbyte) 0)
							{
								
								playSound(7);
							}
							writeTimes(option_data, "option_data");
							break;
						
						
						
						
						case 101: 
							option_data[0] = (sbyte) (option_data[0] + (sbyte) 1);
							if (option_data[0] > (sbyte) 1)
							{
								option_data[0] = (sbyte) 0;
							}
							if (option_data[0] == (sbyte) 0)
							{
								
								vibrate(100);
							}
							writeTimes(option_data, "option_data");
							break;
						
						
						
						
						case 2: 
							
							switch (prevGameState)
							{
								
								
								// Quitting from state 3 goes straight to gameState 1 without
								// asking.
								case 3: 
									gameState = 1;
									gameSubState = (sbyte) 0;
									break;
								
								
								
								case 2: 
									// The gameplay position is copied into next* before prev* is
									// overwritten with the options screen. This lets the question
									// screen return here on cancel while the dialog keeps the
									// gameplay target.
									nextGameState = prevGameState;
									nextGameSubState = prevGameSubState;
									
									prevGameState = gameState;
									prevGameSubState = gameSubState;
									
									
									gameState = 16;
									gameSubState = (sbyte) 1;
									
									
									questionTitle = "";
									
									
									if (tutorial)
									{
										// In the tutorial, the confirmation uses text[158] with an
										// empty title. Otherwise the quit text and title are used.
										questionStr = text[158];
									}
									else
									{
										
										questionStr = text[155];
										
										questionTitle = text[162];
									}
									break;
								
								
								
								
								default: 
									gameState = prevGameState;
									gameSubState = prevGameSubState;
									break;
								
							}
							break;
						
						
						
						
						case 3: 
							nextGameState = prevGameState;
							nextGameSubState = prevGameSubState;
							
							prevGameState = gameState;
							prevGameSubState = gameSubState;
							
							
							gameState = 16;
							gameSubState = (sbyte) 0;
							
							
							questionTitle = text[153];
							questionStr = text[154];
							break;
						}
				}
				else
				{
					switch (selectionIndex)
					{
						
						
						
						case 0: 
							option_data[1] = (sbyte) (option_data[1] + (sbyte) 1);
							if (option_data[1] > (sbyte) 1)
							{
								option_data[1] = (sbyte) 0;
							}
							if (option_data[1] == (sbyte) 0)
							{
								
								playSound(7);
							}
							writeTimes(option_data, "option_data");
							break;
						
						
						
						
						case 100: 
							option_data[0] = (sbyte) (option_data[0] + (sbyte) 1);
							if (option_data[0] > (sbyte) 1)
							{
								option_data[0] = (sbyte) 0;
							}
							if (option_data[0] == (sbyte) 0)
							{
								
								vibrate(100);
							}
							writeTimes(option_data, "option_data");
							break;
						
						
						
						
						case 1: 
							nextGameState = prevGameState;
							nextGameSubState = prevGameSubState;
							
							prevGameState = gameState;
							prevGameSubState = gameSubState;
							
							
							gameState = 16;
							gameSubState = (sbyte) 2;
							
							
							questionStr = text[156];
							questionTitle = text[147];
							break;
						
					}
				}
				
				// The confirmed index is kept in optionsLastIndex.
				optionsLastIndex = selectionIndex;
			}
			
			// Back from options mirrors the "resume" entry, but calls dispSprite instead of
			// saveSprite.
			if (isTrgPressed(Key_SOFT2))
			{
				if (prevGameState == 2)
				{
					this.dispSprite();
					
					if (area_data[4] != - 1)
					{
						if (area_no != 48 || event_list[28][6] == 0)
						{
							
							playBGM(area_data[4]);
						}
					}
				}
				
				
				gameState = prevGameState;
				gameSubState = prevGameSubState;
				
				
				if (this.gameState == 8)
				{
					
					this.playBGM(this.lastSound);
				}
				iKeyState &= ~Key_SOFT2;
			}
		}
		
		/// <summary>
		/// Builds and measures the help text only while dialogStr is empty, then pages through it
		/// on later calls.
		/// </summary>
		private void  runHelp()
		{
			if (dialogStr.Equals(""))
			{
				// The soft-key band is 36% of the soft-key image height. For example, 50 px gives
				// 18.
				int softKeyHeight = softKeyImages[0].Height * 36 / 100;
				dialogStr = readTaggedString("HOW TO PLAY:$$Use the directional keys ( " + '✃' 
					+ " ) to navigate through the stages. But be careful, you will have to overcome tough obstacles when in enemy territory. You must use the tools you have been given to successfully complete each level.$$You can use your gun to shoot at enemies using " 
					+ '✂' + " and move from platform to platform using your grappling hook. To fire your grapple diagonally, and to hook onto platforms, press " 
					+ '✁' + ". You can also shoot your grapple straight up, " + '✀' 
					+ ", crouch and shoot your grapple, " + '⛿' + ", and shoot your grapple straight forward, " +
					'⛾' + ". Shooting your grapple straight forward will allow you hook onto walls in front of you and will also damage enemies.$$As you progress through the game you will collect different weapons and other special items. You can toggle through and select these items by pressing " 
					+ '⛽' + ".$$The Left soft key confirms your selection in the menu and grapples in game. The Right soft key function as back in the menu and bring up the menu in the game.");
				
				dialogTextWidth = (short)(scr_width - 6);
				// Height removes the soft-key band, the text bar and 25 px of fixed margins. For
				// example, with a 320 px screen, an 18 px band and a 30 px bar, 320 − (18 + 30 +
				// 25) = 247.
				dialogHeight = (short)(scr_height - (softKeyHeight + textBar.Height + (9 + 2) + 10 + 4));
				
				// Lines per page divide the height by the font height plus 2 px spacing. For
				// example, 247 / (14 + 2) = 15.
				dialogMaxLines = (sbyte) (dialogHeight / (gameFont.getHeight(FONT_MENU_FONT) + 2));
				
				
				string[] splitChat = gameFont.splitString(dialogStr, dialogTextWidth, FONT_MENU_FONT);
				
				
				dialogTotalLines = (sbyte) splitChat.Length;
				
				
				dialogScrollIndex = (sbyte) 0;
			}
			
			// Paging down is allowed only while the index is below total minus page size. With 40
			// lines and 15 per page, the steps of 14 give 0, 14, 28, and the index stops at 28.
			if (isTrgPressed(Key_DOWN) && dialogTotalLines > dialogMaxLines && dialogScrollIndex < (dialogTotalLines - dialogMaxLines))
			{
				
				
				
				// Paging moves by one page less one line, so the last line of the previous page
				// stays visible; a one-line page moves by one.
				dialogScrollIndex += (sbyte) (dialogMaxLines == 1 ? 1 : dialogMaxLines - 1);
			}
			
			if (isTrgPressed(Key_UP) && dialogTotalLines > dialogMaxLines)
			{
				
				if (dialogScrollIndex > 0)
				{
					
					dialogScrollIndex -= (sbyte) (dialogMaxLines == 1 ? 1 : dialogMaxLines - 1);
				}
				
				// Paging up can overshoot below zero, so the index is clamped to the top.
				if (dialogScrollIndex < 0)
				{
					
					dialogScrollIndex = (sbyte) 0;
				}
			}
			
			if (isTrgPressed(Key_SOFT2))
			{
				
				gameState = nextGameState;
				iKeyState &= ~Key_SOFT2;
			}
		}
		
		/// <summary>
		/// Rebuilds the about text and its layout on every call from the application's name and
		/// version properties and three text entries.
		/// </summary>
		private void  runAbout()
		{
			aboutStr = getAppProperty("MIDlet-Name") + "\n\n" + text[181] + getAppProperty("MIDlet-Version") + "\n\n" 
				+ text[182] + "\n\n" + text[183];
			
			string[] splitAbout = gameFont.splitString(aboutStr, scr_width, FONT_MENU_FONT);
			int softKeyHeight = softKeyImages[0].Height * 36 / 100;
			// The height removes the text bar, the soft-key band and 58 px of fixed margins.
			aboutTextHeight = scr_height - (textBar.Height + (2 * 20) + softKeyHeight + 10 + 8);
			// One more line is counted than splitString returns.
			aboutTotalLines = (sbyte) (splitAbout.Length + 1);
			aboutMaxLines = (sbyte) (aboutTextHeight / (gameFont.getHeight(FONT_MENU_FONT) + 2));
			
			if (isTrgPressed(Key_DOWN))
			{
				
				if (aboutTotalLines > aboutMaxLines && aboutScrollIndex < (aboutTotalLines - aboutMaxLines))
				{
					
					aboutScrollIndex += (sbyte) (aboutMaxLines - 1);
				}
			}
			
			if (isTrgPressed(Key_UP))
			{
				
				if (aboutTotalLines > aboutMaxLines)
				{
					
					if (aboutScrollIndex > 0)
					{
						
						aboutScrollIndex -= (sbyte) (aboutMaxLines - 1);
					}
					
					if (aboutScrollIndex < 0)
					{
						
						aboutScrollIndex = (sbyte) 0;
					}
				}
			}
			
			if (isTrgPressed(Key_SOFT2))
			{
				
				
				gameState = 1;
				iKeyState &= ~Key_SOFT2;
			}
		}
		
		private void  runGetMoreGames()
		{
			switch (gameSubState)
			{
				
				
				
				// Opens the question with its return set to this screen's sub-state 1. Cancelling
				// comes back there and goes to gameState 1; confirming is handled in runQuestion's
				// case 15.
				case 0: 
					gameState = 16;
					prevGameState = 15;
					prevGameSubState = (sbyte) 1;
					
					
					questionTitle = text[133];
					questionStr = text[133];
					break;
				
				
				
				case 1: 
					gameState = 1;
					break;
				}
		}
		
		/// <summary>
		/// Soft2 returns to gameState 1 at sub-state 2, the title menu sub-state, skipping the
		/// intro.
		/// </summary>
		private void  runGMGError()
		{
			if (isTrgPressed(Key_SOFT2))
			{
				
				gameState = 1;
				gameSubState = 2;
				iKeyState &= ~Key_SOFT2;
			}
		}
		
		/// <summary>
		/// Two choices: index 0 returns to the calling screen, and index 1 acts according to
		/// prevGameState. prevGameState is set to 16 on return so the caller can tell it came from
		/// here.
		/// </summary>
		private void  runQuestion()
		{
			if (isTrgPressed(Key_UP))
			{
				if ((selectionIndex--) <= 0)
				{
					selectionIndex = (sbyte) (selectionItems.Length - 1);
				}
				playSound(8);
			}
			
			if (isTrgPressed(Key_DOWN))
			{
				if ((selectionIndex++) >= selectionItems.Length - 1)
				{
					selectionIndex = (sbyte) 0;
				}
				playSound(8);
			}
			
			if (isTrgPressed(Key_SEL) || isTrgPressed(Key_SOFT1))
			{
				switch (selectionIndex)
				{
					
					
					
					
					case 0: 
						gameState = prevGameState;
						gameSubState = prevGameSubState;
						prevGameState = 16;
						break;
					
					
					
					case 1: 
						switch (prevGameState)
						{
							
							case 1: 
							case 12: 
								
								// gameSubState here is the question's own sub-state, set by the
								// screen that opened it. Sub-state 1 restarts or quits, sub-state
								// 2 clears the save and returns to the title, and anything else
								// sets gameState to -1.
								if (gameSubState == 1)
								{
									
									if (tutorial)
									{
										
										gameState = 1;
										gameSubState = (sbyte) 0;
										titleLastIndex = (sbyte) 0;
									}
									else
									{
										
										
										gameState = 3;
										gameSubState = (sbyte) 0;
									}
								}
								else if (gameSubState == 2)
								{
									clearSavedData();
									
									gameState = 1;
									gameSubState = (sbyte) 0;
									 titleLastIndex = (sbyte) 0;
								}
								else
								{
									gameState = - 1;
								}
								break;
							
							
							case 15: 
								// A successful gmgRunGetMoreGames returns to gameState 1; a
								// failure goes to gameState 17, whose Soft2 handler in runGMGError
								// returns to the title menu.
								bool result = gmgRunGetMoreGames(getMoreGamesURL);
								if (result)
								{
									gameState = 1;
								}
								else
								{
									gameState = 17;
								}
								break;
							
							
							
							case 19: 
								resetKeys();
								// prevGameState is set to the question's own state before
								// switching to 19.
								prevGameState = gameState;
								gameState = 19;
								break;
							}
						break;
					
					}
				
				iKeyState &= ~Key_SOFT1;
			}
			
			// Soft2 behaves like choosing index 0.
			if (isTrgPressed(Key_SOFT2))
			{
				gameState = prevGameState;
				gameSubState = prevGameSubState;
				prevGameState = 16;
				iKeyState &= ~Key_SOFT2;
			}
		}
		
		/// <summary>
		/// Unlike the other menus, moving here plays no sound.
		/// </summary>
		private void  runSoundPrompt()
		{
			if (isTrgPressed(Key_UP))
			{
				if ((selectionIndex--) <= 0)
				{
					selectionIndex = (sbyte) (selectionItems.Length - 1);
				}
			}
			
			if (isTrgPressed(Key_DOWN))
			{
				if ((selectionIndex++) >= selectionItems.Length - 1)
				{
					selectionIndex = (sbyte) 0;
				}
			}
			
			if (isTrgPressed(Key_SEL) || isTrgPressed(Key_SOFT1))
			{
				switch (selectionIndex)
				{
					
					
					
					
					case 0: 
						// Choice 0 stores 1 and choice 1 stores 0 in option_data[1]. Both save the
						// options and go to gameState 10, sub-state 0.
						option_data[1] = (sbyte) 1;
						writeTimes(option_data, "option_data");
						gameState = 10;
						gameSubState = (sbyte) 0;
						break;
					
					
					
					case 1: 
						option_data[1] = (sbyte) 0;
						writeTimes(option_data, "option_data");
						gameState = 10;
						gameSubState = (sbyte) 0;
						break;
					}
			}
			
			if (isTrgPressed(Key_SOFT2))
			{
				// Soft2 here sets gameState -1.
				gameState = - 1;
			}
		}
		
		/// <summary>
		/// prevGameState 0 marks the first-run path. Moving there updates the soft-key labels
		/// instead of playing a sound, and Back sets gameState -1 instead of returning to options.
		/// </summary>
		private void  runLanguages()
		{
			if (isTrgPressed(Key_UP))
			{
				// Five languages, indices 0–4, with wraparound in both directions.
				if ((this.languageSelected--) <= 0)
				{
					this.languageSelected = (sbyte) (5 - 1);
				}
				if (prevGameState == 0)
				{
					setSoftLabel(2, 3);
				}
				if (prevGameState != 0)
				{
					playSound(8);
				}
				// runCounter restarts whenever the highlighted language changes.
				this.runCounter = 0;
			}
			if (isTrgPressed(Key_DOWN))
			{
				if ((this.languageSelected++) >= 4)
				{
					this.languageSelected = (sbyte) 0;
				}
				if (prevGameState == 0)
				{
					setSoftLabel(2, 3);
				}
				if (prevGameState != 0)
				{
					playSound(8);
				}
				this.runCounter = 0;
			}
			
			
			if (isTrgPressed(Key_SEL) || isTrgPressed(Key_SOFT1))
			{
				
				
				
				
				this.language = this.languageSelected;
				
				
				// Changing language reloads all 188 menu strings from all.txt and the boot strings
				// into fresh arrays. The choice is then stored in option_data[4] and saved.
				this.text = new string[188];
				
				loadText(this.text, "all.txt", 1, 188);
				
				loadText(this.bootText, "boot.txt", BootConstants.LOCALE_COUNT, BootConstants.ITEM_COUNT);
				
				
				this.option_data[4] = this.languageSelected;
				
				this.writeTimes(this.option_data, "option_data");
				
				if (this.prevGameState == 0)
				{
					this.questionTitle = this.text[139];
					// This drops the last two characters of text[139]; for example, 9 characters
					// keep 7. The string must have at least two characters, or Substring throws
					// ArgumentOutOfRangeException.
					this.questionTitle = this.questionTitle.Substring(0, (this.questionTitle.Length - 2) - 0);
					this.questionStr = this.text[170];
					this.gameState = 23;
					this.prevGameState = 0;
				}
				else
				{
					this.gameState = 12;
				}
				iKeyState &= ~Key_SOFT1;
			}
			
			
			
			
			
			if (isTrgPressed(Key_SOFT2))
			{
				if (this.prevGameState == 0)
				{
					
					
					this.gameState = - 1;
				}
				else
				{
					
					this.gameState = 12;
				}
			}
		}
		
		/// <summary>
		/// Sub-state 0 resets the dialog fields and starts music 4. Sub-state 1 builds the summary
		/// and grants rewards, sub-state 2 runs the percentage animation, and sub-state 3 pages the
		/// text until confirm records the clear and saves.
		/// </summary>
		private void  runStageClear()
		{
			string sNo;
			switch (gameSubState)
			{
				
				
				
				case 0: 
					dialogStr = "";
					
					dialogMaxLines = (sbyte) 0;
					dialogTotalLines = (sbyte) 0;
					dialogScrollIndex = (sbyte) 0;
					
					dialogTextWidth = (short) 0;
					dialogHeight = (short) 0;
					
					dialogNext = false;
					
					
					stageClearPercentage = (short) 0;
					
					
					gameSubState = (sbyte) 1;
					
					
					playBGM(4);
					break;
				
				
				
				case 1: 
					// Stage numbers are padded to two digits; for example, 7 prints as 07.
					sNo = stage_no < 10?"0":"";
					
					
					dialogStr = dialogStr + text[148] + " " + sNo + stage_no + " " 
						+ text[149] + "\n\n" + text[150] + ": EXP + 10";
					
					
					string[] itemName = new string[]{text[171], text[172], text[173], text[174], text[179], text[176], text[177], text[178], text[179], text[179], text[175], text[179]};
					
					
					// clear_item holds three entries per stage: a marker, then the item_list row
					// and column to set. Stage 4 uses entries 12, 13 and 14, and is skipped when
					// entry 12 is -1.
					i0 = stage_no * 3;
					
					
					// Bit 0 of stage_flg marks a stage already cleared (set below), so the item is
					// granted only on the first clear. The 10 experience is added every time.
					if ((stage_flg[stage_no] & 0x01) == 0)
					{
						
						
						if (clear_item[i0] != - 1)
						{
							
							
							// itemName is indexed by stage_no − 1. A granted reward therefore
							// needs stage_no between 1 and 12.
							dialogStr = dialogStr + "\n\n" + text[165] + " " + itemName[stage_no - 1];
							
							
							item_list[clear_item[i0 + 1]][clear_item[i0 + 2]] = (sbyte) 1;
						}
					}
					
					
					player_exp += 10;
					if (player_exp > 300)
					{
						
						// Experience is capped at 300.
						player_exp = 300;
					}
					
					
					
					// The box width is 66% of the screen minus 8, and the height is derived from
					// that width. For example, 240 px gives 150 wide and 150 − 19 = 131 high.
					dialogTextWidth = (short) ((scr_width * 66 / 100) - 8);
					dialogHeight = (short) ((dialogTextWidth - 2) - 5 - 2 - 10);
					
					dialogMaxLines = (sbyte) (dialogHeight / (gameFont.getHeight(FONT_MENU_FONT) + 2));
					
					
					string[] splitChat = gameFont.splitString(dialogStr, dialogTextWidth, FONT_MENU_FONT);
					
					
					dialogTotalLines = (sbyte) splitChat.Length;
					
					
					
					gameSubState = (sbyte) 2;
					break;
				
				
				
				case 2: 
					// This grows by 5 per call, so it takes 20 calls to reach 100.
					stageClearPercentage += (short) 5;
					
					if (stageClearPercentage >= 100)
					{
						
						gameSubState = (sbyte) (3);
						return ;
					}
					break;
				
				
				
				case 3: 
					if (isTrgPressed(Key_SEL) || isTrgPressed(key_fire) || isTrgPressed(Key_SOFT1))
					{
						// Confirm leaves once all text fits on one page or the last page has been
						// reached; otherwise it pages on by one page less one line.
						if (dialogNext || dialogMaxLines >= dialogTotalLines)
						{
							// The first time stage 9 is cleared, event 15 plays as a dialog before
							// returning to state 3.
							if (stage_no == 9 && event_list[15][6] == 0)
							{
								event_no = 15;
								gameState = 4;
								gameSubState = (sbyte) 10;
								prevGameState = 3;
								prevGameSubState = (sbyte) 0;
							}
							else
							{
								gameState = 3;
								gameSubState = (sbyte) 0;
							}
							
							// The cleared bit is set before saveGame is called, so the save made
							// here includes it.
							stage_flg[stage_no] = (sbyte) (stage_flg[stage_no] | 1);
							
							
							stopAllSound();
							
							saveGame();
							
							dialogNext = false;
						}
						else
						{
							dialogScrollIndex += (sbyte) (dialogMaxLines == 1 ? 1 : dialogMaxLines - 1);
							
							if (dialogScrollIndex >= dialogTotalLines - dialogMaxLines)
							{
								dialogNext = true;
							}
						}
						iKeyState &= ~Key_SOFT1;
					}
					break;
				}
		}
		
		/// <summary>
		/// Sub-state 0 saves the sprites and resets the dialog state. Sub-state 1 assembles the
		/// text for event_no, and sub-state 2 shows it with its portrait and follows chained events
		/// before returning.
		/// </summary>
		private void  runDialog()
		{
			switch (gameSubState)
			{
				
				
				case 0: 
					saveSprite();
					
					dialogStr = "";
					
					dialogMaxLines = (sbyte) 0;
					dialogTotalLines = (sbyte) 0;
					dialogScrollIndex = (sbyte) 0;
					
					dialogTextWidth = (short) 0;
					dialogHeight = (short) 0;
					
					dialogNext = false;
					dialogImage = null;
					lastDialogImageId = -1;
					kiltDie = false;
					gameSubState = (sbyte) 1;
					break;
				
				
				case 1: 
					// Event 60 first blinks sprite 49, switching every 3 runCounter ticks until
					// runCounter reaches 22. runCounter is reset here but not advanced by this
					// method.
					if (event_no == 60 && ! kiltDie)
					{
						kiltDie = true;
						runCounter = 0;
					}
					
					if (kiltDie)
					{
						if (runCounter < 22)
						{
							if ((runCounter % 6) < 3)
							{
								spr[49][0] = 0;
							}
							else
							{
								spr[49][0] = 1;
							}
							break;
						}
						kiltDie = false;
					}
					
					
					i1 = event_list[event_no][1];
					
					
					dialogStr = "";
					dialogScrollIndex = 0;
					
					// Joins column 1's count of consecutive strings starting after column 0's
					// offset. For example, offset 20 and count 3 give text[21], text[22] and
					// text[23].
					for (i0 = 0; i0 < i1; i0++)
					{
						dialogStr = dialogStr + text[1 + event_list[event_no][0] + i0] + " ";
					}
					
					// Tag parsing applies only in the tutorial or to text blocks starting at
					// offsets 20, 52 or 59.
					if (tutorial || event_list[event_no][0] == 20 ||
						event_list[event_no][0] == 52 || 
						event_list[event_no][0] == 59)
					{
						dialogStr = readTaggedString(dialogStr);
					}
					
					
					if (event_no == 60)
					{
						spr[49][0] = 0;
					}
					// i0 now counts the strings already confirmed, and sub-state 2 reads it across
					// frames.
					i0 = 0;
					gameSubState = (sbyte) 2;
					break;
				
				
				
				case 2: 
					if (event_no == 27)
					{
						weapon_id = 2;
					}
					
					// Once the block is confirmed, a nonzero column 4 is added to event_no to
					// chain to another event. For example, 26 with offset 1 becomes 27, and the
					// text is rebuilt without re-running sub-state 0.
					if (event_list[event_no][1] <= i0)
					{
						if (event_list[event_no][4] != 0)
						{
							event_no += event_list[event_no][4];
							gameSubState = (sbyte) 1;
							return ;
						}
						offSprite();
						dispSprite();
						
						
						// nextGameState of -1 means there is no forward target, so the dialog
						// returns to the saved previous state.
						if (nextGameState != - 1)
						{
							gameState = nextGameState;
							gameSubState = nextGameSubState;
						}
						else
						{
							gameState = prevGameState;
							gameSubState = prevGameSubState;
						}
						
						
						setSoftLabel(2, 7);
						setSoftLabel(1, 4);
						spr[112][0] = 0;
					}
					else
					{
						if (event_list[event_no][2] != - 1)
						{
							
							// Ids -2 and -3 use the preloaded extra images. Other ids load
							// "<id>.png" only when the id differs from the last one shown or no
							// image is held.
							if (event_list[event_no][2] == - 2)
							{
								lastDialogImageId = - 2;
								dialogImage = image_extra[0];
							}
							else if (event_list[event_no][2] == - 3)
							{
								lastDialogImageId = - 3;
								dialogImage = image_extra[1];
							}
							else if (dialogImage == null || event_list[event_no][2] != lastDialogImageId)
							{
								dialogImage = null;
								try
								{
									dialogImage = createImageFromResource(event_list[event_no][2] + ".png");
									
									lastDialogImageId = event_list[event_no][2];
								}
								catch (Exception e)
								{
									// On failure dialogImage stays null and lastDialogImageId is
									// unchanged, so the load is tried again on the next frame.
									print("Failed to load dialog image: " + e);
								}
							}
						}
						else
						{
							spr[112][0] = 0;
							dialogImage = null;
							lastDialogImageId = -1;
						}
						
						event_list[event_no][6] = 1;
						
						// The text box is as tall as the portrait plus 2. Its width leaves room
						// for the portrait except for event 30, which uses the full width minus
						// 10.
						dialogHeight = (short) (imageHeight + 2);
						
						if (event_no == 30)
						{
							dialogTextWidth = (short) ((scr_width) - 10);
						}
						else
						{
							dialogTextWidth = (short) ((scr_width) - 10 - imageWidth);
						}
						
						string[] splitChat = gameFont.splitString(dialogStr, dialogTextWidth, FONT_MENU_FONT);
						
						// The page size removes 8 px of padding before dividing by the line height
						// plus 2.
						dialogMaxLines = (sbyte) ((dialogHeight - 4 - 4) / (gameFont.getHeight(FONT_MENU_FONT) + 2));
						
						dialogTotalLines = (sbyte) splitChat.Length;
						
						
						if (isTrgPressed(key_fire) || isTrgPressed(key_down) || isTrgPressed(Key_SEL))
						{
							if (dialogNext || dialogMaxLines >= dialogTotalLines)
							{
								i0 += event_list[event_no][1];
								gameSubState = (sbyte) 2;
								dialogNext = false;
							}
							else
							{
								// Unlike help and stage clear, paging here moves a full page. With
								// 10 lines and 4 per page the index goes 0, 4, 8; at 8 the text
								// counts as finished.
								dialogScrollIndex += (sbyte) (dialogMaxLines);
								
								if (dialogScrollIndex >= dialogTotalLines - dialogMaxLines)
								{
									dialogNext = true;
								}
							}
						}
					}
					break;
				
				}
		}
	}
}
