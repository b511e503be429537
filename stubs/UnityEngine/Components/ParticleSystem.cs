// Stand-in for UnityEngine.ParticleSystem (Unity engine, not available here): a component the project only
// references; no particles are simulated.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
    }
}
