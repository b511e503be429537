/*
 * Pooled moving piece: Spawn takes an instance from the pool, and Init gives it a timed path, a
 * random box with a matching beam color and an optional tip. The piece returns to the pool when
 * its path ends or on collision, and DeSpawn hides what Init showed.
 */
using Components.Extensions;
using Components.Framework.ECS;
using DG.Tweening;
using Components.Framework;
using Components.Singleton;
using UnityEngine;

public class PieceEntity : Entity
{
    public GameObject[] m_boxs;
    public Color[]   m_colors;
    public GameObject[] m_tipsObjs;
    public MeshRenderer m_lightBeam;

    private Vector3 midValue = Vector3.zero;
    private Vector3 endValue = Vector3.zero;
    private GameObject activeBox = null;
    private GameObject activeTips = null;
    private Material lightBeamMat = null;
    private int boxIndex = 0;

    protected override void Start()
    {
        base.Start();
    }

    void Init(Vector3 offset,int offsetY)
    {
        // Path: wait 0.5 s, move to z 30 in 0.5 s, move to z 100 in 2 s, then despawn. For
        // example, offset (2,1.5,0) starts at (2,0,0), passes (2,1.5,30) and ends at (2,1.5,100).
        Tweener = DOTween.Sequence();
        midValue = offset;
        midValue.z = 30;
        endValue = offset;
        endValue.z = 100;
        transform.localPosition = new Vector3(offset.x, 0, 0);

        Tweener
            .AppendInterval(0.5f)
            .Append(transform.DOLocalMove(midValue, 0.5f).SetEase(Ease.Linear))
            .Append(transform.DOLocalMove(endValue, 2.0f).SetEase(Ease.Linear))
            .AppendCallback(DeSpawn);

        // An offsetY at or past the tip count shows no tip.
        if(offsetY < m_tipsObjs.Length)
        {
            activeTips = m_tipsObjs[offsetY];
            activeTips.SetActive(true);
        }

        // m_colors is indexed by the same box index, so it needs at least as many entries as
        // m_boxs.
        boxIndex = Random.Range(0, m_boxs.Length);
        activeBox = m_boxs[boxIndex];
        // Renderer.material returns a per-renderer material instance; keeping it means a reused
        // piece does not get a new one on every spawn.
        if(null == lightBeamMat)
        {
            lightBeamMat = m_lightBeam.material; 
        }
        lightBeamMat.color = m_colors[boxIndex];

        activeBox.SetActive(true);
    }

    public static PieceEntity Spawn(Transform parent,Vector3 offset,int offsetY)
    {
        PieceEntity go = PoolManager.Instance.Spawn<PieceEntity>("Prefabs/PieceEntity", "PieceEntity", parent);
        go.Init(offset, offsetY);
        return go;
    }

    public void DeSpawn()
    {
        if(null != activeTips)
        {
            activeTips.SetActive(false);
            activeTips = null;
        }

        if(null != activeBox)
        {
            activeBox.SetActive(false);
            activeBox = null;
        }

        PoolManager.Instance.DeSpawn<PieceEntity>("PieceEntity",this);
    }


    private void OnCollisionStay(Collision other)
    {
        Tweener = null;
        ParticleEntity.PlayParticle("BlastParticle", transform.position);
        DeSpawn();
    }
}
