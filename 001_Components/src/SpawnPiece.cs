/*
 * Spawns pieces at random grid offsets under this transform, and a fixed timer shortens the spawn
 * interval until it reaches its minimum.
 */
using Components.Framework.ECS;
using UnityEngine;

public class SpawnPiece : Entity
{
    [SerializeField]
    float    m_currentInterval = 3.0f;
    [SerializeField]
    float    m_minInterval = 1.0f;
    [SerializeField]
    float    m_dampingValue = 0.5f;
    [SerializeField]
    float    m_dampingAcceleratedValue = 0.1f;
    [SerializeField]
    float    m_dampingMaxValue = 2.0f;
    [SerializeField]
    float    m_dampingInterval = 0.5f;

    [SerializeField]
    Vector3  m_perOffsetPos;
    [SerializeField]
    Vector3Int  m_placeholder;

    float offsetTime = 0;
    float dampingOffsetTime = 0;
    protected override void Awake()
    {
        base.Awake();
        InvokeRepeating("UpdateDampingValue", m_dampingInterval, m_dampingInterval);
    }

    void UpdateDampingValue()
    {
        // With the defaults, ticks give intervals 2.5, 1.9, 1.2 and then the 1.0 floor, as the
        // step grows 0.5, 0.6, 0.7, 0.8 toward its 2.0 cap.
        m_currentInterval = Mathf.Max(m_currentInterval - m_dampingValue, m_minInterval);
        m_dampingValue = Mathf.Min(m_dampingValue + m_dampingAcceleratedValue,m_dampingMaxValue);
    }

    private void Update()
    {
        offsetTime += Time.deltaTime;
        if(offsetTime > m_currentInterval)
        {
            // Subtracting keeps the remainder so spawns don't drift; at most one piece spawns per
            // frame.
            offsetTime -= m_currentInterval;

            // Integer Random.Range excludes its upper bound, so each axis picks a cell from 0 to
            // count-1, scaled by m_perOffsetPos; offsetY also selects the tip.
            int offsetY = Random.Range(0, m_placeholder.y);
            Vector3 offset = new Vector3(Random.Range(0,m_placeholder.x) * m_perOffsetPos.x, offsetY *  m_perOffsetPos.y,Random.Range(0, m_placeholder.z) * m_perOffsetPos.z);
            PieceEntity.Spawn(transform, offset, offsetY);
        }
    }

}
