/*
 * Callback through which an implementer is told of a media player event as a string.
 */
namespace Bionic
{
    public interface PlayerListener
    {
        void playerUpdate(MediaPlayer mediaPlayer, string playerEvent);
    }
}
