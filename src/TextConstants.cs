/*
 * Indexes into one table of 188 text strings, split into twelve consecutive sections that cover
 * indices 0 to 187 with no gaps: prologue, dialog, info, ending, soft keys, key actions, title,
 * options, items, help, about and keys. Each section has START, END and COUNT constants, and in
 * each one COUNT equals END - START + 1. Each individual string name falls within its section's
 * range. Language offsets, a locale count, a file name and two byte counts sit alongside.
 */
namespace Bionic
{
    public class TextConstants
    {
        public TextConstants() { }

        public const int OPTIONS_SAVE = 141;

        public const int OPTIONS_LACK = 164;

        public const int KEY_ACTION_GRAPPLE = 121;

        /// <summary>
        /// The prologue section is the single index 0, so START and END are both 0 and the count is
        /// 0 - 0 + 1 = 1.
        /// </summary>
        public const int SECTION_PROLOGUE_COUNT = 1;

        /// <summary>
        /// Same index as ENDING_JOSEPH, the second of the two ending strings at 103 and 104.
        /// </summary>
        public const int SECTION_ENDING_END = 104;

        public const int OPTIONS_SAVE_COMPLETE = 144;
        public const int OPTIONS_NO = 136;

        public const int OPTIONS_BONUS = 150;

        /// <summary>
        /// Items run from 171 (ITEMS_PILLS) to 179 (ITEMS_NONE), giving 179 - 171 + 1 = 9 entries.
        /// Writing the count as a difference keeps it in step with the bounds.
        /// </summary>
        public const int SECTION_ITEMS_COUNT = (179 - 171) + 1;

        /// <summary>
        /// Keys run from 185 to 187: KEY_KEYS, KEY_UNKNOWN and KEY_CLEAR.
        /// </summary>
        public const int SECTION_KEY_COUNT = 3;

        public const int SECTION_ENDING_START = 103;

        /// <summary>
        /// Soft keys run from 105 (SOFT_KEYS_QUIT) to 115 (SOFT_KEYS_NEXT), giving 11 entries.
        /// </summary>
        public const int SECTION_SOFT_KEYS_COUNT = (115 - 105) + 1;

        public const int OPTIONS_CLEAR_WARNING = 156;

        public const int SOFT_KEYS_NO = 110;

        public const int SECTION_SOFT_KEYS_END = 115;

        /// <summary>
        /// Options span 135 (OPTIONS_YES) to 170, giving 36 entries, the largest section after
        /// dialog.
        /// </summary>
        public const int SECTION_OPTIONS_COUNT = (170 - 135) + 1;

        public const int SECTION_TITLE_START = 128;

        /// <summary>
        /// Key actions span 116 (KEY_ACTION_UP) to 127 (KEY_ACTION_DEFAULT), giving 12 entries.
        /// </summary>
        public const int SECTION_KEY_ACTION_COUNT = (127 - 116) + 1;

        public const int INFO_EXPLOSION = 100;

        public const int OPTIONS_RESET = 166;

        public const int SOFT_KEYS_GRAPPLE = 109;

        public const int ENDING_JOSEPH = 104;

        public const int OPTIONS_VIBRATION = 138;

        public const int SECTION_PROLOGUE_END = 0;

        public const int OPTIONS_TUTORIAL_WARNING = 158;

        public const int OPTIONS_SOUND_PROMPT = 170;

        public const int ABOUT_SUPPORT = 183;

        public const int SECTION_INFO_START = 96;

        public const int SOFT_KEYS_CLEAR = 113;

        public const int INFO_CONTINUE = 102;

        public const int OPTIONS_TOOLS = 165;

        /// <summary>
        /// The five *_OFFSET values are 0 to 4, one per language name, with English at 0.
        /// </summary>
        public const int ENGLISH_OFFSET = 0;

        public const int TITLE_CONTINUE = 129;

        public const int SECTION_DIALOG_START = 1;

        public const int ITEMS_PENDANT = 174;

        /// <summary>
        /// Dialog names are one below their index since index 0 is PROLOGUE_PROLOGUE, so DIALOG_0
        /// is 1 and DIALOG_94 is 95.
        /// </summary>
        public const int DIALOG_9 = 10;

        public const int DIALOG_8 = 9;

        public const int DIALOG_7 = 8;

        /// <summary>
        /// About runs from 181 to 184, four entries ending with ABOUT_EMAIL.
        /// </summary>
        public const int SECTION_ABOUT_COUNT = 4;

        public const int DIALOG_6 = 7;

        public const int DIALOG_5 = 6;

        public const int OPTIONS_EXIT = 153;

        public const int OPTIONS_MENU = 137;

        public const int DIALOG_4 = 5;

        public const int DIALOG_94 = 95;

        public const int DIALOG_3 = 4;

        public const int DIALOG_93 = 94;

        public const int DIALOG_2 = 3;

        public const int ITALIAN_OFFSET = 2;

        public const int SOFT_KEYS_DONE = 114;

        public const int DIALOG_92 = 93;

        public const int DIALOG_1 = 2;

        public const int SOFT_KEYS_MENU = 108;

        public const int DIALOG_91 = 92;

        public const int DIALOG_0 = 1;

        public const int DIALOG_90 = 91;

        public const int OPTIONS_SOUND = 139;

        public const int OPTIONS_CLEAR = 149;

        public const int SOFT_KEYS_CHANGE = 107;

        public const int KEY_ACTION_GRAPPLE_UP = 123;

        public const int DIALOG_89 = 90;

        public const int DIALOG_88 = 89;

        public const int DIALOG_87 = 88;

        public const int SOFT_KEYS_YES = 111;

        public const int KEY_ACTION_FIRE_CROUCH = 126;

        public const int DIALOG_86 = 87;

        public const int OPTIONS_GMG = 169;

        public const int OPTIONS_RESUME = 159;

        public const int DIALOG_85 = 86;

        public const int DIALOG_84 = 85;

        public const int DIALOG_83 = 84;

        public const int DIALOG_82 = 83;

        public const int DIALOG_81 = 82;

        public const int DIALOG_80 = 81;

        public const int OPTIONS_BGM = 167;

        public const int FRENCH_OFFSET = 1;

        public const int ABOUT_VERSION = 181;

        public const int SECTION_ABOUT_END = 184;

        public const int OPTIONS_RETREAT = 162;

        public const int SOFT_KEYS_QUIT = 105;

        public const int ITEMS_PILLS = 171;

        public const int DIALOG_79 = 80;

        public const int DIALOG_78 = 79;

        public const int DIALOG_77 = 78;

        public const int DIALOG_76 = 77;

        public const int DIALOG_75 = 76;

        public const int DIALOG_74 = 75;

        public const int ITEMS_NONE = 179;

        public const int DIALOG_73 = 74;

        public const int KEY_ACTION_FIRE = 120;

        public const int DIALOG_72 = 73;

        public const int DIALOG_71 = 72;

        public const int DIALOG_70 = 71;

        /// <summary>
        /// Title entries run from 128 (TITLE_NEW_GAME) to 134 (TITLE_QUIT).
        /// </summary>
        public const int SECTION_TITLE_END = 134;

        public const int SECTION_PROLOGUE_START = 0;

        public const int ABOUT_EMAIL = 184;

        public const int SECTION_ITEMS_START = 171;

        public const int INFO_COMMS_ROOM = 96;

        /// <summary>
        /// Help is the single entry 180, so its START and END match and the count is 1.
        /// </summary>
        public const int SECTION_HELP_COUNT = 1;

        public const int HELP_HELP = 180;

        public const int OPTIONS_LANGUAGE = 146;

        /// <summary>
        /// Key names start right after the about section ends at 184.
        /// </summary>
        public const int SECTION_KEY_START = 185;

        public const int ITEMS_BOOTS = 177;

        public const int SECTION_SOFT_KEYS_START = 105;

        public const int DIALOG_69 = 70;

        public const int DIALOG_68 = 69;

        public const int DIALOG_67 = 68;

        public const int DIALOG_66 = 67;

        public const int DIALOG_65 = 66;

        public const int DIALOG_64 = 65;

        public const int DIALOG_63 = 64;

        public const int SECTION_OPTIONS_START = 135;

        public const int DIALOG_62 = 63;

        public const int DIALOG_61 = 62;

        public const int KEY_ACTION_DOWN = 117;

        public const int DIALOG_60 = 61;

        public const int SECTION_KEY_ACTION_START = 116;

        public const int SPANISH_OFFSET = 4;

        public const int KEY_ACTION_DEFAULT = 127;

        public const int INFO_MISSION_COMPLETE = 97;

        public const int KEY_ACTION_RIGHT = 119;

        public const int INFO_AREA_WARNING = 99;

        public const int SOFT_KEYS_SELECT = 112;

        public const int TITLE_GMG = 133;

        public const int TITLE_ABOUT = 132;

        public const int DIALOG_59 = 60;

        public const int DIALOG_58 = 59;

        public const int DIALOG_57 = 58;

        public const int DIALOG_56 = 57;

        /// <summary>
        /// Dialog ends at 95, the index of DIALOG_94.
        /// </summary>
        public const int SECTION_DIALOG_END = 95;

        public const int DIALOG_55 = 56;

        public const int DIALOG_54 = 55;

        public const int KEY_ACTION_CHANGE_WEAPON = 122;

        public const int DIALOG_53 = 54;

        public const int DIALOG_52 = 53;

        public const int DIALOG_51 = 52;

        public const int DIALOG_50 = 51;

        public const int SECTION_OPTIONS_END = 170;

        /// <summary>
        /// Endings cover 103 and 104, so the count is 104 - 103 + 1 = 2.
        /// </summary>
        public const int SECTION_ENDING_COUNT = 2;

        public const int ITEMS_3_WAY = 178;

        /// <summary>
        /// Shares index 170 with OPTIONS_SOUND_PROMPT and SECTION_OPTIONS_END, so both spellings
        /// select the same string.
        /// </summary>
        public const int OPTIONS_SOUND_PROMT = 170;

        public const int ITEMS_ROCKET = 173;

        public const int GERMAN_OFFSET = 3;

        public const int DIALOG_49 = 50;

        /// <summary>
        /// 128 to 134 inclusive gives 134 - 128 + 1 = 7.
        /// </summary>
        public const int SECTION_TITLE_COUNT = 7;

        public const int DIALOG_48 = 49;

        public const int DIALOG_47 = 48;

        public const int DIALOG_46 = 47;

        public const int DIALOG_45 = 46;

        public const int DIALOG_44 = 45;

        public const int KEY_CLEAR = 187;

        public const int OPTIONS_AREA_MAP = 163;

        public const int DIALOG_43 = 44;

        public const int DIALOG_42 = 43;

        public const int DIALOG_41 = 42;

        public const int KEY_UNKNOWN = 186;

        public const int SOFT_KEYS_NEXT = 115;

        public const int DIALOG_40 = 41;

        public const int OPTIONS_PAUSE = 161;

        public const int SECTION_ABOUT_START = 181;

        public const int SECTION_KEY_ACTION_END = 127;

        public const int KEY_ACTION_LEFT = 118;

        public const int OPTIONS_MAIN_MENU = 160;

        public const int SECTION_KEY_END = 187;

        /// <summary>
        /// Info runs from 96 (INFO_COMMS_ROOM) to 102 (INFO_CONTINUE), giving 7 entries.
        /// </summary>
        public const int SECTION_INFO_COUNT = 7;

        public const int DIALOG_39 = 40;

        public const int DIALOG_38 = 39;

        public const int DIALOG_37 = 38;

        public const int DIALOG_36 = 37;

        public const int DIALOG_35 = 36;

        public const int DIALOG_34 = 35;

        public const int DIALOG_33 = 34;

        public const int OPTIONS_SFX = 168;

        public const int DIALOG_32 = 33;

        public const int DIALOG_31 = 32;

        public const int DIALOG_30 = 31;

        public const int ITEMS_CANNON = 172;

        public const int SECTION_INFO_END = 102;

        public const int TITLE_NEW_GAME = 128;

        public const int KEY_ACTION_GRAPPLE_FORWARD = 124;

        public const int TITLE_HELP = 131;

        /// <summary>
        /// Indices 1 to 95 inclusive give 95 dialog strings, matching the 95 names DIALOG_0 to
        /// DIALOG_94.
        /// </summary>
        public const int SECTION_DIALOG_COUNT = 95;

        public const int KEY_ACTION_GRAPPLE_CROUCH = 125;

        public const int OPTIONS_YES = 135;

        public const int ITEMS_VEST = 175;

        public const int OPTIONS_MISSION_WARNING = 155;

        public const int SECTION_ITEMS_END = 179;

        public const int TITLE_QUIT = 134;

        public const int DIALOG_29 = 30;

        public const int DIALOG_28 = 29;

        public const int OPTIONS_AREA = 148;

        public const int DIALOG_27 = 28;

        public const int DIALOG_26 = 27;

        public const int DIALOG_25 = 26;

        public const int DIALOG_24 = 25;

        public const int DIALOG_23 = 24;

        public const int TITLE_OPTIONS = 130;

        public const int DIALOG_22 = 23;

        public const int OPTIONS_OFF = 143;

        public const int DIALOG_21 = 22;

        public const int SOFT_KEYS_BACK = 106;

        public const int OPTIONS_CLEAR_DATA = 147;

        public const int DIALOG_20 = 21;

        public const int ITEMS_PERMIT = 176;

        public const int KEY_KEYS = 185;

        public const int OPTIONS_HOW_TO_PLAY = 140;

        public const int ENDING_DIALOG = 103;

        public const int ABOUT_DEVELOPER = 182;

        public const int OPTIONS_KEY_CONFIG = 145;

        public const int DIALOG_19 = 20;

        public const int SECTION_HELP_START = 180;

        public const int DIALOG_18 = 19;

        public const int KEY_ACTION_UP = 116;

        public const int DIALOG_17 = 18;

        public const int OPTIONS_KEY_WARNING = 151;

        public const int DIALOG_16 = 17;

        public const int DIALOG_15 = 16;

        public const int DIALOG_14 = 15;

        public const int DIALOG_13 = 14;

        public const int PROLOGUE_PROLOGUE = 0;

        public const int DIALOG_12 = 13;

        public const int DIALOG_11 = 12;

        public const int INFO_GAME_OVER = 101;

        public const int DIALOG_10 = 11;

        public const int OPTIONS_ON = 142;

        public const int OPTIONS_RESET_WARNING = 157;

        public const int INFO_AREA_SELECT = 98;

        public const int OPTIONS_KEY_SWAP = 152;

        public const int SECTION_HELP_END = 180;

        public const int OPTIONS_QUIT_WARNING = 154;

        public const int LOCALE_COUNT = 1;

        /// <summary>
        /// One past the last index, 187 (KEY_CLEAR). This equals the sum of all twelve section
        /// counts: 1 + 95 + 7 + 2 + 11 + 12 + 7 + 36 + 9 + 1 + 4 + 3 = 188.
        /// </summary>
        public const int ITEM_COUNT = 188;
        public const string FILE_NAME = "all.txt";
        public const long BUNDLE_BYTE_COUNT = 61384;
        public const long FULL_BYTE_COUNT = 60439;
    }
}
