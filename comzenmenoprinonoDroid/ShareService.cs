using System;
using Android.App;
using Android.Views;
using Xamarin.Forms;
using com.zenmeno.prinono.Droid;
using com.zenmeno.prinono.Model;
using Xamarin.Essentials;
using System.IO;
using System.Drawing;

[assembly: Dependency(typeof(ShareService))]
namespace com.zenmeno.prinono.Droid
{
    public class ShareService : IShareService
    {
        public async void ShareAudio(string audiofile)
        {                                        
            // Retrieve the application files path.
            string storagePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            // Get the path for our custom dir file name.
            string subStoragePath = Path.Combine(storagePath, "..", "Library");
            subStoragePath = Path.Combine(subStoragePath, Path.GetDirectoryName(audiofile));

            // Create the Audios directory if it doesn't exist.
            if (!Directory.Exists(subStoragePath))
            {
                Directory.CreateDirectory(subStoragePath);
            }

            // Files.
            string destFile = Path.Combine(subStoragePath, Path.GetFileName(audiofile));

            // Check if the destination file doesn't exists yet.
            if (!File.Exists(destFile))
            {
                // Open our source file stream to copy.
                using (var sr = new StreamReader(Android.App.Application.Context.Assets.Open(audiofile)))
                {
                    // Copy the source into memory and write it to our destination file.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        sr.BaseStream.CopyTo(ms);
                        var content = ms.ToArray();
                        File.WriteAllBytes(destFile, content);
                        destFile = "file://" + Path.Combine(subStoragePath, Path.GetFileName(audiofile));                        
                    }                                          
                }
            }
            // Parse file to Uri.
            var uri = Android.Net.Uri.Parse(destFile);            

            // Share Audio using native sharing display system.
            await Share.RequestAsync(new ShareFileRequest()
            {
                Title = "Condividi Audio La Zanzara",
                File = new ShareFile(Path.Combine(subStoragePath, Path.GetFileName(audiofile))),                
                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                        ? new System.Drawing.Rectangle(0, 20, 0, 0)
                        : System.Drawing.Rectangle.Empty
            });
        }
    }
}
