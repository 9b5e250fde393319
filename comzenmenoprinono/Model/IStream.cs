/*
 * Contract for a service that plays an audio stream from a URL.
 */
namespace com.zenmeno.prinono.Model
{
    public interface IStream
    {
        void PlayStream(string url);
    }    
}
