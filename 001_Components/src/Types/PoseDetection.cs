using UnityEngine;

/// <summary>
/// GPU layout of one person found by PoseDetector (outputBuffer): score, box, and the two
/// key points that place the body region (hip center and the point above the head).
/// </summary>
public struct PoseDetection
{
    public float score;
    public Vector2 center;
    public Vector2 extent;
    public Vector2 hipCenter;
    public Vector2 bodyTop;
}
