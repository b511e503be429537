// Stand-in for UnityEngine.Collision (Unity engine, not available here): the argument of the collision
// messages (OnCollisionStay), which a host sends; no physics runs.
namespace UnityEngine
{
    public class Collision
    {
    }
}
