// Stand-in for AVPro Video's MediaPlayer (RenderHeads asset, not available here): a plain player of MP4
// files that decodes nothing; its frames are blank textures of the video's size, its clock advances by
// deltaTime x PlaybackRate while playing, and its events are raised from its own frame update.
using System;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaInfo
    {
        double GetDuration();

        int GetDurationFrames();
    }

    public interface IMediaControl
    {
        void Seek(double time);

        double GetCurrentTime();

        int GetCurrentTimeFrames();

        TimeRange[] GetSeekableTimes();
    }

    public interface ITextureProducer
    {
        Texture GetTexture();
    }

    public class MediaPlayer : MonoBehaviour, IMediaInfo, IMediaControl, ITextureProducer
    {
        private MediaPlayerEvent m_Events;
        private Mp4Header m_Media;
        private bool m_AutoPlay, m_Playing, m_Seeked;
        private double m_Time;
        private Texture2D m_Frame;

        public float PlaybackRate { get; set; } = 1f;

        public MediaPlayerEvent Events => m_Events ??= new MediaPlayerEvent();

        public IMediaInfo Info => this;

        public IMediaControl Control => this;

        public ITextureProducer TextureProducer => this;

        /// <summary>Opens the file and reads its header; the first frame and the events follow in the next frame update.</summary>
        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            CloseMedia();
            try
            {
                m_Media = Mp4Header.Read(path.GetResolvedFullPath());
            }
            catch (IOException)
            {
            }
            m_AutoPlay = autoPlay;
            return m_Media != null;
        }

        public void CloseMedia()
        {
            m_Media = null;
            m_Frame = null;
            m_Playing = m_Seeked = false;
            m_Time = 0;
        }

        private void Update()
        {
            if (m_Media == null) return;
            if (m_Frame == null)
            {
                m_Frame = new Texture2D(m_Media.Width, m_Media.Height);
                m_Playing = m_AutoPlay;
                if (m_Playing) Raise(MediaPlayerEvent.EventType.Started);
                if (m_Media != null) Raise(MediaPlayerEvent.EventType.FirstFrameReady);
                return;
            }
            if (m_Seeked)
            {
                m_Seeked = false;
                Raise(MediaPlayerEvent.EventType.FinishedSeeking);
            }
            if (m_Playing && m_Media != null)
            {
                m_Time += Time.deltaTime * PlaybackRate;
                if (m_Time < m_Media.Duration) return;
                m_Time = m_Media.Duration;
                m_Playing = false;
                Raise(MediaPlayerEvent.EventType.FinishedPlaying);
            }
        }

        private void Raise(MediaPlayerEvent.EventType type) => Events.Invoke(this, type, ErrorCode.None);

        double IMediaInfo.GetDuration() => m_Media?.Duration ?? 0;

        int IMediaInfo.GetDurationFrames() => m_Media?.FrameCount ?? 0;

        /// <summary>Moves the clock at once; FinishedSeeking comes in the next frame update.</summary>
        void IMediaControl.Seek(double time)
        {
            if (m_Media == null) return;
            m_Time = Math.Clamp(time, 0, m_Media.Duration);
            m_Seeked = true;
        }

        double IMediaControl.GetCurrentTime() => m_Time;

        int IMediaControl.GetCurrentTimeFrames() =>
            m_Media == null || m_Media.Duration <= 0 ? 0 : Math.Min((int)(m_Time * m_Media.FrameCount / m_Media.Duration), m_Media.FrameCount - 1);

        TimeRange[] IMediaControl.GetSeekableTimes() =>
            m_Media == null ? new TimeRange[0] : new[] { new TimeRange { startTime = 0, endTime = m_Media.Duration } };

        Texture ITextureProducer.GetTexture() => m_Frame;
    }
}
