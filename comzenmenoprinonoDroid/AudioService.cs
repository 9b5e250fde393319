/*
 * Plays a bundled asset sound once, fire-and-forget. Each call builds its own MediaPlayer from the
 * asset's file descriptor, starts it once preparation finishes and releases it on completion, so
 * overlapping calls play independently.
 */
using Android.Media;
using com.zenmeno.prinono.Model;
using Android.App;
using Android.Content.Res;

[assembly: Xamarin.Forms.Dependency(typeof(com.zenmeno.prinono.Droid.AudioService))]
namespace com.zenmeno.prinono.Droid
{
    public class AudioService : IAudio
    {
        private MediaPlayer podcastPlayer;
        public AudioService()
        {
        }

        public void PlayAudioFile(string fileName)
        {
            MediaPlayer player = new MediaPlayer();

            AssetFileDescriptor fileDescriptoProvider = Application.Context.Assets.OpenFd(fileName);

            player.Prepared += (s, e) => { player.Start(); };
            player.Completion += (s, e) => { player.Release(); };
            // The offset and length select this asset's slice of the packed file that the
            // descriptor points into.
            player.SetDataSource(fileDescriptoProvider.FileDescriptor, fileDescriptoProvider.StartOffset, fileDescriptoProvider.Length);
            // The player keeps its own reference to the data, so the descriptor can close now.
            fileDescriptoProvider.Close();
            player.Prepare();
        }
    }
}
