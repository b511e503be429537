using UnityEngine;

public static class MathUtil
{
    /// <summary>
    /// Head angles of the plane through two eye corners (a, b) and the mouth centre (c), each as a
    /// fraction of pi: x pitch, y yaw, z roll (Unity's Euler order). Points are taken with x to the
    /// right and y up; a level face looking along +z gives zero.
    /// </summary>
    public static Vector3 rollPitchYaw(Vector3 a, Vector3 b, Vector3 c)
    {
        // Face axes: right along the eye line, forward the plane's normal, up between them.
        var right = (b - a).normalized;
        var eyeCenter = (a + b) * 0.5f;
        var forward = Vector3.Cross(right, eyeCenter - c).normalized;
        var up = Vector3.Cross(forward, right);

        // Angles of the rotation whose columns are (right, up, forward), taken apart as
        // Ry(yaw) * Rx(pitch) * Rz(roll).
        var pitch = Mathf.Asin(Mathf.Clamp(-forward.y, -1f, 1f));
        var yaw = Mathf.Atan2(forward.x, forward.z);
        var roll = Mathf.Atan2(right.y, up.y);
        return new Vector3(pitch, yaw, roll) / Mathf.PI;
    }

    /// <summary>
    /// Intersection over union of two boxes given by their lower and upper corners.
    /// </summary>
    public static float IoU(Vector2 p0, Vector2 p1, Vector2 q0, Vector2 q1)
    {
        var w = Mathf.Min(p1.x, q1.x) - Mathf.Max(p0.x, q0.x);
        var h = Mathf.Min(p1.y, q1.y) - Mathf.Max(p0.y, q0.y);
        if (w <= 0 || h <= 0)
            return 0;
        var inter = w * h;
        var union = (p1.x - p0.x) * (p1.y - p0.y) + (q1.x - q0.x) * (q1.y - q0.y) - inter;
        return inter / union;
    }
}
