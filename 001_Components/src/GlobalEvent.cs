/*
 * Plain event payloads passed through the framework's event system. Each class implements IEvent,
 * has a parameterless constructor plus one that fills its fields, and carries its data in public
 * fields with no logic. UpdateTextureEvent is the shared description of a frame.
 * FaceRecognitionEvent and YoloDetectEvent embed one, so a handler can read the frame's type,
 * current time and duration alongside the detections. The constructors store the given arrays,
 * lists and dictionaries by reference and do not copy them.
 */
using Components.Extensions;
using Components.Framework;
using System.Collections.Generic;
using UnityEngine;

public class BlendShapeEvent : IEvent
{
    /// <summary>
    /// Starts as an empty dictionary; the second constructor replaces it with the caller's
    /// dictionary, which may be null.
    /// </summary>
    public Dictionary<string, float> m_values = new Dictionary<string, float>();

    public BlendShapeEvent()
    {
    }

    public BlendShapeEvent(Dictionary<string, float> values)
    {
        m_values = values;
    }
}

public class BodyPoseEvent : IEvent
{
    public Vec4[] m_coords;

    public int m_index;

    public PoseDetection m_detect;

    public BodyPoseEvent()
    {
    }

    public BodyPoseEvent(Vec4[] coord, PoseDetection detect, int index = 0)
    {
        SetData(coord, detect, index);
    }

    /// <summary>
    /// Lets one instance be refilled and sent again; the constructor goes through it too, and index
    /// defaults to 0.
    /// </summary>
    public void SetData(Vec4[] coord, PoseDetection detect, int index = 0)
    {
        m_coords = coord;
        m_detect = detect;
        m_index = index;
    }
}

public class FaceMeshEvent : IEvent
{
    public Vector4[] m_coords;

    public FaceMeshEvent()
    {
    }

    public FaceMeshEvent(Vector4[] coord)
    {
        m_coords = coord;
    }
}

public class FaceRecognitionEvent : IEvent
{
    public string m_id;

    public List<FaceRecognition> m_data;

    public UpdateTextureEvent m_textureData;

    public FaceRecognitionEvent()
    {
    }

    /// <summary>
    /// m_textureData supplies the frame type and timing that the detection handlers switch on, and
    /// those handlers read it without a null check.
    /// </summary>
    public FaceRecognitionEvent(string id, List<FaceRecognition> data, UpdateTextureEvent textureData)
    {
        m_id = id;
        m_data = data;
        m_textureData = textureData;
    }
}

public class FastPoseData : IEvent
{
    public Vector2[] m_coords;

    public FastPoseData()
    {
    }

    public FastPoseData(Vector2[] coord)
    {
        m_coords = coord;
    }
}

public class HomeTabEvent : IEvent
{
    public int m_panelIndex;

    public HomeTabEvent()
    {
    }

    public HomeTabEvent(int panelIndex)
    {
        m_panelIndex = panelIndex;
    }
}

public class SeekVideoEvent : IEvent
{
    public float m_time;

    public SeekVideoEvent()
    {
    }

    public SeekVideoEvent(float time)
    {
        m_time = time;
    }
}

public class StartGameStatEvent : IEvent
{
    public int m_stat;

    public StartGameStatEvent()
    {
    }

    public StartGameStatEvent(int stat)
    {
        m_stat = stat;
    }
}

public class UpdateTextureEvent : IEvent
{
    public string m_id;

    public Texture m_texture;

    public int m_vflip;

    public double m_duration;

    public double m_currentTime;

    public int m_durationFrames;

    public int m_currentFrame;

    /// <summary>
    /// Defaults to FrameUpdate, so an event built with the parameterless constructor describes an
    /// ordinary frame unless its type is set.
    /// </summary>
    public UpdateTextureEventType m_type = UpdateTextureEventType.FrameUpdate;

    public UpdateTextureEvent()
    {
    }

    public UpdateTextureEvent(string id, Texture texture, UpdateTextureEventType type)
    {
        m_id = id;
        m_texture = texture;
        m_type = type;
    }
}

public class YoloDetectEvent : IEvent
{
    public string m_id;

    public List<YoloDetectionData> m_data;

    public UpdateTextureEvent m_textureData;

    public YoloDetectEvent()
    {
    }

    /// <summary>
    /// The detection handlers read m_textureData.m_type and its timing directly, so this must not
    /// be null when the event is sent.
    /// </summary>
    public YoloDetectEvent(string id, List<YoloDetectionData> data, UpdateTextureEvent textureData)
    {
        m_id = id;
        m_data = data;
        m_textureData = textureData;
    }
}
