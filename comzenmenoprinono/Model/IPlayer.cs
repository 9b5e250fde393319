/*
 * Player contract used by OfflineFeedItem: play, pause, resume, stop, seek by an amount, duration,
 * current time read as seconds, and ready and complete events.
 */
using System;
namespace com.zenmeno.prinono.Model
{
    public interface IPlayer
    {  
        void Play();
        void Pause();
        void Resume();
        TimeSpan TrackDuration { get; }
        bool IsPlaying { get; }
        bool IsPaused { get; }
        event EventHandler OnReady;
        event EventHandler OnComplete;
        void SeekForward(int timestamp);
        void SeekBack(int timestamp);
        void Stop();
        double CurrentTime { get; }
    }
}
