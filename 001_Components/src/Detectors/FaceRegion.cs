using Components;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// The square crop around a detected face, turned so the eyes lie level. CropMatrix maps the
/// crop's 0..1 square onto the face in 0..1 of the source texture.
/// </summary>
public class FaceRegion
{
    /// <summary>
    /// The crop's side is this many times the face box's longer side.
    /// </summary>
    const float CROP_SCALE = 1.5f;
    const float BOX_BETA = 1.5f;
    const float BOX_MIN_CUTOFF = 1.0f;
    const float ANGLE_BETA = 0.1f;
    const float ANGLE_MIN_CUTOFF = 1.0f;

    /// <summary>
    /// One Euro filters over time: box (center x, center y, width, height) and eye-line angle.
    /// </summary>
    Float4Filter _box = new Float4Filter(BOX_BETA, BOX_MIN_CUTOFF);
    FloatFilter _angle = new FloatFilter(ANGLE_BETA, ANGLE_MIN_CUTOFF);
    bool _smoothing;

    public Matrix4x4 CropMatrix { get; private set; } = Matrix4x4.identity;

    /// <summary>
    /// Builds CropMatrix from the detection; smooth filters it with the earlier ones (one face
    /// over time), otherwise the detection is taken as it is. An empty box changes nothing and
    /// answers false.
    /// </summary>
    public bool TryUpdateWithDetection(Detection detection, bool smooth)
    {
        if (detection.extent.x <= 0 || detection.extent.y <= 0)
        {
            return false;
        }
        var box = new float4(detection.center.x, detection.center.y, detection.extent.x, detection.extent.y);
        var eyes = detection.leftEye - detection.rightEye;
        var angle = Mathf.Atan2(eyes.y, eyes.x);
        if (smooth)
        {
            // The first smoothed detection starts the filters at its own value.
            _box = _smoothing ? _box.Next(box, Time.deltaTime) : new Float4Filter(_box, box);
            _angle = _smoothing ? _angle.Next(angle, Time.deltaTime) : new FloatFilter(_angle, angle);
            _smoothing = true;
            box = _box.Value;
            angle = _angle.Value;
        }

        var size = Mathf.Max(box.z, box.w) * CROP_SCALE;
        // Crop center (0.5, 0.5) lands on the box center; the crop's x axis runs along the eyes.
        CropMatrix = Matrix4x4.TRS(new Vector3(box.x, box.y, 0), Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg), new Vector3(size, size, 1))
                     * Matrix4x4.Translate(new Vector3(-0.5f, -0.5f, 0));
        return true;
    }
}
