// Stand-in for UnityEngine's Animator and HumanBodyBones (Unity engine, not available here): no animation
// runs; it keeps the bones a host assigns, the state last played; parameters set on it drive nothing.
namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0,
        LeftUpperLeg = 1,
        RightUpperLeg = 2,
        LeftLowerLeg = 3,
        RightLowerLeg = 4,
        LeftFoot = 5,
        RightFoot = 6,
        Spine = 7,
        Neck = 9,
        Head = 10,
        LeftUpperArm = 13,
        RightUpperArm = 14,
        LeftLowerArm = 15,
        RightLowerArm = 16,
        LeftHand = 17,
        RightHand = 18,
        LeftToes = 19,
        RightToes = 20,
        LeftEye = 21,
        RightEye = 22,
        LeftThumbIntermediate = 25,
        LeftMiddleProximal = 30,
        RightThumbIntermediate = 40,
        RightMiddleProximal = 45,
        LastBone = 55,
    }

    public class Animator : Behaviour
    {
        [SerializeField] private Transform[] m_Bones = new Transform[(int)HumanBodyBones.LastBone];

        /// <summary>Stand-in only: the state last passed to Play.</summary>
        public string currentState { get; private set; }

        /// <summary>Stand-in only: the host maps a humanoid bone to a Transform of the model, as an avatar would.</summary>
        public void SetBoneTransform(HumanBodyBones humanBoneId, Transform bone) => m_Bones[(int)humanBoneId] = bone;

        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => m_Bones[(int)humanBoneId];

        public void Play(string stateName) => currentState = stateName;

        public void SetBool(string name, bool value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void SetInteger(string name, int value)
        {
        }
    }
}
