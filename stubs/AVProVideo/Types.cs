// Stand-in for AVPro Video's media paths, events, error codes and timeline helper (RenderHeads asset, not
// available here).
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType
    {
        AbsolutePathOrURL,
    }

    public class MediaPath
    {
        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
        }

        public string Path { get; }

        internal string GetResolvedFullPath() => System.IO.Path.GetFullPath(Path);
    }

    public enum ErrorCode
    {
        None,
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            Started,
            FirstFrameReady,
            FinishedSeeking,
            FinishedPlaying,
        }
    }

    public struct TimeRange
    {
        public double startTime;
        public double endTime;
    }

    public static class Helper
    {
        /// <summary>The whole media when its duration is known, else the span the seekable ranges cover.</summary>
        public static TimeRange GetTimelineRange(double duration, TimeRange[] seekable)
        {
            if (duration > 0) return new TimeRange { startTime = 0, endTime = duration };
            var range = new TimeRange();
            for (int i = 0; i < seekable.Length; i++)
            {
                range.startTime = i == 0 ? seekable[i].startTime : System.Math.Min(range.startTime, seekable[i].startTime);
                range.endTime = System.Math.Max(range.endTime, seekable[i].endTime);
            }
            return range;
        }
    }
}
