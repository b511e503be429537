using UnityEngine;

/// <summary>
/// Preloaded from Preload/WorkQueueManager by GameArchitecture.
/// </summary>
public class WorkQueueManager : MonoBehaviour
{
}
