/*
 * Fixes the device profile as constants: negative key codes for the softkeys, fire and the four
 * directions, a 128 by 160 screen, timing values, and switches for sound, vibration, garbage
 * collection, interrupts, splash animation and key configuration. Being const, each value is
 * copied into every place that reads it, so a change takes effect only once those callers are
 * rebuilt.
 */
namespace Bionic
{
    //=========================================================================
    //-- Note: These are contants for the PC emulator.  Please leave in these
    //-- values when the build goes to the phone team.
    //=========================================================================
    public class PhoneConstants
    {
        public const int    SCREEN_TYPE  = 1;
        /// <summary>
        /// The eight key codes run from -1 to -8 with no repeats, so each one can be its own case
        /// label in a single switch.
        /// </summary>
        public const int LEFT_SOFTKEY = -6;
        public const int RIGHT_SOFTKEY = -7;
        public const int MIDDLE_SOFTKEY = -8;
        public const int FIRE = -5;
        public const int UP = -1;
        public const int DOWN = -2;
        public const int LEFT = -3;
        public const int RIGHT = -4;

        public const int SCREEN_WIDTH = 128;
        public const int SCREEN_HEIGHT = 160;
        public const int LOGO_TIME    = 3000;
        /// <summary>
        /// A branch that tests a flag set to false is unreachable, so flipping a flag changes which
        /// code paths are live.
        /// </summary>
        public const bool ENABLE_SOUND         = true;
        public const bool ENABLE_VOLUME        = true;
        public const uint DEFAULT_VOLUME       = 100;
        public const bool ENABLE_VIBRATION     = false;
        public const int  VIBRATE_LENGTH       = 100;
        public const bool GARBAGE_COLLECT      = false;
        public const bool USE_CALL_SERIALLY    = false;
        public const bool MANUAL_INTERRUPT     = false;
        public const int  INTERRUPT_TIME       = 2000;
        public const bool MULTIPLE_KEYPRESS    = true;
        // lower the FPS for a lower end phone
        public const int FPS                   = 15;
        public const bool USE_COMMAND_SOFTKEYS  = false;
        public const int ARROW_HEIGHT = 5;

        // screen size check
        public const bool SCREEN_SIZE_CHECK     = true;
        public const bool HAS_BROWSER_SUPPORT   = true;

        // animation splash
        public const bool ANIMATED_SPLASH   = true;
        public const int  ANIMATION_FREQUENCY = 2;

        public const bool PLAIN_SPINNER    =false;
        public const bool NOSOUND          = false;
        public const bool ENABLE_SFX       = false;
        public const bool REDUCED_SFX      = true;
        public const bool ENABLE_KEY_CONFIG = false;
    }
}
