/*
 * Contract for a service that lets the user rate the app.
 */
namespace com.zenmeno.prinono.Model
{
    public interface IAppRating
    {
        void RateApp();
    }
}
