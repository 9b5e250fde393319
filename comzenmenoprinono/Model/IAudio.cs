/*
 * Contract for a service that plays an audio file named by the caller.
 */
namespace com.zenmeno.prinono.Model
{
    public interface IAudio
    {
        void PlayAudioFile(string fileName);
    }
}
