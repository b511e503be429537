/*
 * Entity that runs YOLO detection on textures sent through UpdateTextureEvent and sends the
 * results on as a YoloDetectEvent. Start builds the detector and one event object tagged with
 * m_ClassId. OnEnable and OnDisable add and remove the texture listener, and OnDestroy disposes
 * the detector.
 */
using System.Collections.Generic;
using Components.Framework;
using Components.Framework.ECS;
using Tools.Components.Framework;
using UnityEngine;

public class YoloDetectionEntity : Entity
{
    public YoloDetectionResource m_YoloDetectionResource;
    YoloDetector m_YoloDetector;
    IUnRegister m_updateTextureEventUnregister;
    YoloDetectEvent m_yoloDetectEvent;
    void Start()
    {
        m_YoloDetector = new YoloDetector(m_YoloDetectionResource);
        m_yoloDetectEvent = new YoloDetectEvent();
        m_yoloDetectEvent.m_id = m_ClassId;

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_updateTextureEventUnregister = this.RegisterEvent<UpdateTextureEvent>(OnUpdateTextureEvent);

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_updateTextureEventUnregister.UnRegister();
    }

    private void OnUpdateTextureEvent(UpdateTextureEvent data)
    {
        // Only textures whose id matches this entity's m_ClassId are processed.
        if (data.m_id != m_ClassId)
        {
            return;
        }
        List<YoloDetectionData> detectionDataList = ProcessImage(data.m_texture);
        // The same event object is refilled and sent for every matching texture, so the next
        // texture overwrites what listeners received.
        m_yoloDetectEvent.m_textureData = data;
        m_yoloDetectEvent.m_data = detectionDataList;
        this.SendEvent<YoloDetectEvent>(m_yoloDetectEvent);
    }

    public List<YoloDetectionData> ProcessImage(Texture input)
    {
        return m_YoloDetector.ProcessImage(input, 0);
    }

    private void OnDestroy()
    {
        m_YoloDetector.Dispose();
    }
}
