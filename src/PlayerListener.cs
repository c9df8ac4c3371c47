namespace Bionic
{
    /// <summary>
    /// Receives events from a Bionic.MediaPlayer instance.
    /// </summary>
    public interface PlayerListener
    {
        void playerUpdate(Bionic.MediaPlayer mediaPlayer, string playerEvent);
    }
}
