/*
 * Lifecycle states of an episode item that drive its play, pause, resume and image choices.
 */
namespace com.zenmeno.prinono.Model
{
    public enum PodcastState
    {
        Idle,
        Playing,
        Paused,
        Downloading
    }
}
