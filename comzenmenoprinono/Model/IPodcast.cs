/*
 * Factory contract returning a player for either a local file name or a remote link.
 */
namespace com.zenmeno.prinono.Model
{
    public interface IPodcast
    {
        IPlayer GetPlayer(string filename);
    }
}
