using UnityEngine;

/// <summary>
/// Preloaded from Preload/DSLManager by GameArchitecture.
/// </summary>
public class DSLManager : MonoBehaviour
{
}
