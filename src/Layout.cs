/*
 * Gathers layout numbers for the game's screens as sbyte constants: a cap of five menu items and
 * five options items, plus offsets for titles, text, images, borders, the HUD and the softkeys.
 * Each value is built into the code that reads it, so a change needs those callers rebuilt.
 */
namespace Bionic
{
    public class Layout
    {
        /// <summary>
        /// A const sbyte cannot go above 127, so a larger offset or item count will not compile
        /// until the type is widened.
        /// </summary>
        public const sbyte MAX_MENU_ITEMS = 5;
        public const sbyte MAX_OPTIONS_ITEMS = 5;
        public const sbyte LANGUAGE_TITLE_OFFSET = 20;
        public const sbyte LANGUAGE_TEXT_RATIO = 6;
        public const sbyte LANGUAGE_TEXT_OFFSET = 0;
        public const sbyte TITLE_IMAGE_OFFSET = 0;
        public const sbyte OPTIONS_TITLE_OFFSET = 20;
        public const sbyte ABOUT_TITLE_OFFSET = 20;
        public const sbyte ABOUT_TEXT_OFFSET = 40;
        public const sbyte HELP_TITLE_OFFSET = 20;
        public const sbyte QUESTION_TEXT_OFFSET = 10;
        public const sbyte BRIEF_TITLE_OFFSET = 20;
        public const sbyte BRIEF_IMAGE_OFFSET = 10;
        public const sbyte BRIEF_BORDER_OFFSET = 10;
        public const sbyte BRIEF_TEXT_OFFSET = 10;
        public const sbyte STAGE_SELECT_OFFSET = 5;
        public const sbyte STAGE_SELECT_MAP_OFFSET = 0;
        public const sbyte STAGE_SELECT_TEXT_OFFSET = 5;
        public const sbyte STAGE_CLEAR_TEXT_OFFSET = 10;
        public const sbyte ENDING_TEXT_OFFSET = 10;
        public const sbyte HELP_TEXT_OFFSET = 9;
        public const sbyte CONFIG_TITLE_OFFSET = 20;

        public const sbyte GAME_HUD_TOP_OFFSET    = 0;
        public const sbyte GAME_HUD_BOTTOM_OFFSET = 0;
        public const sbyte GAME_SOFTKEY_OFFSET = 10;
    }
}
