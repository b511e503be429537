/*
 * Holds one joint of a transform chain: setting Transform caches its starting pose, and setting
 * Child then stores a rotation that undoes the initial bone direction, so Transform must be set
 * first.
 */
using UnityEngine;

public class JointPoint
{
    public int m_index;
    Transform m_Transform;

    public Vector3 InitPos;//初始化位置
    public Quaternion InitRotation;//初始化旋转
    /// <summary>
    /// Shared by every joint as the up hint for LookRotation.
    /// </summary>
    public static Vector3 forward = Vector3.one;

    public Quaternion Inverse;
    public Quaternion InverseRotation;

    public Quaternion DstRotation;//朝向转动
    public float DstThreshold;//阈值
    public Transform Transform
    {
        get
        {
            return m_Transform;
        }
        set
        {
            m_Transform = value;

            if (null != m_Transform)
            {
                InitPos = m_Transform.position;
                InitRotation = m_Transform.rotation;
                DstRotation = InitRotation;
                DstThreshold = 0f;
            }
        }
    }

    JointPoint m_Child;
    public JointPoint Child
    {
        get
        {
            return m_Child;
        }
        set
        {
            m_Child = value;
            if (m_Child != null && null != Child.Transform)
            {
                // The direction points from the child toward this joint.
                Inverse = Quaternion.Inverse(Quaternion.LookRotation(Transform.position - Child.Transform.position, forward));
                // Bakes the starting rotation into that inverse.
                InverseRotation = Inverse * InitRotation;
            }
        }
    }

    public JointPoint Parent;

    public JointPoint(int index)
    {
        m_index = index;
    }
}
