/*
 * Pooled entity that runs face matching over a video. It opens the media through its
 * MediaFrameGetterEntity and, while enabled, listens for FaceRecognitionEvent carrying this
 * entity's id. On the first frame it resets its VideoDetectData and stores the path and duration.
 * On each later frame it adds faces whose embedding lies within m_threshold cosine distance of a
 * known embedding in GlobalData, and it reports progress. On the finished event it writes the
 * results and returns the entity to the pool. LoadMedia must run before that event, because the
 * output file name comes from m_path.
 */
using Components.Extensions;
using Components.Framework;
using Components.Framework.ECS;
using Components.Logger;
using Components.Singleton;
using Components.Utils;
using RenderHeads.Media.AVProVideo;
using System;
using System.IO;
using Tools.Components.Framework;
using UnityEngine;
using Log = Components.Logger.Log;

public class VideoFaceDetect : Entity
{
    public MediaFrameGetterEntity m_mediaPlayerEntity;

    /// <summary>
    /// A match needs a cosine distance strictly below this value; raising it accepts less similar
    /// faces.
    /// </summary>
    public float m_threshold = 0.1f;

    private IUnRegister m_yoloDetectEventUnreg;

    private VideoDetectData m_VideoDetectData;

    private string m_path;

    protected override void Awake()
    {
        base.Awake();
        // Created once and reused across spawns from the pool; FirstFrameReady clears it for each
        // run.
        m_VideoDetectData = new VideoDetectData();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_yoloDetectEventUnreg = this.RegisterEvent<FaceRecognitionEvent>(OnFaceRecognitionEvent);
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

    private void OnFaceRecognitionEvent(FaceRecognitionEvent data)
    {
        try
        {
            // Events whose id is not this entity's m_ClassId are ignored.
            if (data.m_id != m_ClassId)
            {
                return;
            }
            switch (data.m_textureData.m_type)
            {
                case UpdateTextureEventType.FirstFrameReady:
                    m_VideoDetectData.Clean();
                    AddDetectData(data);
                    m_VideoDetectData.m_path = m_path;
                    m_VideoDetectData.m_duration = data.m_textureData.m_duration;
                    break;
                case UpdateTextureEventType.FrameUpdate:
                    AddDetectData(data);
                    // Sends progress as an integer percent; for example, 5 s into a 20 s video
                    // gives 25.
                    this.SendEvent(new ProgressEvent((int)(100d * data.m_textureData.m_currentTime / data.m_textureData.m_duration), "default"));
                    break;
                case UpdateTextureEventType.Finished:
                    try
                    {
                        // A path such as videos/clip.mp4 gives clip.bytes in the FaceDetect
                        // folder.
                        m_VideoDetectData.Completed(NativePersistent.PathForFile(Path.GetFileNameWithoutExtension(m_path) + ".bytes", "FaceDetect"));
                        this.SendEvent(new ProgressEvent(100, "default"));
                    }
                    finally
                    {
                        // Returning to the pool, also when the results can't be written, triggers
                        // OnDisable, which unregisters this handler.
                        DeSpawn();
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from writing the results, is logged here and not
            // rethrown.
            Log.I("face detect error : {0}", ex);
        }
    }

    /// <summary>
    /// Each face gets its own DetectFrameData, so a video frame with two matched faces adds two
    /// entries with the same time. A face close to several stored embeddings adds one object per
    /// embedding, using that embedding's m_id as the category.
    /// </summary>
    public void AddDetectData(FaceRecognitionEvent data)
    {
        if (data.m_data == null)
        {
            return;
        }
        DetectFrameData detectFrameData = null;
        foreach (FaceRecognition item in data.m_data)
        {
            foreach (EmbedingData value in GlobalData.Instance.m_faceEmbeding.Values)
            {
                if (value.m_embeding.CosineDistance(item.m_embeding) < m_threshold)
                {
                    if (detectFrameData == null)
                    {
                        detectFrameData = new DetectFrameData();
                    }
                    detectFrameData.m_time = (float)data.m_textureData.m_currentTime;
                    detectFrameData.m_detectObjectDatas.Add(new DetectObjectData(value.m_id.GetValue<int>(), item.m_p0, item.m_p1));
                }
            }
            if (detectFrameData != null)
            {
                m_VideoDetectData.m_frameDatas.Add(detectFrameData);
            }
            // Reset so the next face starts a new entry instead of adding to this one.
            detectFrameData = null;
        }
    }

    public static VideoFaceDetect Spawn(Transform parent)
    {
        return PoolManager.Instance.Spawn<VideoFaceDetect>("Prefabs/Entities/VideoFaceDetect", "VideoFaceDetect", parent);
    }

    public void DeSpawn()
    {
        // Rewinds the player before pooling, so a reused instance is not left where the last video
        // stopped.
        m_mediaPlayerEntity.m_mediaPlayer.Control.Seek(0.0);
        PoolManager.Instance.DeSpawn<VideoFaceDetect>("VideoFaceDetect", this);
    }
}
