/*
 * Stores one recognised face: its embedding and its bounding box, with corners computed as center
 * ± extent/2 and clamped to 0–1.
 */
using UnityEngine;


[System.Serializable]
public class FaceRecognition
{
    public Vector2 m_p0;
    public Vector2 m_p1;
    public float[] m_embeding;
    
    public FaceRecognition(Detection detection,float[] embeding)
    {
        var p0 = Vector2.Max(Vector2.zero, detection.center - detection.extent * 0.5f);
        var p1 = Vector2.Min( Vector2.one,detection.center + detection.extent * 0.5f);
        m_p0 = p0;
        m_p1 = p1;
        m_embeding = embeding;
    }
}
