using UnityEngine;

/// <summary>
/// One face found by FaceDetector, in 0..1 of the source texture (origin at the bottom left):
/// box center and size, and the eyes FaceRegion turns the crop by.
/// </summary>
public struct Detection
{
    public float score;
    public Vector2 center;
    public Vector2 extent;
    public Vector2 leftEye;
    public Vector2 rightEye;
}
