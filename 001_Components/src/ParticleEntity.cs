/*
 * Plays pooled particle effects: the static PlayParticle spawns an instance from PoolManager, can
 * override its duration, records the pool name and starts it. Starting plays the child
 * AnimatorAction's "In" animation. For a positive m_duration it also runs a DOTween sequence that
 * returns the instance to the pool after that many seconds.
 */
using Components.Framework;
using Components.Framework.ECS;
using Components.Singleton;
using DG.Tweening;
using Tools.Res;
using UnityEngine;

public class ParticleEntity : Entity
{
    public ParticleSystem m_ImageParticle;

    /// <summary>
    /// Zero or less turns off automatic despawn.
    /// </summary>
    public float m_duration = 3;
    
    public string m_imageI18nKey;
    public string m_imageDefaultUrl;
    private string m_recyClename = "";

    public void PlayParticle()
    {
        AnimatorAction AniAction = this.GetComponentInChildren<AnimatorAction>(true);
        if (AniAction != null)
        {
            AniAction.PlayAni("In");
        }

        if (m_duration > 0)
        {
            Tweener = DOTween.Sequence();
            (Tweener as Sequence)
                .AppendInterval(m_duration)
                .OnComplete(() => { Despawn(); });
        }
    }

    public void SetAniStat<T>(string key, T value)
    {
        AnimatorAction AniAction = this.GetComponentInChildren<AnimatorAction>(true);
        if (AniAction != null)
        {
            AniAction.SetValue(key, value);
        }
    }

    static public ParticleEntity PlayParticle(string name, Vector3 pos, Vector3 angle = default(Vector3),
        Vector3 scale = default(Vector3))
    {
      // Passing -1 keeps the duration already on the spawned instance.
      return   PlayParticle(name, "Prefabs/" + name, null, -1, pos, angle, scale);
    }

    static public ParticleEntity PlayParticle(string name, string url, Transform parent, float duration, Vector3 pos, Vector3 angle, Vector3 scale)
    {
        ParticleEntity o = PoolManager.Instance.Spawn<ParticleEntity>(url, name, parent, pos, angle, scale);
        if (null != o)
        {
            if (duration >= 0)
            {
                o.m_duration = duration;
            }

            // Despawn returns the instance to the pool under this name.
            o.m_recyClename = name;
            o.PlayParticle();
        }

        return o;
    }

    public void Despawn()
    {
        PoolManager.Instance.DeSpawn(m_recyClename, this);
    }
}
