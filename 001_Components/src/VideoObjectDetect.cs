/*
 * Pooled entity that records the frames of one video in which YoloDetectEvent detections of chosen
 * categories appear. While enabled, it handles YoloDetectEvent for its own id. On the first frame
 * it resets and primes VideoDetectData; on each later frame it appends filtered detections and
 * reports progress; on the finished event it saves the data under VideoDetect and despawns.
 * Category filtering is left to VideoDetectData.AddDetectData, using the set built from m_classes.
 */
using Components.Extensions;
using Components.Framework;
using Components.Framework.ECS;
using Components.Logger;
using Components.Singleton;
using Components.Utils;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tools.Components.Framework;
using UnityEngine;
using Log = Components.Logger.Log;

public class VideoObjectDetect : Entity
{
    public MediaFrameGetterEntity m_mediaPlayerEntity;

    /// <summary>
    /// Comma-separated category numbers, read once in Awake; a repeated entry makes ToDictionary
    /// throw.
    /// </summary>
    public string m_classes = "0";

    private IUnRegister m_yoloDetectEventUnreg;

    private VideoDetectData m_VideoDetectData;

    private Dictionary<int, bool> m_classesDic;

    private string m_path;

    protected override void Awake()
    {
        base.Awake();
        m_VideoDetectData = new VideoDetectData();
        // Only the keys matter, because AddDetectData tests membership with ContainsKey; every
        // value is true.
        m_classesDic = m_classes.Split(',').ToDictionary((string value) => value.GetValue<int>(), (string value) => true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_yoloDetectEventUnreg = this.RegisterEvent<YoloDetectEvent>(OnYoloDetectEvent);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_yoloDetectEventUnreg.UnRegister();
    }

    public bool LoadMedia(MediaPath path, bool autoPlay = true)
    {
        m_path = path.Path;
        return m_mediaPlayerEntity.m_mediaPlayer.OpenMedia(path, autoPlay);
    }

    private void OnYoloDetectEvent(YoloDetectEvent data)
    {
        try
        {
            if (data.m_id != m_ClassId)
            {
                return;
            }
            switch (data.m_textureData.m_type)
            {
                // Clean runs before the first frame's data is added, so nothing from an earlier
                // run survives.
                case UpdateTextureEventType.FirstFrameReady:
                    m_VideoDetectData.Clean();
                    m_VideoDetectData.AddDetectData(data, m_classesDic);
                    m_VideoDetectData.m_path = m_path;
                    m_VideoDetectData.m_duration = data.m_textureData.m_duration;
                    break;
                case UpdateTextureEventType.FrameUpdate:
                    m_VideoDetectData.AddDetectData(data, m_classesDic);
                    this.SendEvent(new ProgressEvent((int)(100d * data.m_textureData.m_currentTime / data.m_textureData.m_duration), "default"));
                    break;
                case UpdateTextureEventType.Finished:
                    try
                    {
                        // A path such as videos/clip.mp4 gives clip.bytes in the VideoDetect
                        // folder.
                        m_VideoDetectData.Completed(NativePersistent.PathForFile(Path.GetFileNameWithoutExtension(m_path) + ".bytes", "VideoDetect"));
                        this.SendEvent(new ProgressEvent(100, "default"));
                    }
                    finally
                    {
                        // Despawning, also when the results can't be written, disables the entity,
                        // and OnDisable then unregisters this handler.
                        DeSpawn();
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from writing the results, is logged here and not
            // rethrown.
            Log.I("detect error : {0}", ex);
        }
    }

    public static VideoObjectDetect Spawn(Transform parent)
    {
        return PoolManager.Instance.Spawn<VideoObjectDetect>("Prefabs/Entities/VideoObjectDetect", "VideoObjectDetect", parent);
    }

    public void DeSpawn()
    {
        // Seeks back to 0 before the entity goes back to the pool.
        m_mediaPlayerEntity.m_mediaPlayer.Control.Seek(0.0);
        PoolManager.Instance.DeSpawn<VideoObjectDetect>("VideoObjectDetect", this);
    }
}
