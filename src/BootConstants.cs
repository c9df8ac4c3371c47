/*
 * Fixed indices into the boot text items: 13 in the init section (0 to 12) and 5 in the landscape
 * section (13 to 17), 18 in all. Per-language items sit side by side with English first, so an
 * English index plus a language offset gives that language's item. For example,
 * LANDSCAPE_WARNING_EN 13 plus GERMAN_OFFSET 3 is 16, which is LANDSCAPE_WARNING_DE.
 */
namespace Bionic
{
    public class BootConstants
    {
        // TEXT CONSTANTS
        public const int SECTION_INIT_COUNT = 13;

        public const int INIT_QUIT_IT = 3;
        public const int LANDSCAPE_WARNING_DE = 16;
        public const int INIT_QUIT_FR = 2;
        public const int INIT_SELECT = 6;

        public const int GERMAN_OFFSET = 3;
        public const int LANDSCAPE_WARNING_ES = 17;
        public const int SPANISH_OFFSET = 4;

        public const int INIT_SELECT_LANGUAGE_DE = 10;

        public const int LANDSCAPE_WARNING_EN = 13;
        public const int SECTION_INIT_END = SECTION_INIT_COUNT - 1;
        public const int INIT_SELECT_LANGUAGE_ES = 11;
        public const int ITALIAN_OFFSET = 2;
        public const int INIT_SELECT_LANGUAGE_EN = 7;
        public const int INIT_FENNEFEN_2007 = 12;

        public const int SECTION_LANDSCAPE_START = SECTION_INIT_END + 1;
        public const int LANDSCAPE_WARNING_IT = 15;
        public const int SECTION_LANDSCAPE_COUNT = 5;
        public const int LANDSCAPE_WARNING_FR = 14;
        public const int FRENCH_OFFSET = 1;
        public const int INIT_SELECT_LANGUAGE_IT = 9;
        public const int INIT_SELECT_LANGUAGE_FR = 8;
        public const int SECTION_LANDSCAPE_END = SECTION_LANDSCAPE_START + SECTION_LANDSCAPE_COUNT - 1;

        public const int INIT_QUIT_DE = 4;
        public const int INIT_LOAD = 0;
        public const int INIT_QUIT_ES = 5;
        public const int INIT_QUIT_EN = 1;
        public const int ENGLISH_OFFSET = 0;
        public const int SECTION_INIT_START = 0;

        public const int LOCALE_COUNT = 1;
        /// <summary>
        /// Equals SECTION_INIT_COUNT plus SECTION_LANDSCAPE_COUNT, so all three must change
        /// together when an item is added.
        /// </summary>
        public const int ITEM_COUNT = 18;

        public const string FILE_NAME = "boot.txt";
        public const long BUNDLE_BYTE_COUNT = 2027;
        public const long FULL_BYTE_COUNT = 1932;
    }
}
