/*
 * Drives the game's frame cycle on a Windows Forms form. Each call to run first completes one-time
 * setup if it is still pending, then reads input and dispatches on the integer gameState to that
 * state's handler. It then clears the one-frame touch fields, and when gameState has changed it
 * builds that state's menu entries and soft-key labels instead of repainting. paint dispatches on
 * the same gameState to a draw routine, then overlays the soft keys and the touch ripple. Because
 * paint empties the touch-box arrays before drawing, hit areas exist only for what the current
 * frame drew. Setup fixes the screen-derived layout values, such as the landscape flag and the
 * centring offset XO, that the draw routines read.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace Bionic
{
	public partial class BionicWM : Form, PlayerListener
	{
	    /// <summary>
	    /// Draws a white filled circle centred on touchPosX/touchPosY that grows over the first few
	    /// paints after touchDrawCounter is reset elsewhere, then disappears.
	    /// </summary>
	    private void drawSparkle(CCGraphics g)
		{
	        // player "sparkle" or ripple effect
	        touchDrawCounter++;
	        // Capping at 30 keeps the counter from growing without bound while no touch occurs;
	        // every value from 4 upward already draws nothing.
	        if (touchDrawCounter > 30) {
	            touchDrawCounter = 30;
	        }
	        
	        const int rate = 1;
	        int size;
	        // The counter is incremented before this test, so a reset to 0 first draws at 1
	        // (radius 4), then 2 (radius 6), then 3 (radius 8), then 4 or more (none). Radius 2
	        // appears only if the counter started negative.
	        if (touchDrawCounter < 1 *rate) {
	            size = 2;
	        } else if (touchDrawCounter < 2*rate) {
	            size = 4;
	        } else if (touchDrawCounter < 3*rate) {
	            size = 6;
	        } else if (touchDrawCounter < 4*rate) {
	            size = 8;
	        } else {
	            size = -1;
	        }
	        
	        if (size != -1) {
	            g.setColor(255,255,255);
	            // The bounding box is size*2 square with its corner at the touch point minus size,
	            // so the circle is centred on the touch; for example size 6 at (100,50) fills
	            // 12×12 from (94,44).
	            g.fillArc(touchPosX-size, touchPosY-size, size*2, size*2, 0, 360);
	        }
	    }
	    
	    /// <summary>
	    /// Called at the start of every normal paint, so each slot starts empty (location -1, size
	    /// 0) and only the routines that draw this frame re-register their hit areas.
	    /// </summary>
	    private void resetTouchBoxes()
		{
		    for (int i = 0; i < MAX_NUM_TOUCH; i++) {
		        touchBoxLocX[i] = -1;
		        touchBoxLocY[i] = -1;
		        touchBoxSizeX[i] = 0;
		        touchBoxSizeY[i] = 0;
		    }
		    touchBoxNum = 0;
		    touchScroll = false;
		}
	    
	    /// <summary>
	    /// Reads the primary screen, not the form, and run compares these values with
	    /// scr_width/scr_height every frame to decide whether to call sizeChanged.
	    /// </summary>
	    private int getWidth()
		{
			return Screen.PrimaryScreen.Bounds.Width;
		}
		
		private int getHeight()
		{
			return Screen.PrimaryScreen.Bounds.Height;
		}
		
		/// <summary>
		/// checkMemory runs before the forced collection, so it sees memory as it was before
		/// collecting.
		/// </summary>
		private void CollectGarbage()
		{
		    checkMemory();
		    GC.Collect();
		}
		
		/// <summary>
		/// Answers a few fixed property keys from the running assembly or constant text; any other
		/// key yields a text built from the key, never null.
		/// </summary>
		private static String getAppProperty(String property)
		{
			switch (property) {
			case "MIDlet-Version":
			    Version v;
			    v = Assembly.GetExecutingAssembly().GetName().Version;
			    return v.Major+"."+v.Minor+"."+v.Build;
			case "MIDlet-Name":
			    return Assembly.GetExecutingAssembly().GetName().Name.ToString();
			case "FENNEFEN-GMG-URL":
                return "http://moregames.example/bio_gmg.wml";
			}
			return "TODO: getAppProperty: "+property;
		}
		
		/// <summary>
		/// One-time setup reached from run while sbInitSystem is true. It fixes screen layout
		/// values, loads fonts, images and text, allocates the game tables, and restores or creates
		/// the stored timestamp.
		/// </summary>
		private void initSystem() {
		    scr_width = this.getWidth();
		    scr_height = this.getHeight();
		    // A square screen counts as landscape.
		    if (scr_height <= scr_width) {
		        bLandscapeMode = true;
		    } else {
		        bLandscapeMode = false;
		    }
		    
		    checkMemory();

            bQwerty = false;
            // Landscape forces the qwerty flag on and touch off. Portrait clears qwerty but leaves
            // bAllowToTouch as it was.
            if (bLandscapeMode)
            {
                bQwerty = true;
                bAllowToTouch = false;
            }
            else
            {
                bQwerty = false;
            }
		
		    NA = 240;
		    // XO centres a 240-pixel-wide play area; a 320-wide screen gives (320-240)/2 = 40, and
		    // a screen narrower than 240 gives a negative offset.
		    XO = (scr_width - NA) / 2;
		    
		    // setup font
		    gameFont = new FennefenFont(TOTAL_NUM_FONTS);
		    
		    sbyte spaceWidth = 7;
		    sbyte fontHeight = 11;
		    sbyte charSpacing = 1;
		    // The menu font uses spacing 1, space width 7 and height 11, and the title font uses
		    // spacing -1, space width 7, height 16 and row width 120. The two trailing arguments
		    // differ per font (56,1 versus 120,0).
		    gameFont.addFont(FONT_MENU_FONT, RESOURCE_PREFIX + PROJECT_PREFIX + "Font.fontlib", charSpacing, spaceWidth, fontHeight, 56, 1);
		    
		    spaceWidth = 7;
		    fontHeight = 16;
		    sbyte rowWidth = 120;
		    charSpacing = -1;
		    gameFont.addFont(FONT_TITLE_FONT, RESOURCE_PREFIX + PROJECT_PREFIX + "Font.BCTitleFont", charSpacing, spaceWidth, fontHeight, rowWidth, 0);
		    
		    this.sizeChanged(this.getWidth(), this.getHeight());
		    
		    offscr_img = CCImage.createImage(255, 225);
		    gt = offscr_img.GraphicsObject;
		    trans = (short) ((scr_height - offscr_img.Height) / 2);
		    // Only this second assignment takes effect. With scr_height 320 and the 225-high
		    // buffer it gives (160 - 112) / 2 = 24.
		    trans = (short) ((scr_height / 2 - offscr_img.Height / 2) / 2);
		    
		    rev_img = CCImage.createImage(240, 30);
		    gr = rev_img.GraphicsObject;
		    
		    image_data = new CCImage[160];

		    // Tables that the game fills in as it runs; the save stays blank until one is read.
		    spr = Utilities.create2DJaggedIntegerArray(136, 20);
		    spr_disp = new int[136];
		    item_list = Utilities.create2DJaggedSByteArray(4, 5);
		    stage_flg = new sbyte[20];
		    exp_tbl = new short[9];
		    core_bullet_rand_posi = new short[18];
		    enemy_script = new int[84][];
		    weapon_stat = Utilities.create2DJaggedIntegerArray(5, 8);
		    enemy_wp = Utilities.create2DJaggedIntegerArray(6, 7);
		    enemy_work = Utilities.create2DJaggedIntegerArray(60, 4);
		    m_iReg = new int[256];
		    m_sAdr = new int[64];
		    m_sDat = new int[64];
		    map_img_bank = new int[4];
		    map_pal_bank = new int[4];
		    map_img_w = new int[4];
		    core_break = new int[2];
		    save_data = new sbyte[65];

		    initSound();
		    
		    rand = new Random();
		    
		    initSprite();
		    // State 0 makes the next pass through run call runInitGame.
		    gameState = 0;
		    
		    // load text
		    loadLanguages();
		    bootText = new string[BootConstants.ITEM_COUNT];
		    loadText(bootText, "boot.txt", BootConstants.LOCALE_COUNT, BootConstants.ITEM_COUNT);
		    warningString = new string[1];
		    for (int i = 0; i < warningString.Length; i++) {
		        // The single warning entry is copied from bootText slot 13, so boot.txt must hold
		        // at least 14 entries for paint's invalid-screen message.
		        warningString[i] = bootText[13+i];
		    }
		    
		    getMoreGamesURL = gmgGetURL();
		    gmgDisplay = gmgBrowserDisplay();
		    
		    // All these loads share one try block, so the first failing resource logs once and
		    // every image after it in this block stays unassigned.
		    try {
		        softKeyImages = new CCImage[9];
		        for (int i = 0; i < softKeyImages.Length; i++) {
		            softKeyImages[i] = createImageFromResource("SK_"+i+".png");
		        }
		        textBar = createImageFromResource("text_bar.png");
		        menuGradient = createImageFromResource("gradient.png");
		        menuImage = createImageFromResource("pauseBottom.png");
		        commBottom = createImageFromResource("bottom_computers.png");
		        monitorGradient = createImageFromResource("m_gradient.png");
		        monTileTop = createImageFromResource("tileTOP.png");
		        // The bottom, right and other corner tiles are produced from the loaded top, left
		        // and upper-left images with a transform argument instead of being loaded
		        // separately.
		        monTileBottom = CCImage.createImage(monTileTop, 0, 0, monTileTop.Width, monTileTop.Height, 3);
		        monTileLeft = createImageFromResource("tileLEFT.png");
		        monTileRight = CCImage.createImage(monTileLeft, 0, 0, monTileLeft.Width, monTileLeft.Height, 2);
		        monTileTopLeft = createImageFromResource("TileUpperLeft.png");
		        monTileTopRight = CCImage.createImage(monTileTopLeft, 0, 0, monTileTopLeft.Width, monTileTopLeft.Height, 2);
		        monTileBottomLeft = CCImage.createImage(monTileTopLeft, 0, 0, monTileTopLeft.Width, monTileTopLeft.Height, 1);
		        monTileBottomRight = CCImage.createImage(monTileTopLeft, 0, 0, monTileTopLeft.Width, monTileTopLeft.Height, 3);

		        // This image is loaded only to record its size in imageWidth/imageHeight; the
		        // reference is dropped straight away.
		        CCImage tmp86 = createImageFromResource("86.png");
		        imageHeight = (short) tmp86.Height;
		        imageWidth = (short) tmp86.Width;
		        tmp86 = null;
		        
		        gunIcons[0] = createImageFromResource("touch.SK_Gun.png");
		        gunIcons[1] = createImageFromResource("touch.SK_Gun2.png");
		        grappleVerticalIcons[0] = createImageFromResource("touch.SK_Vertical_Grapple.png");
		        grappleVerticalIcons[1] = createImageFromResource("touch.SK_Vertical_Closed.png");
		    } catch (Exception e) {
		        print("Failed to load key images: "+e);
		    }
		    
		    // load level icon positions
		    levelIconPos = loadShortData("level_icon_postion.dat", 2);
		    for (int i = 0; i < levelIconPos.Length; i++) {
		        for (int j = 0; j < levelIconPos[i].Length; j++) {
		            // Every loaded coordinate is shifted by +127 before use.
		            levelIconPos[i][j] += 127;
		        }
		    }
		    
		    int bloomPercent = 100;
		    for (int i = 0; i < levelIconPos.Length; i++) {
		        for (int j = 0; j < levelIconPos[i].Length; j++) {
		            // Each value is scaled by bloomPercent percent; at 100 the coordinates stay as
		            // shifted above.
		            levelIconPos[i][j] = (short) (levelIconPos[i][j]*bloomPercent/100);
		        }
		    }
		    
		    reverseList = loadReverseList();
		    // Cleared only here, so an exception thrown earlier in initSystem leaves the flag set
		    // and the next run call repeats the whole setup.
		    sbInitSystem = false;
		    
		    // If no 13-byte timestamp record exists, the current Environment.TickCount is stored
		    // as the first one; otherwise the stored value is read back.
		    lasttimestampbyte = this.readTimes(13, "lasttimestamp_data");
		    if (lasttimestampbyte == null)
		    {
		    	this.lasttimestamp = Environment.TickCount;
		    	saveLTS();
		    }
		    else
		    {
		    	getLastTimeStamp();
		    }
		    versionNum = "v"+getAppProperty("MIDlet-Version");
		}
		
		/// <summary>
		/// Reads itemCount UTF strings in order from the named resource into txt. On failure the
		/// entries read so far are kept, later ones keep their old values, and the stream is still
		/// closed in finally.
		/// </summary>
		private void loadText(string[] txt, string URI, int localCount, int itemCount)
		{
		    System.IO.Stream stream = null;
		    int i = 0;
		    try {
		        stream = getResourceAsStream(URI);
		        DataInputStream ds = new DataInputStream(stream);
		        for (i = 0; i < itemCount; i++) {
		            txt[i] = ds.readUTF();
		        }
		    } catch (Exception e) {
		        // Logging i shows the index at which reading stopped.
		        print("loadText: i = "+i+" txt.Length = "+txt.Length+": "+e);
		    } finally {
		        if (stream != null) {
		            try {
		                stream.Close();
		            } catch (Exception e) {
		                print("loadText: "+e);
		            }
		        }
		    }
		}
		/// <summary>
		/// Reads exactly one language name from the resource into a fresh one-element array; on
		/// failure that element stays null.
		/// </summary>
		public void  loadLanguages()
		{
		    System.IO.Stream stream = null;
		    languages = new string[1];
		    try {
		        stream = getResourceAsStream("all.txt");
		        DataInputStream ds = new DataInputStream(stream);
		        for (int i = 0; i < 1; i++) {
		            languages[i] = ds.readUTF();
		        }
		    } catch (Exception e) {
		        print("loadLanguages "+e);
		    } finally {
		        if (stream != null) {
		            try {
		                stream.Close();
		            } catch (Exception e) {
		                print("loadLanguages - finally "+e);
		            }
		        }
		    }
		}
		
		/// <summary>
		/// One frame of the game loop, expected to be called repeatedly. The order is setup, input,
		/// resize check, state handler, touch reset, state-entry setup, repaint, sound, and then
		/// counters.
		/// </summary>
		public void run()
		{
		    try {
		        try {
			        // Setup errors are alerted but do not stop the frame; the rest of run proceeds
			        // if running is set.
			        if (sbInitSystem)
		                initSystem();
			    } catch (Exception e) {
			        alert(""+e);
			    }
		        if (running) {
			        try
			        {
			            readKey();
			            // A change in screen size is passed to sizeChanged before the state
			            // handler runs, so the handler sees the new dimensions.
			            if (getWidth() != scr_width || getHeight() != scr_height) {
			                this.sizeChanged(getWidth(), getHeight());
			            }

	                    if (isTrgPressed(Key_STAR))
	                    {
	                        checkMemory();
	                    }

			            // gameState selects the handler. Handlers change gameState to move between
			            // screens, and the change is acted on further down in the same call.
			            switch (gameState)
			            {
			                case 0:
			                    runInitGame();
			                    break;
			                case 10:
			                    runLoading();
			                    break;
			                case 1:
			                    runTitle();
			                    break;
			                case 2:
			                    gameMain();
			                    if (hp_upgrade) {
			                        // While hp_upgrade is set the HP display blinks on a 7-frame
			                        // cycle, shown for runCounter%7 of 0–2 and hidden for 3–6. It
			                        // stops once runCounter reaches 22.
			                        if (runCounter%7 < 3)
			                            hp_hide = false;
			                        else
			                            hp_hide = true;
			                    }
			                    if (runCounter >= 22) {
			                        hp_upgrade = false;
			                    }
			                    break;
			                case 4:
			                    runBrief();
			                    break;
			                case 12:
			                    runOptions();
			                    break;
			                case 3:
			                    runStageSelect();
			                    break;
			                case 9:
			                    runEnding();
			                    break;
			                case 7:
			                    runStageClear();
			                    break;
			                case 8:
			                    runDialog();
			                    break;
			                case 11:
			                    // A timed transition: wait_cnt counts down once per frame and the
			                    // queued state is applied when it reads 0. Starting from 2 the
			                    // switch happens on the third frame, after which the counter ends
			                    // at -1.
			                    if (wait_cnt == 0) {
			                        gameState = nextGameState;
			                        gameSubState = nextGameSubState;
			                    }
			                    wait_cnt = (short) (wait_cnt - 1);
			                    break;
			                case 13:
			                    runHelp();
			                    break;
			                case 14:
			                    runAbout();
			                    break;
			                case 15:
			                    runGetMoreGames();
			                    break;
			                case 17:
			                    runGMGError();
			                    break;
			                case 16:
			                    runQuestion();
			                    break;
			                case 18:
			                    runLanguages();
			                    break;
			                case 19:
			                    runKeyConfig();
			                    break;
			                case 20:
			                    runGameOver();
			                    break;
			                case 21:
			                    runPrologue();
			                    break;
			                case 22:
			                    runCheat();
			                    break;
			                case 23:
			                    runSoundPrompt();
			                    break;
			                // State -1 clears running and returns at once, so no later step of
			                // this frame runs and later calls skip the frame body.
			                case -1:
			                    print("destroyApp");
			                    running = false;
			                    return;
			            }
			            // Key states are released only after the handler has consumed this frame's
			            // input.
			            releaseKeyStates();
			            
			            // reset touch state
			            ptPressedX = -1;
			            ptDraggedX = -1;
			            if (ptReleasedX >= 0) {
			                handlePointerReleased(ptReleasedX, ptReleasedY);
			            }
			            ptReleasedX = -1;
			            
			            bool stateJustChanged = false;
			            // A state change is detected by comparing with currentGameState, so
			            // state-entry setup runs once, on the frame after a handler assigns a new
			            // gameState.
			            if (gameState != currentGameState)
			            {
			                // state changed
			                lastGameState = currentGameState;
			                currentGameState = gameState;
			                // The highlighted entry starts at 0 unless the case below restores a
			                // remembered index.
			                selectionIndex = 0;
			                
			                switch (gameState)
			                {
			                case 1: // title
			                    selectionIndex = titleLastIndex;
			                    selectionItems = null;
			                    // The continue entry (text 129) appears only when load_game is
			                    // non-zero, and the extra entry (text 133) only when a URL was
			                    // obtained at setup, so the menu length varies from five to seven
			                    // entries.
			                    appendSelectionItems(text[128]);
			                    if (load_game != 0) {
			                        appendSelectionItems(text[129]);
			                    }
			                    appendSelectionItems(text[130]);
			                    appendSelectionItems(text[131]);
			                    appendSelectionItems(text[132]);
			                    if (getMoreGamesURL != null) {
			                        appendSelectionItems(text[133]);
			                    }
			                    appendSelectionItems(text[134]);
			                    setSoftLabel(1, 0);
			                    setSoftLabel(2, 3);
			                    break;
			                case 15:
			                case 16:
			                case 22: // cheats
			                    // Entering state 22 also sets stage_no to 1; states 15, 16 and 22
			                    // share the same two-entry menu.
			                    if (gameState == 22) {
			                        stage_no = 1;
			                    }
			                    selectionItems = new string[]{text[136], text[135]};
			                    setSoftLabel(1, 0);
			                    setSoftLabel(2, 2);
			                    break;
			                case 13:
			                case 14:
			                case 17:
			                    dialogStr = "";
			                    setSoftLabel(1, -1);
			                    setSoftLabel(2, 2);
			                    aboutScrollIndex = 0;
			                    break;
			                case 18: // languages
			                    runCounter = 0;
			                    languageSelected = language;
			                    setSoftLabel(1, 0);
			                    // Coming from the init state gives the right soft key label 3, and
			                    // any other origin gives label 2.
			                    if (prevGameState == 0) {
			                        setSoftLabel(2, 3);
			                    } else {
			                        setSoftLabel(2, 2);
			                    }
			                    break;  
			                case 10: // loading
			                    setSoftLabel(1, -1);
			                    setSoftLabel(2, -1);
			                    loadCounter = 0;
			                    break;
			                case 12: // options
			                    selectionIndex = optionsLastIndex;
			                    // Sub-state 2 builds eight entries without text 147, and other
			                    // sub-states build nine. The ?? "" keeps a missing text entry from
			                    // putting null in the list.
			                    if (gameSubState == 2) {
			                        selectionItems = new string[]{
			                            text[159],
			                            text[139],
			                            text[138],
			                            text[145],
			                            text[131], 
			                            text[146],
			                            (prevGameState == 2?
			                                    text[162]:text[160]) ?? "",
			                            text[134], 
			                        };
			                    } else {
			                        selectionItems = new string[]{
			                                text[159],
			                                text[139],
			                                text[138],
			                                text[145],
			                                text[131], 
			                                text[146],
			                                (prevGameState == 2?
			                                        text[162]:text[160]) ?? "",
			                                text[147], 
			                                text[134],
			                            };
			                    }
			                    setSoftLabel(1, 0);
			                    setSoftLabel(2, 2);
			                    // When options is entered from state 16, the queued next state
			                    // becomes the state to return to.
			                    if (prevGameState == 16) {
			                        prevGameState = nextGameState;
			                        prevGameSubState = nextGameSubState;
			                    }
			                    // Sprites are saved unless the queued next state is loading. All
			                    // sound is stopped on every entry to options.
			                    if (nextGameState != GAMESTATE_LOADING) {
			                        saveSprite();
			                    }
			                    stopAllSound();
			                    break;
			                case 4: // brief
			                    runCounter = 0;
			                    setSoftLabel(1, 1);
			                    setSoftLabel(2, -1);
			                    break;
			                case 2: // main
			                    setSoftLabel(1, 7);
			                    setSoftLabel(2, 4);
			                    break;
			                case 3: // stage select
			                    setSoftLabel(1, -1);
			                    setSoftLabel(2, 4);
			                    break;
			                case 19: // key config
			                    string[] keys = new string[12];
			                    keys[0] = text[116];
			                    keys[1] = text[117];
			                    keys[2] = text[118];
			                    keys[3] = text[119];
			                    keys[4] = text[121];
			                    keys[5] = text[120];
			                    keys[6] = text[122];
			                    keys[7] = text[123];
			                    keys[8] = text[124];
			                    keys[9] = text[125];
			                    keys[10] = text[126];
			                    keys[11] = text[127];
			                    keyLabels = keys;
			                    lastKey0 = 0;
			                    lastKey1 = 0;
			                    keyConfigIndex = 0;
			                    setSoftLabel(1, 1);
			                    setSoftLabel(2, 2);
			                    if (prevGameState == 16) {
			                        prevGameState = nextGameState;
			                        prevGameSubState = nextGameSubState;
			                    }
			                    break;
			                case 20: // game over
			                    selectionItems = new string[]{text[102], text[160]};
			                    setSoftLabel(1, 0);
			                    setSoftLabel(2, -1);
			                    break;
			                case 21: // prologue
			                    setSoftLabel(1, 1);
			                    setSoftLabel(2, 2);
			                    break;
			                case 23: // sound prompt
			                    selectionIndex = 1;
			                    selectionItems = new string[]{text[136], text[135]};
			                    setSoftLabel(1, 0);
			                    setSoftLabel(2, 3);
			                    break;
			                default:
			                    selectionItems = null;
			                    setSoftLabel(1, -1);
			                    setSoftLabel(2, -1);
			                    break;
			                }
			                // On the frame a state is entered, no repaint happens, so the first
			                // drawing of a new state uses the setup done above.
			                stateJustChanged = true;
			            } // end state change
			            if (!stateJustChanged) {
			                repaint();
					        serviceRepaints();
					    }

                        paintSound();
                        
                        // handle released pen AFTER paint...
                        if (bPenReleased)
                        {
                            bPenReleased = false;
                            bPenDraggedLongEnough = false;
                            
                            switch (gameState)
                            {
                                case 2:
                                    if (bPenDraggedLongEnough)
                                    {
                                        keyReleased(37);
                                        keyReleased(39);
                                        keyReleased(38);
                                        keyReleased(40);
                                    }
                                    break;
                            }
                        } // end release handling
                        
                        // dragged event causes the key events to continually repeat
                        if (bPenDraggedLongEnough)
                        {
                            // While the drag flag is set, the key state is zeroed every frame.
                            iKeyState = 0;
                        }

					    runCounter++;
					    // checkMemory runs once every 25 frames.
					    if (runCounter % 25 == 0)
					    {
						    checkMemory();
					    }
					    if (sizeChangedFlag)
					    {
					        resetSize();
					    }

				    }
			        catch (Exception e)
			        {
			            // Errors in the frame body are logged and alerted, but running stays set,
			            // so the next call tries the frame again.
			            print("run inner: "+e);
			            alert("ERROR: "+e);
			        }
			    }
		    } catch (Exception e) {
		        print("run outer: "+e);
		    }
		}
		
		/// <summary>
		/// Renders the current frame into g. While a size change is pending it only blanks the
		/// screen; otherwise it draws the current state, then the soft keys, then the touch ripple.
		/// </summary>
		public void paint() {
			if (sizeChangedFlag) {
				// The blanked square uses the larger screen dimension for both sides, so it covers
				// the area whichever way the screen has turned. This path returns before painting
				// is set.
				g.setClip(0, 0, scr_width > scr_height ? scr_width : scr_height, 
						scr_width > scr_height ? scr_width : scr_height);
				g.setColor(0);
				g.fillRect(0, 0, scr_width > scr_height ? scr_width : scr_height, 
						scr_width > scr_height ? scr_width : scr_height);
				return;
			}
		    // Touch boxes are emptied before any drawing, so each draw routine below must
		    // re-register its hit areas every frame.
		    painting = true;
		    resetTouchBoxes();
		    if (invalidScreenSize == true)
		    {
		        g.setColor(0);
		        g.fillRect(0, 0, getWidth(), getHeight());
		        g.setColor(16777215);
		        if (gameState == 0)
		        {
		            int y_curr = 0;
		            int i;
		            int j;
		            for (i = 0; i < warningString.Length; i++)
		            {
		                // Each warning adds half its wrapped block height (line height plus 2,
		                // times line count), and the total is negated to centre the block on the
		                // screen's middle. Three wrapped lines of an 11-pixel font give 13*3/2 =
		                // 19, so drawing starts 19 pixels above centre.
		                y_curr += (gameFont.getHeight(FONT_MENU_FONT) + 2) * gameFont.splitString(warningString[i], getWidth(), FONT_MENU_FONT).Length / 2;
		            }
		            y_curr *= - 1;
		            for (i = 0; i < warningString.Length; i++)
		            {
		                string[] lines = gameFont.splitString(warningString[i], getWidth(), FONT_MENU_FONT);
		                for (j = 0; j < lines.Length; j++)
		                {
		                    gameFont.drawString(g, lines[j], 0, getHeight() / 2 + y_curr, getWidth(), 8, FONT_MENU_FONT);
		                    y_curr += gameFont.getHeight(FONT_MENU_FONT) + 2;
		                }
		                y_curr += 4;
		            }
		            return;
		        }
		        else
		        {
		            // Outside the init state only the entry at languageSelected is drawn, wrapped
		            // and centred vertically.
		            gameFont.drawStringWrapped(g, warningString[languageSelected], 0, getHeight() / 2, getWidth(), 8, FONT_MENU_FONT, gameFont.getHeight(FONT_MENU_FONT) + 2, true);
		            return;
		        }
		    }
		    else
		    {
		        switch (gameState)
		        {
		            case 0:
		                drawInitGame();
		                break;
		            case 10:
		                drawLoading();
		                break;
		            case 1:
		                // The title draws only once gameSubState is above 0; before that only the
		                // soft keys and ripple appear.
		                if (gameSubState > 0)
		                    drawTitle();
		                break;
		            case 3:
		                drawStageSelect();
		                break;
		            case 4:
		                drawBrief();
		                break;
		            case 12:
		                drawOptions();
		                break;
		            case 9:
		                drawEnding();
		                break;
		            case 2:
		            // State 5 has no handler in run but shares the gameplay drawing with state 2.
		            case 5:
		                drawScreen();
		                break;
		            case 13:
		                drawHelp();
		                break;
		            case 14:
		                drawAbout();
		                break;
		            case 17:
		                drawGetMoreGames();
		                break;
		            case 16:
		            case 23:
		                drawQuestion();
		                break;
		            case 18:
		                drawLanguages();
		                break;
		            case 7:
		                drawStageClear();
		                break;
		            case 8:
		                drawDialog();
		                break;
		            case 19:
		                drawKeyConfig();
		                break;
		            case 20:
		                drawGameOver();
		                break;
		            case 21:
		                drawPrologue();
		                break;
		            case 22:
		                drawCheat();
		                break;
		        }
		        // Soft keys and the ripple are drawn last so they sit above the state's drawing;
		        // the ripple needs touch to be allowed.
		        drawSoftKeys();
		        if (bAllowToTouch) {
		            drawSparkle(g);
		        }
		    }
		    painting = false;
		}

		/// <summary>
		/// Draws the soft-key images from softLabels, in which -1 means none, and registers their
		/// touch slots 0 and 1. In the gameplay state it also draws the fire and grapple icons and
		/// registers slots 2 and 9.
		/// </summary>
		public void drawSoftKeys()
		{
		    if (bLandscapeMode) {
		        // don't draw softkeys in landscape mode
		        return;
		    }
		    int offset = 10;
		    int leftX, leftY;
		    int rightX, rightY;
		    leftX = leftY = rightX = rightY = offset;
		    sbyte vertGrappleState = 0;
		    g.setClip(0, 0, scr_width, scr_height);
		    g.setColor(0x00C8D0A0);
		    int downOffset = 0;
		    if (gameState == 2) {
		        downOffset = 10;
		    }
		    if (softLabels[0] != - 1)
		    {
		        // The label value indexes softKeyImages directly, so any label other than -1 must
		        // be below 9.
		        g.drawImage(softKeyImages[softLabels[0]], downOffset, (scr_height + 1) - downOffset, 18);
		    }
		    if (softLabels[1] != - 1)
		    {
		        if (softLabels[1] == 4)
		        {
		            // Label 4 on the right key is drawn 17 pixels further right than the other
		            // labels.
		            g.drawImage(softKeyImages[softLabels[1]], (scr_width + 17), (scr_height + 1) -downOffset, 34);
		        }
		        else
		        {
		            g.drawImage(softKeyImages[softLabels[1]], scr_width, (scr_height + 1) - downOffset, 34);
		        }
		    }
		    if (softLabels[0] != - 1)
		    {
		        touchBoxLocX[0] = downOffset;
		        touchBoxLocY[0] = (scr_height + 1) - softKeyImages[softLabels[0]].Height - downOffset;
		        touchBoxSizeX[0] = softKeyImages[softLabels[0]].Width;
		        touchBoxSizeY[0] = softKeyImages[softLabels[0]].Height;
		        // Hit areas are at least 30×30. A small left image keeps its left edge and moves
		        // its top so the box ends at the bottom; for example a 20-high image in gameplay
		        // gets its top at scr_height - 30 - 10.
		        if (touchBoxSizeX[0] < 30)
		        {
		            touchBoxSizeX[0] = 30;
		        }
		        if (touchBoxSizeY[0] < 30)
		        {
		            touchBoxSizeY[0] = 30;
		            touchBoxLocY[0] = scr_height - 30 - downOffset;
		        }
		    }
		    else
		    {
		        touchBoxLocX[0] = - 1;
		        touchBoxLocY[0] = - 1;
		        touchBoxSizeX[0] = 0;
		        touchBoxSizeY[0] = 0;
		    }
		    if (softLabels[1] != - 1)
		    {
		        touchBoxLocX[1] = scr_width - softKeyImages[softLabels[1]].Width;
		        touchBoxLocY[1] = (scr_height + 1) - softKeyImages[softLabels[1]].Height - downOffset;
		        touchBoxSizeX[1] = softKeyImages[softLabels[1]].Width;
		        touchBoxSizeY[1] = softKeyImages[softLabels[1]].Height;
		        if (touchBoxSizeX[1] < 30)
		        {
		            touchBoxLocX[1] = scr_width - 30;
		            touchBoxSizeX[1] = 30;
		        }
		        if (touchBoxSizeY[1] < 30)
		        {
		            touchBoxSizeY[1] = 30;
		            touchBoxLocY[1] = scr_height - 30 - downOffset;
		        }
		    }
		    else
		    {
		        touchBoxLocX[1] = - 1;
		        touchBoxLocY[1] = - 1;
		        touchBoxSizeX[1] = 0;
		        touchBoxSizeY[1] = 0;
		    }
		    // In landscape the two icons sit at the screen edges, two icon heights up; in portrait
		    // they sit at XO+50 and XO+100, measured from the centred play area.
		    if (gameState == 2) {
                if (bLandscapeMode)
                {
                    leftX = downOffset;
                    leftY = scr_height - (2 * gunIcons[0].Height) - downOffset;
                    rightX = scr_width - (gunIcons[0].Width);
                    rightY = scr_height - (2 * gunIcons[0].Height) - downOffset;
                }
                else
                {
                    leftX = XO + 50 + downOffset;
                    leftY = scr_height - downOffset;
                    rightX = XO + 100 + downOffset;
                    rightY = scr_height - downOffset;
                }
		        
		        if (bAutoFire) {
		            g.drawImage(gunIcons[1], rightX, rightY, 18);
		        } else {
		            g.drawImage(gunIcons[0], rightX, rightY, 18);
		        
		        }
		        // The closed grapple icon is shown when player_wire is non-zero and not 16384;
		        // otherwise the open icon is shown.
		        if (player_wire != 0)
		        {
		            if (player_wire != 16384)
		            {
		                vertGrappleState = 1;
		            }
		        }
		        g.drawImage(grappleVerticalIcons[vertGrappleState], leftX, leftY, 18);
		        
		        // The icon touch boxes extend upward one icon height from the draw position, using
		        // the first icon of each pair for their size.
		        touchBoxLocX[2] = rightX;
		        touchBoxLocY[2] = rightY - gunIcons[0].Height;
		        touchBoxSizeX[2] = gunIcons[0].Width;
		        touchBoxSizeY[2] = gunIcons[0].Height;
		        
		        touchBoxLocX[9] = leftX;
		        touchBoxLocY[9] = leftY - grappleVerticalIcons[0].Height;
		        touchBoxSizeX[9] = grappleVerticalIcons[0].Width;
		        touchBoxSizeY[9] = grappleVerticalIcons[0].Height;
		    }
		}
        
        /// <summary>
        /// Blanks the screen and centres the logo if it is loaded. The version text is recomputed
        /// from the assembly, while versionNum only decides whether it is shown.
        /// </summary>
        private void drawInitGame() {
            // draw background
            g.setClip(0, 0, scr_width, scr_height);
            g.setColor(0);
            g.fillRect(0, 0, scr_width, scr_height);
            
            // draw logo
            try {
                if (fennefenLogo != null) {
                    g.drawImage(fennefenLogo,(scr_width-fennefenLogo.Width)/2, (scr_height-fennefenLogo.Height)/2, 144);
                }
                // draw version
                if (versionNum != null) {
                    g.setColor(16777215);
                    gameFont.drawString(g, "v"+getAppProperty("MIDlet-Version"), 0, scr_height - gameFont.getHeight(0) - 2, scr_width, 8, FONT_MENU_FONT);
                }
            } catch (Exception e) {
                print("draw init game: "+e);
            }
            // The clip is left at 240×240 after this screen, and drawSoftKeys resets it to the
            // full screen before drawing.
            g.setClip(0, 0, 240, 240);
        }
        
        /// <summary>
        /// Draws a centred frame 83% of the screen wide and 13% high. A marker image moves across
        /// it with loadCounter/maxLoadCount, trailing copies of its middle third behind it.
        /// </summary>
        private void drawLoading() {
            g.setColor(0);
            g.fillRect(0, 0, scr_width, scr_height);
            g.setColor(0x00C8D0A0);
            g.drawRect(scr_width/2 - scr_width*83/100/2, scr_height/2 - scr_height*13/100/2, scr_width*83/100, scr_height*13/100);
            g.setClip(scr_width/2 - scr_width*83/100/2+1, scr_height/2 - scr_height*13/100/2, scr_width*83/100-2, scr_height*13/100);
            
            // With scr_width 240, a 30-wide image and 50% loaded: start x = 19 - 15 = 4, and x = 4
            // + 120 = 124.
            int percent = loadCounter * 100 / maxLoadCount;
            int x = scr_width*8/100-imgLoad.Width/2;
            x = x + (scr_width)*percent/100;
            g.drawImage(imgLoad, x, scr_height/2, 264);
            
            // The trail steps by a third of the image width from the start position up to the
            // marker, and is skipped until the marker passes half an image width.
            if (x > imgLoad.Width/2)
            {
                for (int i = scr_width*8/100-imgLoad.Width/2; i < x; i += (imgLoad.Width/3))
                {
                    g.drawRegion(imgLoad, imgLoad.Width/3, 0, imgLoad.Width/3, imgLoad.Height, 0, i, scr_height/2, 264);
                }
            }
            
            g.setClip(0, 0, scr_width, scr_height);
            g.setColor(0x00D1B15D);
            gameFont.drawString(g, bootText[0], 0, scr_height / 2 - 20 - gameFont.getHeight(0) * 2, scr_width, 8, FONT_MENU_FONT);
        }
        
        /// <summary>
        /// Draws the title picture, revealed left to right during the intro and animated
        /// afterwards. It then draws the menu at a position derived from the image and logo
        /// heights, and the logo at the bottom.
        /// </summary>
        private void drawTitle() {
            g.setColor(0);
            g.fillRect(0, 0, scr_width, scr_height);
            int highlightColour = 0x00C8D0A0;
            if (titleIntro) {
                // The clip width is introPercentage percent of the image width, so at 50 only the
                // left half shows.
                g.setClip(scr_width/2 - titleImage.Width/2, 0, titleImage.Width*introPercentage/100, titleImage.Height);
                g.drawImage(titleImage, scr_width/2, 0, 136);
                g.setClip(0, 0, scr_width, scr_height);
            } else {
                g.drawImage(titleImage, scr_width/2, 0, 136);
                int cntTemp = 0x000F;
                int flashTemp = 2;
                // The cycle is 15*2 + 3*4 = 42 frames. Remainders 31–32, 34–35 and 37–38 show
                // animation frames 0, 1 and 2, remainders 40–41 brighten the highlight, and 33, 36
                // and 39 show nothing extra.
                if ((runCounter%(cntTemp*flashTemp+cntTemp/5*4)) > cntTemp*flashTemp && 
                        (runCounter%(cntTemp*flashTemp+cntTemp/5*4)) < cntTemp*flashTemp+cntTemp/5) {
                    g.drawImage(titleAnim[0], scr_width/2, 0, 136);
                }
                if ((runCounter%(cntTemp*flashTemp+cntTemp/5*4)) > cntTemp*flashTemp+cntTemp/5 && 
                        (runCounter%(cntTemp*flashTemp+cntTemp/5*4)) < cntTemp*flashTemp+cntTemp/5*2) {
                    g.drawImage(titleAnim[1], scr_width/2, 0, 136);
                }
                if ((runCounter%(cntTemp*flashTemp+cntTemp/5*4)) > cntTemp*flashTemp+cntTemp/5*2 && 
                        (runCounter%(cntTemp*flashTemp+cntTemp/5*4)) < cntTemp*flashTemp+cntTemp/5*3) {
                    g.drawImage(titleAnim[2], scr_width/2, 0, 136);
                }
                if ((runCounter%(cntTemp*flashTemp+cntTemp/5*4)) > cntTemp*flashTemp+cntTemp/5*3) {
                    highlightColour = 0x00EBF1C5;
                }
            }
            int titleScreenGap = scr_height - titleLogo.Height - 0x0002;
            int titleScreenImageHeight = titleImage.Height;
            // Places the menu halfway between the image bottom and the logo top. With scr_height
            // 320, a 40-high logo and a 180-high image: gap 278, (278 - 180) / 2 = 49, giving 229.
            int selectionPos = titleScreenGap - ((titleScreenGap-titleScreenImageHeight)/2);
            if (bLandscapeMode)
                selectionPos = (scr_height / 2);
            drawMenuSelection(selectionItems, 0, selectionPos, selectionIndex, 5, 0, 9868950, highlightColour);
            sbyte logoTransform = 0;
            // When cheat is set, the logo is drawn with transform 2 instead of 0.
            if (cheat) {
                logoTransform = 2;
            }
            g.drawRegion(titleLogo, 0, 0, titleLogo.Width, titleLogo.Height, logoTransform, scr_width/2, scr_height - 0x0004, 10);
        }
        
        /// <summary>
        /// Sub-state 2 uses header text 130 and the others use text 161; the menu is placed using
        /// the menu font height.
        /// </summary>
        private void drawOptions() {
            drawGradient();
            g.setColor(0x00C8D0A0);
            if (gameSubState == 2) {
                drawMenuHeader(text[130]);
            }
            else {
                drawMenuHeader(text[161]);
            }
            // This reduces to (scr_height - fontHeight - 4) / 2; with scr_height 320 and an
            // 11-pixel font it gives 152.
            int offset = (20 + gameFont.getHeight(FONT_MENU_FONT) + (scr_height - (20 + gameFont.getHeight(FONT_MENU_FONT) * 2) - 4)) / 2;
            drawMenuSelection(selectionItems, 0, offset, selectionIndex, 5, 0, 9868950, 0x00C8D0A0);
        }
        
        /// <summary>
        /// Draws only the lines from dialogScrollIndex up to dialogMaxLines of them, with an up
        /// arrow when scrolled and a down arrow when lines remain. Each arrow gets a 30×30 touch
        /// box centred on it, in slot 3 for up and slot 2 for down.
        /// </summary>
        private void drawHelp() {
            drawGradient();
            g.setColor(0x00C8D0A0);
            drawMenuHeader(text[131]);
            string[] lines = gameFont.splitString(dialogStr, scr_width - 6, FONT_MENU_FONT);
            int arrowHeight = softKeyImages[0].Height*36/100;
            int y = textBar.Height + 9 + 5 + 2;
            for (int i = 0; i < lines.Length; i++)
            {
                // Lines outside the window still advance nothing, so the visible ones are packed
                // from the top y.
                if (i < dialogScrollIndex || i >= dialogScrollIndex + dialogMaxLines) continue;
                gameFont.drawString(g, lines[i], 3, y, scr_width, 8, FONT_MENU_FONT);
                y += gameFont.getHeight(FONT_MENU_FONT) + 2;
            }
            y = textBar.Height + 9;
            if (dialogScrollIndex != 0)
            {
                FennefenUtilities.drawArrow(g, scr_width / 2, y, 0, 5, 13742429);
            }
            if (dialogScrollIndex < dialogTotalLines - dialogMaxLines) {
                FennefenUtilities.drawArrow(g, scr_width / 2, scr_height - arrowHeight - 2 - 5 - 2, 1, 5, 13742429);
            }
            if (dialogScrollIndex != 0)
            {
                touchBoxLocX[3] = scr_width / 2 - 15;
                touchBoxLocY[3] = y - 15;
                touchBoxSizeX[3] = 30;
                touchBoxSizeY[3] = 30;
            }
            else
            {
                touchBoxLocX[3] = - 1;
                touchBoxLocY[3] = - 1;
                touchBoxSizeX[3] = 0;
                touchBoxSizeY[3] = 0;
            }
            if (dialogScrollIndex < dialogTotalLines - dialogMaxLines)
            {
                touchBoxLocX[2] = scr_width / 2 - 15;
                touchBoxLocY[2] = scr_height - arrowHeight - 2 - 5 - 2 - 15;
                touchBoxSizeX[2] = 30;
                touchBoxSizeY[2] = 30;
            }
            else
            {
                touchBoxLocX[2] = - 1;
                touchBoxLocY[2] = - 1;
                touchBoxSizeX[2] = 0;
                touchBoxSizeY[2] = 0;
            }
            // Set to 4 after slots 2 and 3 are filled here and slots 0 and 1 are filled later by
            // drawSoftKeys.
            touchBoxNum = 4;
        }
        
        /// <summary>
        /// Like the help screen, but it also shifts lines up by aboutScrollOffset and shows a
        /// scrolling contact line once the end of the text is visible. It registers no arrow touch
        /// boxes.
        /// </summary>
        private void drawAbout() {
            drawGradient();
            g.setColor(0x00C8D0A0);
            drawMenuHeader(text[132]);
            string[] lines = gameFont.splitString(aboutStr, scr_width, FONT_MENU_FONT);
            int arrowHeight = softKeyImages[0].Height*36/100;
            int y = textBar.Height + 2 + 5 + 2 + 40;
            for (int i = 0; i < lines.Length; i++)
            {
                if (i < aboutScrollIndex || i >= aboutScrollIndex + aboutMaxLines) continue;
                gameFont.drawString(g, lines[i], 0, y - aboutScrollOffset, scr_width, 8, FONT_MENU_FONT);
                y += gameFont.getHeight(FONT_MENU_FONT) + 2;
            }
            // The contact line is drawn just below the last visible line and scrolls with
            // runCounter.
            if (aboutScrollIndex >= aboutTotalLines - aboutMaxLines) {
                gameFont.drawStringScrolled(g, "support@games.example", 0, y, scr_width, 8, FONT_MENU_FONT, runCounter, 20, 5);
            }
            resetClip();
            if (aboutScrollIndex != 0)
            {
                FennefenUtilities.drawArrow(g, scr_width / 2, textBar.Height+2, 0, 5, 13742429);
            }
            if (aboutScrollIndex < aboutTotalLines - aboutMaxLines) {
                FennefenUtilities.drawArrow(g, scr_width / 2, scr_height - arrowHeight - 2 - 5, 1, 5, 13742429);
            }

            touchBoxNum = 2;
        }
        
        /// <summary>
        /// Draws text 169 wrapped and vertically centred over the gradient, with no touch areas
        /// beyond the soft keys.
        /// </summary>
        private void drawGetMoreGames() {
            drawGradient();
            g.setColor(0x00C8D0A0);
            gameFont.drawStringWrapped(g, text[169], 0, scr_height / 2, scr_width, 8, FONT_MENU_FONT, gameFont.getHeight(0) + 2, true);

		    touchBoxNum = 2;
		}
	}
}
