/*
 * Holds the eight transform codes, 0 to 7, that CCGraphics.drawRegion hands to
 * CCImage.createImage; TRANS_NONE makes drawRegion skip that copy.
 */
namespace Bionic
{
    public class CCSprite
    {
        public const int TRANS_NONE = 0;

        public const int TRANS_MIRROR_ROT180 = 1;

        public const int TRANS_MIRROR = 2;

        public const int TRANS_ROT180 = 3;

        public const int TRANS_MIRROR_ROT270 = 4;

        public const int TRANS_ROT90 = 5;

        public const int TRANS_ROT270 = 6;

        public const int TRANS_MIRROR_ROT90 = 7;

        public CCSprite() { }
    }

}
