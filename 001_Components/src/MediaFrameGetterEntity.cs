/*
 * Turns video playback into a stream of vertically flipped frame textures sent as
 * UpdateTextureEvent. When the first frame is ready it sends a FirstFrameReady event with duration
 * and frame counts. Frames then arrive one of two ways. If the OS string starts with "Windows 10",
 * a chain runs where each finished seek sends the frame and seeks interval seconds further.
 * Otherwise OnUpdate sends a frame once playback time has moved past interval since the last one.
 * FinishedPlaying sends a Finished event with no texture.
 */
using System;
using UnityEngine;
using Components.Framework;
using Components.Framework.ECS;
using RenderHeads.Media.AVProVideo;
using UnityEngine.Events;
using Components.Extensions;


public class MediaFrameGetterEntity : Entity
{
    public MediaPlayer m_mediaPlayer;
    /// <summary>
    /// One instance is reused by every send, so fields a given event type does not set keep earlier
    /// values; FrameUpdate events still carry the duration set at FirstFrameReady.
    /// </summary>
    private UpdateTextureEvent m_updateTextureEvent;
    /// <summary>
    /// Seconds between sent frames; with the default -1, SeekRelative never seeks and OnUpdate
    /// sends unless time has gone back by a second or more.
    /// </summary>
    public float interval = -1;
    public float m_rate = 2;
    private Texture m_currentTexture;
    /// <summary>
    /// Playback time of the last frame sent from OnUpdate.
    /// </summary>
    private double m_preDuration = 0;
    private string m_systemVersion;
    public Shader m_shader;
    private Material _mat_preprocess;
    private RenderTexture _vewRT;
    protected override void Awake()
    {
        base.Awake();
        m_updateTextureEvent = new UpdateTextureEvent();
        m_updateTextureEvent.m_id = m_ClassId;
        m_mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
        m_systemVersion = SystemInfo.operatingSystem;
        // Playback rate is raised only where frames are sampled per update rather than by seeking.
        if (!m_systemVersion.StartsWith("Windows 10")) {
            m_mediaPlayer.PlaybackRate = m_rate;
        }
        _mat_preprocess = new Material(m_shader);
    }
    private void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.FirstFrameReady:
                m_updateTextureEvent.m_texture = VFlip(m_mediaPlayer.TextureProducer.GetTexture());
                m_updateTextureEvent.m_type = UpdateTextureEventType.FirstFrameReady;
                m_updateTextureEvent.m_duration = m_mediaPlayer.Info.GetDuration();
                m_updateTextureEvent.m_durationFrames = m_mediaPlayer.Info.GetDurationFrames();
                m_updateTextureEvent.m_currentFrame = m_mediaPlayer.Control.GetCurrentTimeFrames();
                m_updateTextureEvent.m_currentTime = m_mediaPlayer.Control.GetCurrentTime();
                this.SendEvent<UpdateTextureEvent>(m_updateTextureEvent);
                // Starts the seek chain on Windows 10; elsewhere per-update sampling begins.
                if (m_systemVersion.StartsWith("Windows 10")) {
                    SeekRelative(interval);
                } else {
                    this.RegisterEntityOnUpdate();
                }
                break;
            case MediaPlayerEvent.EventType.FinishedSeeking:
                // Each finished seek sends the frame at the new time and requests the next seek,
                // so the chain runs until SeekRelative declines to seek.
                if (m_systemVersion.StartsWith("Windows 10") && HasValidTexture())
                {
                    SendTexture();
                    SeekRelative(interval);
                }
                break;
            case MediaPlayerEvent.EventType.Started:
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                m_updateTextureEvent.m_texture = null;
                m_updateTextureEvent.m_type = UpdateTextureEventType.Finished;
                if (!m_systemVersion.StartsWith("Windows 10")) {
                    this.UnRegisterEntityOnUpdate();
                }
                this.SendEvent<UpdateTextureEvent>(m_updateTextureEvent);
                break;
        }
    }
     
    /// <summary>
    /// Draws the texture into _vewRT through the shader and returns that same render texture, so
    /// each call overwrites the image held by earlier events.
    /// </summary>
    private Texture VFlip(Texture tex) {
         if (null == _vewRT) {
             _vewRT = new RenderTexture(tex.width, tex.height, 0);
         }

         // The matrix columns map a point (x, y) to (x, 1 - y); for example y 0.25 becomes 0.75,
         // flipping the 0..1 range vertically.
         _mat_preprocess.SetMatrix("_Xform", new Matrix4x4(new Vector4(1.0f, 0.0f, 0.0f, 0.0f),
                                                         new Vector4(0.0f, -1.0f, 0.0f, 0.0f),
                                                         new Vector4(0.0f, 0.0f, 1.0f, 0.0f),
                                                         new Vector4(0.0f, 1.0f, 0.0f, 1.0f)));
         Graphics.Blit(tex, _vewRT, _mat_preprocess, 0);
         return _vewRT;
     }
    //相对当前时间偏移指定秒数
     public void SeekRelative(float deltaTime)
     {
         // Zero or negative offsets do nothing.
         if (m_mediaPlayer && m_mediaPlayer.Control != null && deltaTime > 0)
         {
             var range = GetTimelineRange();
             double target = m_mediaPlayer.Control.GetCurrentTime() + deltaTime;
             target = Math.Max(target, range.startTime);
             // Clamps to the timeline; with start 0, duration 10 and current 9.5 plus 1, the
             // target becomes 10. At the end no seek is made, which ends the seek chain.
             target = Math.Min(target, range.startTime + m_updateTextureEvent.m_duration);
             if (target > m_mediaPlayer.Control.GetCurrentTime())
                 m_mediaPlayer.Control.Seek(target);
         }
     }
 
     /// <summary>
     /// Falls back to an empty 0..0 range when the player has no info object.
     /// </summary>
     private TimeRange GetTimelineRange()
     {
         if (m_mediaPlayer.Info != null)
         {
             return Helper.GetTimelineRange(m_mediaPlayer.Info.GetDuration(), m_mediaPlayer.Control.GetSeekableTimes());
         }

         return new TimeRange {startTime = 0, endTime = 0};
     }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_mediaPlayer.CloseMedia();

        // Clearing the last sent time lets a later playback start sampling from time 0.
        m_preDuration = 0;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void SendTexture()
    {
        m_currentTexture = VFlip(m_mediaPlayer.TextureProducer.GetTexture());
        if (null == m_currentTexture) {
            return;
        }

        double currentTime = m_mediaPlayer.Control.GetCurrentTime();

        m_updateTextureEvent.m_texture = m_currentTexture;
        // Only type, time and frame are refreshed here; duration stays as set at FirstFrameReady.
        m_updateTextureEvent.m_type = UpdateTextureEventType.FrameUpdate;
        m_updateTextureEvent.m_currentFrame = m_mediaPlayer.Control.GetCurrentTimeFrames();
        m_updateTextureEvent.m_currentTime = currentTime;
        this.SendEvent<UpdateTextureEvent>(m_updateTextureEvent);
    }

    public override void OnUpdate(float deltaTime)
    {
        double cur = m_mediaPlayer.Control.GetCurrentTime();
        // With interval 0.5 and a last send at 2.0, time 2.4 sends nothing, while 2.6 sends and
        // becomes the new reference.
        if (cur - m_preDuration > interval) {
            m_preDuration = cur;
            if (HasValidTexture())
            {
                SendTexture();
            }
        }
    }

    public bool HasValidTexture()
    {
        return Application.isPlaying &&
               m_mediaPlayer != null &&
               m_mediaPlayer.TextureProducer != null &&
               m_mediaPlayer.TextureProducer.GetTexture() != null;
    }
}
