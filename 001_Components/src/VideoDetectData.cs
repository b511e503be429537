/*
 * Collects per-frame detection results for one video, saves them as JSON and turns them into time
 * ranges. During analysis, AddDetectData, or a caller filling m_frameDatas directly, appends one
 * DetectFrameData per frame with a match. Completed then sorts the frames by time, records the
 * file size, publishes the object through GlobalData and writes the JSON to the given path. Parse
 * and GetCategoryTimes merge frames that lie less than interval seconds apart into ranges. Both
 * clear and refill the same private list and return it, so a later call changes the list that an
 * earlier call returned.
 */
using Components.Extensions;
using Components.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class VideoDetectData
{
    public string m_path;

    public long m_size;

    public double m_duration;

    public List<DetectFrameData> m_frameDatas = new List<DetectFrameData>();

    private List<Vector2> m_times = new List<Vector2>();

    /// <summary>
    /// Records at most one detection per frame: the first item whose category is a key of
    /// supportClass. Later matching items in the same frame are not added, and a frame with no
    /// supported item adds nothing.
    /// </summary>
    public void AddDetectData(YoloDetectEvent data, Dictionary<int, bool> supportClass)
    {
        if (data.m_data == null)
        {
            return;
        }
        DetectFrameData detectFrameData = null;
        foreach (YoloDetectionData item in data.m_data)
        {
            int value = (int)item.category;
            if (supportClass.ContainsKey(value) && detectFrameData == null)
            {
                detectFrameData = new DetectFrameData();
                detectFrameData.m_time = (float)data.m_textureData.m_currentTime;
                detectFrameData.m_detectObjectDatas.Add(new DetectObjectData(value, item.p0, item.p1));
            }
        }
        if (detectFrameData != null)
        {
            m_frameDatas.Add(detectFrameData);
        }
    }

    public void Completed(string path)
    {
        // Sorts ascending by m_time; the comparer never reports two times as equal.
        m_frameDatas.Sort((DetectFrameData v1, DetectFrameData v2) => (!(v1.m_time >= v2.m_time)) ? (-1) : 1);
        // The size is read from m_path, not from the output path argument, so m_path must name an
        // existing file.
        FileInfo fileInfo = new FileInfo(m_path);
        m_size = fileInfo.Length;
        string text = UltimateJson.JsonObject.Serialise(this);
        GlobalData.VideoDetectData = this;
        NativePersistent.WriteTextToFile(text, path);
    }

    /// <summary>
    /// Returns ranges as fractions of m_duration, which must be set and nonzero. Example with
    /// interval 3, duration 10 and frames at 1, 2 and 6: the range (1,1) grows to (1,2). Frame 6
    /// lies 4 seconds past 2, so (0.1,0.2) is added and (6,6) is opened. At the end, that
    /// single-point range is widened to (6,6.5), giving (0.6,0.65).
    /// </summary>
    public List<Vector2> Parse(int interval = 3)
    {
        m_times.Clear();
        // (-1,-1) marks that no range is open yet.
        Vector2 zero = new Vector2(-1f, -1f);
        foreach (DetectFrameData frameData in m_frameDatas)
        {
            if (zero.x < 0f && zero.y < 0f)
            {
                zero.x = frameData.m_time;
                zero.y = frameData.m_time;
                continue;
            }
            if (frameData.m_time - zero.y < (float)interval)
            {
                zero.y = frameData.m_time;
                continue;
            }
            // This frame closes the range and opens the next one.
            if (zero.x >= 0f && zero.y >= 0f)
            {
                if (zero.x == zero.y)
                {
                    zero.y += 0.5f;
                }
                m_times.Add(new Vector2((float)((double)zero.x / m_duration), (float)((double)zero.y / m_duration)));
                zero = new Vector2(frameData.m_time, frameData.m_time);
            }
        }
        if (zero.x >= 0f && zero.y >= 0f)
        {
            if (zero.x == zero.y)
            {
                zero.y += 0.5f;
            }
            m_times.Add(new Vector2((float)((double)zero.x / m_duration), (float)((double)zero.y / m_duration)));
        }
        return m_times;
    }

    /// <summary>
    /// Uses the same merging as Parse, but only over frames that hold at least one object of the
    /// given category. The ranges stay in seconds, and single frames get no half-second widening.
    /// </summary>
    public List<Vector2> GetCategoryTimes(int category, int interval = 3)
    {
        m_times.Clear();
        Vector2 vector = new Vector2(-1f, -1f);
        bool flag = false;
        foreach (DetectFrameData frameData in m_frameDatas)
        {
            flag = false;
            foreach (DetectObjectData detectObjectData in frameData.m_detectObjectDatas)
            {
                if (detectObjectData.m_category == category)
                {
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                if (vector.x < 0f && vector.y < 0f)
                {
                    vector.x = frameData.m_time;
                    vector.y = frameData.m_time;
                }
                else if (!(frameData.m_time - vector.y < (float)interval))
                {
                    if (vector.x >= 0f && vector.y >= 0f)
                    {
                        m_times.Add(new Vector2(vector.x, vector.y));
                        vector = new Vector2(frameData.m_time, frameData.m_time);
                    }
                }
                else
                {
                    vector.y = frameData.m_time;
                }
            }
        }
        if (vector.x >= 0f && vector.y >= 0f)
        {
            m_times.Add(new Vector2(vector.x, vector.y));
        }
        return m_times;
    }

    public void Clean()
    {
        m_frameDatas.Clear();
    }
}
[Serializable]
public class DetectFrameData
{
    public float m_time;

    public List<DetectObjectData> m_detectObjectDatas = new List<DetectObjectData>();
}
[Serializable]
public class DetectObjectData
{
    public int m_category;

    public Vector2 m_point0;

    public Vector2 m_point1;

    public DetectObjectData()
    {
    }

    public DetectObjectData(int category, Vector2 p0, Vector2 p1)
    {
        m_category = category;
        m_point0 = p0;
        m_point1 = p1;
    }
}
