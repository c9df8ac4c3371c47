/*
 * Key code constants and a mapping from raw codes to game actions. Only the four direction codes
 * map to themselves; every other code, FIRE and the number keys included, gives KEY_NONE.
 */
namespace Bionic
{
    public class Canvas
    {
        /// <summary>
        /// Lies outside the range of the other codes and is returned when a code has no action.
        /// </summary>
        public const int KEY_NONE = -11223;
        /// <summary>
        /// KEY_NUM0 to KEY_NUM9 run consecutively, so key - KEY_NUM0 gives the digit.
        /// </summary>
        public const int KEY_NUM0 = 48;
        public const int KEY_NUM1 = 49;
        public const int KEY_NUM2 = 50;
        public const int KEY_NUM3 = 51;
        public const int KEY_NUM4 = 52;
        public const int KEY_NUM5 = 53;
        public const int KEY_NUM6 = 54;
        public const int KEY_NUM7 = 55;
        public const int KEY_NUM8 = 56;
        public const int KEY_NUM9 = 57;
        public const int KEY_STAR = 119;
        public const int KEY_POUND = 120;
        public const int UP = 38;
        public const int DOWN = 40;
        public const int LEFT = 37;
        public const int RIGHT = 39;
        public const int FIRE = 13;
        public const int KEY_SELECT = 0x00A;
        public const int LEFT_SOFTKEY = 112;
        public const int RIGHT_SOFTKEY = 113;
        public const int MIDDLE_SOFTKEY = 4;


        public static int getGameAction(int keyCode)
        {
            switch (keyCode) {
                case UP: return UP;
                case DOWN: return DOWN;
                case LEFT: return LEFT;
                case RIGHT: return RIGHT;
                default: return KEY_NONE;
            }
        }
    }
}
