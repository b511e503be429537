using UnityEngine;

/// <summary>
/// One object found by YoloDetector: class index and box corners in 0..1 of the source texture
/// (p0 the lower, p1 the upper corner, origin at the bottom left).
/// </summary>
public struct YoloDetectionData
{
    public int category;
    public Vector2 p0;
    public Vector2 p1;
}
