/*
 * Hosts the game in a borderless full-screen form: a 66 ms timer calls run() on each tick while
 * running is true, and exits the application once it is false. Frames are drawn into the offscreen
 * CCGraphics buffer g, and paintHandler copies its top-left scr_width by scr_height region to the
 * window. Mouse handlers only record coordinates, while the handlePointer methods turn touch boxes
 * and quick swipes into keyPressed and keyReleased calls, chosen by gameState. sizeChanged stores
 * a pending size and sets sizeChangedFlag, and resetSize applies it after waiting for painting to
 * clear. Music comes from MediaPlayer instances that restart themselves when bLoopSong is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Printing;
using System.Drawing.Imaging;

namespace Bionic
{
	public partial class BionicWM : Form, PlayerListener
	{
		public const bool DEBUG = true;

		/// <summary>
		/// Input and resize code compares gameState with bare numbers that match these constants: 2
		/// is GAMESTATE_GAME, 3 GAMESTATE_STAGE_SELECT, 8 GAMESTATE_DIALOG and 13 GAMESTATE_HELP.
		/// Changing a value here therefore also means changing those literals.
		/// </summary>
		private const sbyte GAMESTATE_INIT = 0;

		private const sbyte GAMESTATE_LOADING = 10;

		private const sbyte GAMESTATE_TITLE = 1;

		private const sbyte GAMESTATE_GAME = 2;

		private const sbyte GAMESTATE_STAGE_SELECT = 3;

		private const sbyte GAMESTATE_BRIEF = 4;

		private const sbyte GAMESTATE_MENU3 = 6;

		private const sbyte GAMESTATE_STAGE_CLEAR = 7;

		private const sbyte GAMESTATE_DIALOG = 8;

		private const sbyte GAMESTATE_ENDING = 9;

		private const sbyte GAMESTATE_WAIT = 11;

		private const sbyte GAMESTATE_OPTIONS = 12;

		private const sbyte GAMESTATE_HELP = 13;

		private const sbyte GAMESTATE_ABOUT = 14;

		private const sbyte GAMESTATE_GET_MORE_GAMES = 15;

		private const sbyte GAMESTATE_QUESTION = 16;

		private const sbyte GAMESTATE_GMG_ERROR = 17;

		private const sbyte GAMESTATE_LANGUAGES = 18;

		private const sbyte GAMESTATE_KEY_CONFIG = 19;

		private const sbyte GAMESTATE_GAME_OVER = 20;

		private const sbyte GAMESTATE_PROLOGUE = 21;

		private const sbyte GAMESTATE_CHEAT = 22;

		private const sbyte GAMESTATE_SOUND_PROMPT = 23;

		private const sbyte GAMESTATE_EXIT = -1;

		/// <summary>
		/// KEY_ values are bit positions, not key codes. The constructor shifts 1 left by each one
		/// to build the Key_ masks, so KEY_UP 17 gives 131072. The numbering jumps from 11 to 16.
		/// </summary>
		public const int KEY_0 = 0;

		public const int KEY_1 = 1;

		public const int KEY_2 = 2;

		public const int KEY_3 = 3;

		public const int KEY_4 = 4;

		public const int KEY_5 = 5;

		public const int KEY_6 = 6;

		public const int KEY_7 = 7;

		public const int KEY_8 = 8;

		public const int KEY_9 = 9;

		public const int KEY_STAR = 10;

		public const int KEY_POUND = 11;

		public const int KEY_LEFT = 16;

		public const int KEY_UP = 17;

		public const int KEY_RIGHT = 18;

		public const int KEY_DOWN = 19;

		public const int KEY_FIRE = 20;

		public const int KEY_SOFT1 = 21;

		public const int KEY_SOFT2 = 22;

		public const int NOSONG = -1;

		private const sbyte N1 = 1;

		private const sbyte N2 = 1;

		private const sbyte sN1 = 1;

		private const sbyte sN2 = 1;

		private const sbyte SOFT_KEY_1 = 1;

		private const sbyte SOFT_KEY_2 = 2;

		/// <summary>
		/// The three values are distinct powers of two, so they can be combined in one int without
		/// overlapping.
		/// </summary>
		public const int SOUND_PLAY_NOW = 1;

		public const int SOUND_CUE = 2;

		public const int SOUND_PLAY_IF_NOT_PLAYING = 4;

		private sbyte[] clear_item;

		private long inTime;

		private long nowTime;

		private int runCounter;

		private bool cheat;

		private sbyte cheatIndex;

		private sbyte cheatArea;

		private const sbyte SK_NONE = -1;

		private const sbyte SK_SELECT = 0;

		private const sbyte SK_FORWARD = 1;

		private const sbyte SK_BACK = 2;

		private const sbyte SK_QUIT = 3;

		private const sbyte SK_MENU = 4;

		private const sbyte SK_YES = 5;

		private const sbyte SK_NO = 6;

		private const sbyte SK_GRAPPLE_N = 7;

		private const sbyte SK_GRAPPLE_G = 8;

		/// <summary>
		/// Length of the four touchBox arrays. touchBoxNum must not exceed it, or the hit test in
		/// handlePointerPressed indexes past their ends.
		/// </summary>
		public const int MAX_NUM_TOUCH = 22;

		/// <summary>
		/// Start of every manifest resource name. createImageFromResource also appends
		/// PROJECT_PREFIX, but getResourceAsStream does not, so the two helpers build the same name
		/// only while PROJECT_PREFIX is empty.
		/// </summary>
		public static string RESOURCE_PREFIX = "Bionic.";

		public static string PROJECT_PREFIX = "";

		/// <summary>
		/// A square drawing buffer whose side is the larger screen dimension, so it can hold a
		/// frame in either orientation. Only its top-left scr_width by scr_height part is shown.
		/// </summary>
		private CCGraphics g;

		/// <summary>
		/// Set by the constructor. The static resource helpers read it, so they can only be used
		/// after a BionicWM exists.
		/// </summary>
		private static BionicWM sBionicWM;

		private System.Windows.Forms.Timer gameTimer;

		/// <summary>
		/// Read by playerUpdate: when true, a song that reaches its end is started again.
		/// </summary>
		private bool bLoopSong;

		private int lastPressedKey = Canvas.KEY_NONE;

		private int lastReleasedKey = Canvas.KEY_NONE;

		private int[] keyMap;

		private int[] comboKeyMap;

		private int[] keysToIgnore;

		/// <summary>
		/// resetSize clears this in landscape and sets it in portrait. While it is false, the press
		/// and release handlers return at once.
		/// </summary>
		private bool bAllowToTouch = true;

		/// <summary>
		/// These six fields only receive raw mouse positions. The handlePointer methods work on the
		/// coordinates passed to them, not on these fields.
		/// </summary>
		private int ptPressedX;

		private int ptPressedY;

		private int ptDraggedX;

		private int ptDraggedY;

		private int ptReleasedX;

		private int ptReleasedY;

		private static int timc = 0;

		public static int resume_key;

		private CCImage fennefenLogo;

		private CCImage titleImage;

		private CCImage[] titleAnim;

		private CCImage titleLogo;

		private CCImage imgLoad;

		private CCImage textBar;

		private sbyte loadCounter;

		private sbyte selectionIndex;

		private string[] selectionItems;

		private string[] text;

		private string[] bootText;

		private sbyte languageSelected;

		private sbyte language;

		private string[] languages;

		private short stageClearPercentage;

		private string aboutStr;

		private int aboutTextHeight;

		private short aboutScrollOffset;

		private sbyte aboutMaxLines;

		private sbyte aboutTotalLines;

		private sbyte aboutScrollIndex;

		private short trans;

		private sbyte dialogMaxLines;

		private sbyte dialogTotalLines;

		private sbyte dialogScrollIndex;

		private short dialogTextWidth;

		private short dialogHeight;

		private bool dialogNext;

		private string questionTitle = "";

		private string questionStr = "";

		private CCImage dialogImage;

		private string dialogStr = "";

		private int lastDialogImageId = -1;

		private bool invalidScreenSize;

		private string[] warningString;

		private CCImage mapImage;

		private CCImage cursorImage;

		private CCImage mapBottom;

		private CCImage[] levelImg;

		private short[][] levelIconPos;

		private short moveToX;

		private short moveToY;

		private short cursorX;

		private short cursorY;

		private sbyte cursorSpeed = 10;

		private sbyte keyConfigIndex;

		private int lastKey0;

		private int lastKey1;

		private int duplicateKey;

		private static string getMoreGamesURL;

		private static bool gmgDisplay;

		private short imageHeight;

		private short imageWidth;

		private CCImage[] fuzzImages;

		private short prologueTextHeight;

		private short prologueYPos;

		private string endingStr1 = "";

		private string endingStr2 = "";

		private string endingStr3 = "";

		private static CCGraphics gt;

		private static CCGraphics gr;

		private int scr_width;

		private int scr_height;

		/// <summary>
		/// Set by sizeChanged to half of the new width minus NA. The game-state touch tests add it
		/// to the player's map-relative x before comparing it with the tap position.
		/// </summary>
		private static int XO;

		private static int NA;

		private int[] duplicateIndex = new int[2];

		public long lasttimestamp;

		public sbyte[] lasttimestampbyte = new sbyte[13];

		private CCImage[] image_extra = new CCImage[2];

		private static sbyte TOTAL_NUM_FONTS = 2;

		private static sbyte FONT_MENU_FONT = 0;

		private static sbyte FONT_TITLE_FONT = 1;

		private FennefenFont gameFont;

		private sbyte gameState;

		private sbyte gameSubState;

		private static sbyte nextGameState;

		private static sbyte nextGameSubState;

		private sbyte prevGameState;

		private static sbyte prevGameSubState;

		private static int wait_cnt;

		private static CCImage[] image_data;

		private static CCImage offscr_img;

		private static CCImage rev_img;

		private static int[][] spr;

		private static int[] spr_disp;

		private sbyte[] option_data;

		private static sbyte[] save_data;

		private int i0;

		private int i1;

		private int i2;

		private static int i3;

		private static Random rand;

		private static bool running;

		public sbyte first_exec;

		private static sbyte load_game;

		private int[][] enemy_script;

		private static int target;

		private static short[][] move_cur_pos;

		private static sbyte[][] move_list;

		private static sbyte[] stage_start;

		private static int bgm_time_count;

		private short[][] event_list;

		/// <summary>
		/// The swipe and release handlers set this to zero before they send synthetic key events.
		/// </summary>
		public static int iKeyState;

		public MediaPlayer sound;

		public CCImage[] gunIcons = new CCImage[2];

		public CCImage[] grappleVerticalIcons = new CCImage[2];

		private CCImage commBottom;

		private bool hp_upgrade;

		private bool hp_hide;

		private CCImage monitorGradient;

		private CCImage monTileTop;

		private CCImage monTileBottom;

		private CCImage monTileLeft;

		private CCImage monTileRight;

		private CCImage monTileTopLeft;

		private CCImage monTileTopRight;

		private CCImage monTileBottomLeft;

		private CCImage monTileBottomRight;

		private CCImage menuGradient;

		private CCImage menuImage;

		private CCImage inGameHeader;

		private CCImage inGameTileRight;

		private CCImage inGameTileLeft;

		private CCImage inGameTileMiddle;

		private sbyte maxLoadCount = 7;

		private sbyte titleLastIndex;

		private sbyte optionsLastIndex;

		private bool titleIntro = true;

		private short introPercentage = 100;

		private static CCImage[] softKeyImages;

		/// <summary>
		/// Both soft keys start at -1, the value of SK_NONE.
		/// </summary>
		private sbyte[] softLabels = new sbyte[]
		{
			-1,
			-1
		};

		public static int key_up;

		public static int key_down;

		public static int key_left;

		public static int key_right;

		public static int key_wire;

		public static int key_fire;

		public static int key_item;

		public static int key_wire_up;

		public static int key_wire_forward;

		public static int key_wire_crouch;

		public static int key_fire_crouch;

		public int[][] keyActions;

		public string[] keyLabels;

		private sbyte scrollSpeed = 2;

		private sbyte optionsState;

		private string[] commandLabels = new string[]
		{
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			""
		};

		private bool explode;

		private CCImage endImage;

		private bool tutorial;

		private bool kiltDie;

		private short[] reverseList;

		private static int x0;

		private static int x1;

		private static int x2;

		private static int x3;

		private static int y0;

		private static int y1;

		private static int y2;

		private static int y3;

		private static int hit;

		private static int[] hit_t;

		private static int stage_no;

		private static sbyte[] stage_flg;

		private static int area_no;

		private static int door_no;

		private static short door_open;

		private static short[] area_data;

		private static short[][] door_list;

		private static sbyte[][] item_tbl;

		private static short event_no;

		private static sbyte limit_cnt;

		private static sbyte limit_time;

		private static int[] core_break;

		private static int player_stat;

		private static int player_dir;

		private static int player_cnt;

		private static int player_img;

		private static int player_x;

		private static int player_y;

		private static int player_wire;

		private static int player_inv;

		private static int player_fall;

		private static int player_numa;

		private static int player_fall_dead;

		private static int player_rest;

		private static int player_exp;

		private static int player_next_exp;

		private static int player_hp;

		private static int player_capture;

		private static int player_capture2;

		private static sbyte[] equip;

		private static sbyte[][] item_list;

		private static int protect_cnt;

		private static int kusuri_use;

		private static int weapon_id;

		private static int[][] weapon_stat;

		private static sbyte[] weapon_lim;

		private static int m_shot;

		private static int m_shot_cnt;

		private static int pow_use;

		private static short[] exp_tbl;

		private static int wire_stat;

		private static int wire_no;

		private static int wire_cnt;

		private static int wire_wait;

		private static int wire_x;

		private static int wire_y;

		private static int wire_pre_x;

		private static int wire_pre_y;

		private static int hook_x;

		private static int hook_y;

		private static int wire_len;

		private static int wire_roll_end;

		private static int swing_frm;

		private static int scroll_stat;

		private static int exp_st_no;

		private static short[][] enemy_data;

		private short[] enemy_img_st;

		private static short[][] enemy_img_st_idx;

		private static short[][] enemy_set;

		private static short[][] gene_area;

		private static int[][] enemy_list;

		private static sbyte[] em_img_offset;

		private static short[][] em_img_offset_idx;

		private static int[][] enemy_wp;

		private static short[] core_bullet_rand_posi;

		private static sbyte[][] enemy_weapon;

		private static sbyte[][] player_weapon;

		private static short[][] player_wp_speed;

		private static sbyte[][] pl_img_offset;

		private static sbyte[] wire_img_offset;

		private static short[][] wire_img_offset_idx;

		private static sbyte[][] pl_swing;

		private static sbyte[][] pl_roll;

		private static int[][] enemy_work;

		private static sbyte[] tbl_tm;

		private static int[] el_work;

		private static sbyte[] tbl_sin;

		private static sbyte[] codesize;

		private static int[] m_iReg;

		private static int[] m_sAdr;

		private static int[] m_sDat;

		private static int map_x;

		private static int map_y;

		private static int map_pre_x;

		private static int map_pre_y;

		private static int offscr_stx;

		private static int offscr_sty;

		private static int offscr_pre_x;

		private static int offscr_pre_y;

		private static short[][] map_data;

		private static int map_x_num;

		private static int map_y_num;

		private static int[] map_img_bank;

		private static int[] map_pal_bank;

		private static int[] map_img_w;

		private static int map_stage_flg;

		/// <summary>
		/// Bit masks built in the constructor as 1 shifted by the matching KEY_ position. They are
		/// static, so every instance shares them. Key_SEL uses the KEY_FIRE bit.
		/// </summary>
		public static int Key_UP;

		public static int Key_DOWN;

		public static int Key_LEFT;

		public static int Key_RIGHT;

		public static int Key_SEL;

		public static int Key_STAR;

		public static int Key_POUND;

		public static int Key_0;

		public static int Key_1;

		public static int Key_2;

		public static int Key_3;

		public static int Key_4;

		public static int Key_5;

		public static int Key_6;

		public static int Key_7;

		public static int Key_8;

		public static int Key_9;

		public static int Key_SOFT1;

		public static int Key_SOFT2;

		public static int pad_data;

		public static int prev_pad_data;

		public static int trigger_data;

		public static int proc_pad_data;

		public static int key_wait;

		private bool m_receivedInterrupt = false;

		public bool bLandscapeMode;

		public bool bQwerty;

		public string versionNum;

		sbyte currentGameState = -1;

		sbyte lastGameState;

		public int[] validKeys = new int[] { KEY_0, KEY_1, KEY_2, KEY_3, KEY_4, KEY_5, KEY_6, KEY_7, KEY_8, KEY_9, KEY_POUND, KEY_UP, KEY_DOWN, KEY_LEFT, KEY_RIGHT, KEY_FIRE };

		sbyte lastSound = -1;

		bool sbInitSystem = true;

		private int[] cheatKeys = new int[] { 52, 54, 52, 54, 52, 54 };

		/// <summary>
		/// Raised by sizeChanged when the size really differs and cleared by resetSize once the
		/// pending newScreenX and newScreenY have been applied.
		/// </summary>
		public static bool sizeChangedFlag = false;

		/// <summary>
		/// resetSize busy-waits while this is true, so the screen size never changes in the middle
		/// of a paint.
		/// </summary>
		public static bool painting = false;

		int newScreenX;

		int newScreenY;

		bool screenTypeChanged = false;

		sbyte previousState = 0;

		// stuff for touch

		bool bAutoFire;

		bool bPenDown;

		bool bPenDragged;

		bool bPenReleased;

		/// <summary>
		/// Cleared on each press and set once a swipe has produced its keys. This way the drag
		/// handler and the release handler never both act on the same stroke.
		/// </summary>
		bool bDragTakenCareOf;

		/// <summary>
		/// Once set during a press, further drag events return at once, so one swipe is classified
		/// only one time.
		/// </summary>
		bool bPenDraggedLongEnough;

		/// <summary>
		/// Environment.TickCount taken at the press. A movement counts as a swipe only if it passes
		/// 40 pixels within 500 ms of this time.
		/// </summary>
		public long touchTime = 0L;

		int touchPosX;

		int touchPosY;

		int touchPosOldX;

		int touchPosOldY;

		int touchDragPosX;

		int touchDragPosY;

		int touchReleasePosX;

		int touchReleasePosY;

		int touchDrawCounter;

		int touchBoxNum;

		/// <summary>
		/// Cleared at the end of each handled press and set again on release, so a second press
		/// that arrives before a release is ignored.
		/// </summary>
		bool bCanTouchThis = true;

		/// <summary>
		/// Rectangles tested in index order, and the first box that contains the point wins. Box 0
		/// always sends F1 and box 1 always sends F2; the meaning of every other box depends on
		/// gameState.
		/// </summary>
		int[] touchBoxLocX = new int[MAX_NUM_TOUCH];

		int[] touchBoxLocY = new int[MAX_NUM_TOUCH];

		int[] touchBoxSizeX = new int[MAX_NUM_TOUCH];

		int[] touchBoxSizeY = new int[MAX_NUM_TOUCH];

		bool touchScroll;

		int penDistance;

		int penSlope;

		int penDirection;
		
		private static int timer = 0; 

		private IContainer components;

		private MainMenu mainMenu1; 
		
		/// <summary>
		/// Indexed the same way as stage_no_map, and both hold 63 entries. Each "-" is a
		/// placeholder slot.
		/// </summary>
		private string[] areaName = new string[]
		{
			"LEVEL 1a",
			"LEVEL 1b",
			"LEVEL 1 boss",
			"LEVEL 4a",
			"LEVEL 4b",
			"LEVEL 4 boss",
			"LEVEL 5a",
			"LEVEL 5b",
			"LEVEL 5 boss",
			"LEVEL 2a",
			"LEVEL 2 boss",
			"LEVEL 3a",
			"LEVEL 3b",
			"LEVEL 3c",
			"LEVEL 3 boss",
			"LEVEL 6a",
			"LEVEL 6b",
			"LEVEL 6 boss",
			"LEVEL 9a",
			"LEVEL 9 boss",
			"LEVEL 7a",
			"LEVEL 7b",
			"LEVEL 7c",
			"LEVEL 7d",
			"LEVEL 7e",
			"-",
			"-",
			"-",
			"-",
			"-",
			"-",
			"-",
			"-",
			"LEVEL 7 boss",
			"LEVEL 8a",
			"LEVEL 8 boss",
			"LEVEL 10a",
			"LEVEL 10 boss",
			"LEVEL 11a",
			"LEVEL 11 boss",
			"LEVEL 12a",
			"LEVEL 12b",
			"LEVEL 12c(gen1)",
			"LEVEL 12d",
			"LEVEL 12 greoder",
			"LEVEL 12e",
			"LEVEL 12f(gen2)",
			"LEVEL 12g(KILT)",
			"LEVEL 12h(LEADER)",
			"LEVEL 12 EXPLOSION",
			"-",
			"LEVEL 13a",
			"LEVEL 13b",
			"LEVEL 13c",
			"LEVEL 14a",
			"LEVEL 14b",
			"LEVEL 14c",
			"LEVEL 15a",
			"LELVEL 15b",
			"LEVEL 15c",
			"LEVEL 16a",
			"LEVEL 16b",
			"LEVEL 16c"
		};

		/// <summary>
		/// For each index, this is the level number written in the matching areaName entry, with 0
		/// for every "-" slot. For example, index 33 "LEVEL 7 boss" maps to 7.
		/// </summary>
		private sbyte[] stage_no_map = new sbyte[]
		{
			1,
			1,
			1,
			4,
			4,
			4,
			5,
			5,
			5,
			2,
			2,
			3,
			3,
			3,
			3,
			6,
			6,
			6,
			9,
			9,
			7,
			7,
			7,
			7,
			7,
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			7,
			8,
			8,
			10,
			10,
			11,
			11,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			0,
			13,
			13,
			13,
			14,
			14,
			14,
			15,
			15,
			15,
			16,
			16,
			16
		};

		#region Construction

		public BionicWM()
		{
			// Must be set first, since the static resource helpers reach the assembly through this
			// instance.
			sBionicWM = this;
			gameTimer = new System.Windows.Forms.Timer();
			gameTimer.Enabled = true;
			// A 66 ms interval gives about 15 calls to run() per second.
			gameTimer.Interval = 66;
			gameTimer.Tick += new EventHandler(gameTimer_Tick);
			this.Paint += new PaintEventHandler(paintHandler);
			this.LostFocus += new EventHandler(lostFocusHandler);
			this.GotFocus += new EventHandler(gotFocusHandler);
			// These three handlers only store coordinates; the touch logic lives in the
			// handlePointer methods.
			this.MouseDown += new MouseEventHandler(pointerPressed);
			this.MouseMove += new MouseEventHandler(pointerDragged);
			this.MouseUp += new MouseEventHandler(pointerReleased);
			InitializeComponent();
			// The game draws for the whole screen, so the form covers it.
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.Manual;
			this.Bounds = Screen.PrimaryScreen.Bounds;
			// Each key mask is the bit of its key number.
			Key_0 = 1 << KEY_0; Key_1 = 1 << KEY_1; Key_2 = 1 << KEY_2; Key_3 = 1 << KEY_3; Key_4 = 1 << KEY_4;
			Key_5 = 1 << KEY_5; Key_6 = 1 << KEY_6; Key_7 = 1 << KEY_7; Key_8 = 1 << KEY_8; Key_9 = 1 << KEY_9;
			Key_STAR = 1 << KEY_STAR; Key_POUND = 1 << KEY_POUND; Key_SEL = 1 << KEY_FIRE;
			Key_UP = 1 << KEY_UP; Key_DOWN = 1 << KEY_DOWN; Key_LEFT = 1 << KEY_LEFT; Key_RIGHT = 1 << KEY_RIGHT;
			Key_SOFT1 = 1 << KEY_SOFT1; Key_SOFT2 = 1 << KEY_SOFT2;
			running = true;
			// The side of the square buffer is the larger dimension, so a 240 by 320 screen gives
			// a 320 by 320 buffer.
			int bufferSize = getWidth() > getHeight() ? getWidth() : getHeight();
			g = new CCGraphics(bufferSize, bufferSize);
			keyMap = new int[] { 87, 38, 83, 40, 65, 37, 68, 39, 85, 120, 74, 13, 75, 119, 190, 48, 134, 13 };
			keysToIgnore = new int[] { 132 };
		}

		#endregion

		#region Form events

		private void gameTimer_Tick(object sender, EventArgs e)
		{
			// When running is false, the next tick ends the application instead of stepping the
			// game.
			if (running)
			{
				run();
				return;
			}
			Application.Exit();
		}

		private void paintHandler(object sender, PaintEventArgs e)
		{
			// Only the screen-sized region is copied, because the square buffer can be larger than
			// the visible area in one direction.
			e.Graphics.DrawImage(g.DrawingBuffer, 0, 0, new Rectangle(0, 0, scr_width, scr_height), GraphicsUnit.Pixel);
		}

		private void lostFocusHandler(object sender, EventArgs e)
		{
			hideNotify();
		}

		private void gotFocusHandler(object sender, EventArgs e)
		{
			showNotify();
		}

		/// <summary>
		/// Left empty so the form's background is not painted before each frame copy; the frame
		/// covers the visible area anyway.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// Calls paint() directly, while serviceRepaints goes through Refresh, which invalidates
		/// the form and repaints it at once.
		/// </summary>
		private void repaint()
		{
			paint();
		}

		private void serviceRepaints()
		{
			this.Refresh();
		}

		#endregion

		public static CCImage createImageFromResource(string uri)
		{
			// The name is RESOURCE_PREFIX, then PROJECT_PREFIX, then uri. With an empty project
			// prefix, "a.png" becomes "Bionic.a.png".
			Stream resourceAsStream = BionicWM.sBionicWM.GetType().Assembly.GetManifestResourceStream(BionicWM.RESOURCE_PREFIX + BionicWM.PROJECT_PREFIX + uri);
			CCImage image = CCImage.createImage(resourceAsStream);
			return image;
		}

		public static Stream getResourceAsStream(string uri)
		{
			Stream stream = BionicWM.sBionicWM.GetType().Assembly.GetManifestResourceStream(BionicWM.RESOURCE_PREFIX + uri);
			return stream;
		}
		#region Player events

		/// <summary>
		/// This is the PlayerListener callback. It only reacts to END_OF_MEDIA, and only restarts
		/// playback while bLoopSong is true.
		/// </summary>
		public void playerUpdate(MediaPlayer mediaPlayer, string playerEvent)
		{
			// Replay song if it stops
			if (playerEvent == MediaPlayer.END_OF_MEDIA)
			{
				if (bLoopSong == true)
				{
					mediaPlayer.start();
				}
			}
		}

		#endregion

		#region Sound
		/// <summary>
		/// Builds the path from the number, so no 3 gives "Resource\sound\3.mid". Registering this
		/// form as listener is what lets playerUpdate loop the song.
		/// </summary>
		private MediaPlayer loadSound(int no)
		{
			MediaPlayer mp = new MediaPlayer("Resource\\sound\\" + no + ".mid");
			mp.setLevel(100);
			mp.addPlayerListener(this);
			return mp;
		}
		#endregion

		#region Memory management

		public void checkMemory()
		{
		}

		#endregion

		#region Screen

		public void resetSize()
		{
			// Spins until painting is false, so the new size is never applied in the middle of a
			// paint. There is no timeout.
			int spinLock = 0;
			while (painting)
			{
				spinLock++;
			}
			scr_width = newScreenX;
			scr_height = newScreenY;
			// Landscape means strictly wider than tall, so a square screen counts as portrait.
			if (scr_height < scr_width)
			{
				bLandscapeMode = true;
			}
			else
			{
				bLandscapeMode = false;
			}
			// Landscape enables qwerty input and disables both touch and auto-fire; portrait only
			// turns touch and qwerty handling back the other way.
			if (bLandscapeMode == true)
			{
				bQwerty = true;
				bAutoFire = false;
				bAllowToTouch = false;
			}
			else
			{
				bQwerty = false;
				bAllowToTouch = true;
			}
			// In state 13 (GAMESTATE_HELP) the cached dialog text is emptied.
			if (gameState == 13)
			{
				dialogStr = "";
			}
			sizeChangedFlag = false;
		}

		protected void sizeChanged(int width, int height)
		{
			// In state 8 (GAMESTATE_DIALOG), a resize adds the current event's second value to i0,
			// sets sub-state 2 and clears dialogNext.
			if (gameState == 8)
			{
				i0 += event_list[BionicWM.event_no][1];
				gameSubState = 2;
				dialogNext = false;
			}
			// hideNotify runs on every size change, even when the size is the same.
			hideNotify();
			// The new size is only stored here; resetSize applies it later. For example, width 320
			// with NA 240 gives XO 40.
			if (width != scr_width || height != scr_height)
			{
				BionicWM.sizeChangedFlag = true;
				newScreenX = width;
				newScreenY = height;
				BionicWM.XO = (width - BionicWM.NA) / 2;
			}
		}

		#endregion

		#region Input
		
		protected void pointerPressed(Object sender, MouseEventArgs e)
		{
			ptPressedX = e.X;
			ptPressedY = e.Y;
		}

		protected void pointerDragged(Object sender, MouseEventArgs e)
		{
			ptDraggedX = e.X;
			ptDraggedY = e.Y;
		}

		protected void pointerReleased(Object sender, MouseEventArgs e)
		{
			ptReleasedX = e.X;
			ptReleasedY = e.Y;
		}

		/// <summary>
		/// Ignored unless touch is allowed and the previous press has been released. It stores the
		/// tap, finds the box it hit, sends keys based on gameState, and then blocks further
		/// presses until handlePointerReleased runs.
		/// </summary>
		protected void handlePointerPressed(int x, int y)
		{
			int buttonNum = -1;
			if (bCanTouchThis == false || bAllowToTouch == false)
			{
				return;
			}
			bPenDown = true;
			bPenDragged = false;
			bPenDraggedLongEnough = false;
			bDragTakenCareOf = false;
			// The old position is kept before the new one is stored, and touchTime starts the 500
			// ms swipe window.
			touchPosOldX = touchPosX;
			touchPosOldY = touchPosY;
			touchPosX = x;
			touchPosY = y;
			touchDrawCounter = 0;
			touchTime = Environment.TickCount;
			for (int touchPad = 0; touchPad < touchBoxNum; touchPad++)
			{
				// The bounds are strict, so a box at x 10 with width 20 only accepts x from 11 to
				// 29. Points on an edge miss the box.
				if ((((touchPosX > touchBoxLocX[touchPad]) && (touchPosX < (touchBoxLocX[touchPad] + touchBoxSizeX[touchPad]))) && (touchPosY > touchBoxLocY[touchPad])) && (touchPosY < (touchBoxLocY[touchPad] + touchBoxSizeY[touchPad])))
				{
					buttonNum = touchPad;
					break;
				}
			}
			if (buttonNum == 0)
			{
				keyPressed((int)Keys.F1);
			}
			else if (buttonNum == 1)
			{
				keyPressed((int)Keys.F2);
			}
			else
			{
				switch (gameState)
				{
					// These menu-like states (title, options, help, question, sound prompt) treat
					// box 2 as Down and any higher box as Up.
					case 1:
					case 12:
					case 13:
					case 16:
					case 23:
					{
						if (buttonNum == -1)
						{
							break;
						}
						if (buttonNum == 2)
						{
							keyPressed((int)Keys.Down);
						}
						else
						{
							keyPressed((int)Keys.Up);
						}
						break;
					}
					// In play, box 2 toggles auto-fire, box 3 is a direction pad centred on the
					// player, boxes 4 to 8 choose weapon_id 0 to 4, and box 9 sends Up followed by
					// F1.
					case 2:
					{
						if (buttonNum == -1)
						{
							break;
						}
						if (buttonNum == 2)
						{
							bAutoFire = !bAutoFire;
							break;
						}
						if (buttonNum == 3)
						{
							// The tap is judged against the player's position on screen (player
							// coordinates minus map scroll plus XO). The horizontal dead zone
							// differs with facing: offsets -10..18 when player_dir is 1, and
							// -18..10 otherwise.
							int deadZoneRight = 0;
							// For example, with player_x 100, map_x 20, XO 40 and player_dir 1, a
							// tap right of 138 sends Right and a tap left of 110 sends Left.
							int deadZoneLeft = 0;
							if (player_dir == 1)
							{
								deadZoneRight = 18;
								deadZoneLeft = -10;
							}
							else
							{
								deadZoneRight = 10;
								deadZoneLeft = -18;
							}
							// The 28-pixel lift applies only to the vertical bands in the branch
							// where player_wire is 0.
							int landscapeShift = 0;
							if (bLandscapeMode)
							{
								landscapeShift = 28;
							}
							// Horizontal tests come first, so a tap outside the dead zone never
							// reaches the vertical bands. Down needs y between 30 and 60 below the
							// player's map-relative y, Up needs y above it, and taps in between
							// send nothing.
							if (player_wire == 0)
							{
								if (touchPosX > (((player_x - map_x) + XO + deadZoneRight) / 1))
								{
									keyPressed((int)Keys.Right);
								}
								else if (touchPosX < (((player_x - map_x) + XO + deadZoneLeft) / 1))
								{
									keyPressed((int)Keys.Left);
								}
								else if (touchPosY < ((((player_y - map_y) + 60) / 1) - landscapeShift) && touchPosY > ((((player_y - map_y) + 0x1e) / 1) - landscapeShift))
								{
									keyPressed((int)Keys.Down);
								}
								else if (touchPosY < (((player_y - map_y) / 1) - landscapeShift))
								{
									keyPressed((int)Keys.Up);
								}
							}
							else if (touchPosX > (((player_x - map_x) + XO + deadZoneRight) / 1))
							{
								keyPressed((int)Keys.Right);
							}
							else if (touchPosX < (((player_x - map_x) + XO + deadZoneLeft) / 1))
							{
								keyPressed((int)Keys.Left);
							}
							else if (touchPosY < ((((player_y - map_y) + 60) / 1)) && touchPosY > ((((player_y - map_y) + 0x1e) / 1)))
							{
								keyPressed((int)Keys.Down);
							}
							else if (touchPosY < (((player_y - map_y) / 1)))
							{
								keyPressed((int)Keys.Up);
							}
							break;
						}
						if (buttonNum == 4)
						{
							weapon_id = 0;
							break;
						}
						if (buttonNum == 5)
						{
							weapon_id = 1;
							break;
						}
						if (buttonNum == 6)
						{
							weapon_id = 2;
							break;
						}
						if (buttonNum == 7)
						{
							weapon_id = 3;
							break;
						}
						if (buttonNum == 8)
						{
							weapon_id = 4;
							break;
						}
						if (buttonNum == 9)
						{
							keyPressed((int)Keys.Up);
							keyPressed((int)Keys.F1);
							break;
						}
						break;
					}
					case 4:
					case 7:
					case 9:
					case 20:
					case 21:
					{
						if (buttonNum == -1)
						{
							break;
						}
						if (buttonNum == 2)
						{
							keyPressed((int)Keys.F1);
						}
						break;
					}
					// In dialog state, any tap outside boxes 0 and 1, including one that misses
					// every box, sends Enter.
					case 8:
						keyPressed((int)Keys.Enter);
						break;

					// On the stage map, box n picks stage n minus 1, so box 2 is stage 1. Boxes 0
					// and 1 were handled earlier, so buttonNum of 1 or less here means a miss.
					case 3:
					{
						if (gameSubState != 4)
						{
							if (buttonNum <= 1)
							{
								break;
							}
							target = buttonNum - 1;
							// Tapping the stage that is already selected sends Enter. Execution
							// still continues into the cursor step below.
							if (BionicWM.stage_no == target && target > 0)
							{
								keyPressed((int)Keys.Enter);
							}
							else if (target != -1)
							{
								// Each locked target switches to sub-state 4 and restarts its
								// timer and counter. Target 2 or 14 needs item_list[3][1], 3 to 6
								// need item_list[2][1], and 15 needs item_list[3][2]. Targets 7,
								// 8, 9 and 16 need bit 0 of stage_flg[5] plus item_list[2][2]; 10
								// and 11 need stage_flg[9] bit 0 plus item_list[2][3]; 12 needs
								// bit 0 of both stage_flg[10] and stage_flg[11].
								if ((target == 2 || target == 14) && BionicWM.item_list[3][1] == 0)
								{
									gameSubState = 4;
									inTime = Environment.TickCount;
									runCounter = 0;
									break;
								}
								if (((target == 3 || target == 4 || target == 5) || target == 6) && BionicWM.item_list[2][1] == 0)
								{
									gameSubState = 4;
									inTime = Environment.TickCount;
									runCounter = 0;
									break;
								}
								if (target == 15 && BionicWM.item_list[3][2] == 0)
								{
									gameSubState = 4;
									inTime = Environment.TickCount;
									runCounter = 0;
									break;
								}
								if ((((target == 7 || target == 8) || target == 9) || target == 16) && ((BionicWM.stage_flg[5] & 1) == 0 || BionicWM.item_list[2][2] == 0))
								{
									gameSubState = 4;
									inTime = Environment.TickCount;
									runCounter = 0;
									break;
								}
								if ((target == 10 || target == 11) && ((BionicWM.stage_flg[9] & 1) == 0 || BionicWM.item_list[2][3] == 0))
								{
									gameSubState = 4;
									inTime = Environment.TickCount;
									runCounter = 0;
									break;
								}
								if (target == 12 && ((BionicWM.stage_flg[10] & 1) == 0 || (BionicWM.stage_flg[11] & 1) == 0))
								{
									gameSubState = 4;
									inTime = Environment.TickCount;
									runCounter = 0;
									break;
								}
								stage_no = target;
							}
							// The cursor moves one step of cursorSpeed per tap toward the stage's
							// position relative to the screen centre. With cursorX 100, target 130
							// and speed 10, it moves to 110; once within 10 pixels, it snaps to
							// the target.
							moveToX = (short)(((scr_width / 2) + move_cur_pos[stage_no][0]));
							moveToY = (short)(((scr_height / 2) + move_cur_pos[stage_no][1]));
							if (cursorX < (moveToX - cursorSpeed))
							{
								cursorX += cursorSpeed;
							}
							else if (cursorX > (moveToX + cursorSpeed))
							{
								cursorX -= cursorSpeed;
							}
							else
							{
								cursorX = moveToX;
							}
							if (cursorY < (moveToY - cursorSpeed))
							{
								cursorY += cursorSpeed;
							}
							else if (cursorY > (moveToY + cursorSpeed))
							{
								cursorY -= cursorSpeed;
							}
							else
							{
								cursorY = moveToY;
							}
						}
						else if (buttonNum == 2)
						{
							keyPressed((int)Keys.F1);
						}
						break;
					}
				}
			}
			// Runs whenever the guard passed, even if nothing was hit, so the next press waits for
			// a release.
			this.bCanTouchThis = false;
		}

		protected void handlePointerDragged(int x, int y)
		{
			// bPenDragged is set before the guard, so it records movement even when the swipe is
			// ignored.
			bPenDragged = true;
			if ((bPenDraggedLongEnough == true) || bAllowToTouch == false)
			{
				return;
			}
			// touch move here 
			penDirection = 0;
			penDistance = 0;
			penSlope = 0;
			touchDragPosX = x;
			touchDragPosY = y;

			if (gameState == 2)
			{
				// The squared distance is compared with 1600, so the drag must pass 40 pixels,
				// within 500 ms of the press, and only once per stroke.
				penDistance = ((touchDragPosX - touchPosX) * (touchDragPosX - touchPosX)) + ((touchDragPosY - touchPosY) * (touchDragPosY - touchPosY));
				if ((penDistance > 1600) && (bDragTakenCareOf == false) && ((Environment.TickCount - touchTime) < 500L ))
				{
					bPenDraggedLongEnough = true;
					if (touchDragPosX > touchPosX)
					{
						penDirection = 1;
					}
					else
					{
						penDirection = 2;
					}
					// Slope is twice the upward rise over the run, using integer division that
					// truncates toward zero, and is clamped to plus or minus 90. A purely vertical
					// drag counts as leftward with slope 90.
					if (touchDragPosX == touchPosX)
					{
						penSlope = 90;
					}
					else
					{
						penSlope = (((-touchDragPosY + touchPosY) * 2) / (touchDragPosX - touchPosX));
					}
					if (penSlope > 90)
					{
						penSlope = 90;
					}
					if (penSlope < -90)
					{
						penSlope = -90;
					}
					iKeyState = 0;
					// Press (100,200) and drag to (150,180): the distance is 2900 and the slope is
					// 40 divided by 50, which gives 0, so Right and F1 are sent. Dragging to
					// (130,170) instead gives slope 2, which sets player_dir 1, releases Left and
					// Right, and presses F1.
					if (penDirection == 1)
					{
						if (((penSlope < 1) && (penSlope > -1)))
						{
							keyPressed((int)Keys.Right);
							keyPressed((int)Keys.F1);
						}
						else if ((penSlope >= 1) && (penSlope <= 3))
						{
							player_dir = 1;
							keyReleased((int)Keys.Left);
							keyReleased((int)Keys.Right);
							keyPressed((int)Keys.F1);
						}
						else if (((penSlope > 4) || (penSlope < -4)) && (touchDragPosY < touchPosY))
						{
							keyPressed((int)Keys.Up);
							keyPressed((int)Keys.F1);
						}
					}
					else if (((penSlope < 1) && (penSlope > -1)))
					{
						keyPressed((int)Keys.Left);
						keyPressed((int)Keys.F1);
					}
					else if ((penSlope <= -1) && (penSlope >= -3))
					{
						player_dir = 0;
						keyReleased((int)Keys.Left);
						keyReleased((int)Keys.Right);
						keyPressed((int)Keys.F1);
					}
					else if ((penSlope > 4) || (penSlope < -4))
					{
						if (touchDragPosY < touchPosY)
						{
							keyPressed((int)Keys.Up);
							keyPressed((int)Keys.F1);
						}
					}
					bDragTakenCareOf = true;
				}
			}
		}

		/// <summary>
		/// Only in play does the release matter beyond resetting state. A stroke that was not
		/// already handled, is longer than 40 pixels and took under 500 ms is classified like a
		/// drag, except that a flat swipe sends nothing. A short stroke, or one already handled
		/// while dragging, releases all four direction keys.
		/// </summary>
		protected void handlePointerReleased(int x, int y)
		{
			if (bAllowToTouch == false)
			{
				return;
			}
			bPenDragged = false;
			bPenReleased = true;
			touchReleasePosX = x;
			touchReleasePosY = y;
			penDirection = 0;
			penDistance = 0;
			penSlope = 0;
			touchDrawCounter = 0;
			iKeyState = 0;
			if (gameState == 2)
			{
				penDistance = ((touchReleasePosX - touchPosX) * (touchReleasePosX - touchPosX)) + ((touchReleasePosY - touchPosY) * (touchReleasePosY - touchPosY));
				// Because bDragTakenCareOf is checked here, a swipe already acted on during the
				// drag only triggers the four key releases below.
				if ((penDistance > 1600) && (bDragTakenCareOf == false))
				{
					if ((Environment.TickCount - touchTime) < 500L)
					{
						bPenDraggedLongEnough = true;
						if (touchReleasePosX > touchPosX)
						{
							penDirection = 1;
						}
						else
						{
							penDirection = 2;
						}
						if (touchReleasePosX == touchPosX)
						{
							penSlope = 90;
						}
						else
						{
							penSlope = (((-touchReleasePosY + touchPosY) * 2) / (touchReleasePosX - touchPosX));
						}
						if (penSlope > 90)
						{
							penSlope = 90;
						}
						if (penSlope < -90)
						{
							penSlope = -90;
						}
						iKeyState = 0;
						if (penDirection == 1)
						{
							if ((penSlope >= 1 || penSlope <= -1))
							{
								if (((penSlope >= 1) && (penSlope <= 3)))
								{
									player_dir = 1;
									keyReleased((int)Keys.Left);
									keyReleased((int)Keys.Right);
									keyPressed((int)Keys.F1);
								}
								else if (((penSlope > 4) || (penSlope < -4)) && (touchReleasePosY < touchPosY))
								{
									keyPressed((int)Keys.Up);
									keyPressed((int)Keys.F1);
								}
							}
						}
						else if ((penSlope >= 1 || penSlope <= -1))
						{
							if (((penSlope <= -1) && (penSlope >= -3)))
							{
								player_dir = 0;
								keyReleased((int)Keys.Left);
								keyReleased((int)Keys.Right);
								keyPressed((int)Keys.F1);
							}
							else if (((penSlope > 4) || (penSlope < -4)) && (touchReleasePosY < touchPosY))
							{
								keyPressed((int)Keys.Up);
								keyPressed((int)Keys.F1);
							}
						}
						bDragTakenCareOf = true;
					}
				}
				else
				{
					keyReleased((int)Keys.Up);
					keyReleased((int)Keys.Down);
					keyReleased((int)Keys.Left);
					keyReleased((int)Keys.Right);
				}
			}
			// This re-enables presses for every release that passed the guard, whatever the stroke
			// was.
			bCanTouchThis = true;
		}

		#endregion
	}
}
