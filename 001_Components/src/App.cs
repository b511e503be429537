/*
 * Entity that, on Awake, starts the architecture's Loading coroutine and keeps its handle in
 * m_startCoroutine.
 */
using Components.Framework;
using Components.Framework.ECS;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class App : Entity
{
    Coroutine m_startCoroutine;

    protected override void Awake()
    {
        base.Awake();
        m_startCoroutine = StartCoroutine(this.GetArchitecture().Loading());
    }
}
