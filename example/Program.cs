// The start: hands the Android head to the launcher, as Android does on a phone.
// dotnet run --project example -- [--data FOLDER] [--set KEY=VALUE ...]; then type the screen's commands.
return Android.Launcher.Launcher.Run(typeof(com.zenmeno.prinono.Droid.MainActivity).Assembly, args);
