using System;
using System.Collections.Generic;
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

    /// <summary>
    /// The scale that pads the texture's shorter side to a square, as in PoseLandmarker.
    /// </summary>
    public static Vector2 PadScale(Texture texture)
    {
        return new Vector2(Mathf.Max((float)texture.height / texture.width, 1.0f), Mathf.Max(1.0f, (float)texture.width / texture.height));
    }

    /// <summary>
    /// From 0..1 of the padded input (y down) to 0..1 of the source texture (y up).
    /// </summary>
    public static Vector2 ToSource(Vector2 p, Vector2 padScale)
    {
        return new Vector2((p.x - 0.5f) * padScale.x + 0.5f, 0.5f - (p.y - 0.5f) * padScale.y);
    }

    /// <summary>
    /// Non-max suppression: adds the candidates to kept best first, leaving out each that
    /// overlaps one kept before it.
    /// </summary>
    public static void Suppress<T>(List<(float score, T item)> candidates, Func<T, T, bool> overlaps, List<T> kept)
    {
        candidates.Sort((a, b) => b.score.CompareTo(a.score));
        foreach (var (_, candidate) in candidates)
        {
            if (!kept.Exists(k => overlaps(candidate, k)))
                kept.Add(candidate);
        }
    }
}
