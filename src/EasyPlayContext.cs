namespace Bionic
{
    /// <summary>
    /// Soft-key images and sound ids that gameMain names: the soft keys are SK_GRAPPLE_N and SK_MENU,
    /// SND_SELECT is the menu sound 8, and the other sounds are effects that playSound drops in play.
    /// </summary>
    public static class EasyPlayContext
    {
        public const int SOFT_POST_GAME = 7;
        public const int SOFT_PAUSE = 4;

        public const int SND_SELECT = 8;
        public const int SND_PLAYER_WHIP = 9;
        public const int SND_PLAYER_WHIP_STOP = 10;
        public const int SND_PLAYER_DEAD = 11;
        public const int SND_PLAYER_DAMAGE = 12;
        public const int SND_WEAPON_SPARK = 13;
    }
}
