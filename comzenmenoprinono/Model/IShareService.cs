/*
 * Contract for a service that shares an audio file given by name.
 */
namespace com.zenmeno.prinono.Model
{
    public interface IShareService
    {
        void ShareAudio(string audiofile);
    }
}
