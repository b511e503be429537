/*
 * Drives a humanoid model's bones from detected body landmarks. Init binds each landmark slot to
 * an Animator bone or a scene transform, links the arm and spine chains, records rest-pose
 * correction rotations, and subscribes to BodyPoseEvent. Each event whose m_index matches turns
 * landmark positions and confidence scores into a target rotation and blend weight per joint,
 * falling back to the rest rotation when scores are too low. LateUpdate then eases each linked
 * bone and the head a fraction of the way toward its target every frame, so poses arrive at
 * detection rate but settle at frame rate.
 */
using Components.Extensions;
using Components.Framework;
using Tools.Components.Framework;
using UnityEngine;

public class PoseControl : Components.Framework.ECS.Entity
{
    /// <summary>
    /// 骨骼转换速度
    /// </summary>
    public float updateScale = 0.2f;
    /// <summary>
    /// 骨骼转换阈值
    /// </summary>
    public float scoreThreshold = 0.01f;
    /// <summary>
    /// 脊椎Z轴缩放
    /// </summary>
    public float ZScale = 0.8f;

    /// <summary>
    /// Selects which detected person this model follows; PoseDetectEntity sends slot 0 and slot 1,
    /// and events with any other m_index are ignored.
    /// </summary>
    public int m_index;
    public GameObject m_ModelObject;
    public Transform m_Nose;
    public Transform m_LeftEar;
    public Transform m_RightEar;
    Animator m_anim;
    /// <summary>
    /// Body-height estimate smoothed across events in PoseUpdate; 168 is both the starting value
    /// and the fallback when the estimate is zero.
    /// </summary>
    private float centerTall = 168, tall = 168, prevTall = 168;
    private Vector3 m_initPosition;
    private IUnRegister m_BodyPoseEventUnRegister;
    private JointPoint[] m_jointPoints;
    public JointPoint[] JointPoints { get => m_jointPoints; }
    /// <summary>
    /// Stays false until InitJointPoint finishes, so events arriving earlier are dropped instead of
    /// reading unbound joints.
    /// </summary>
    private bool IsInited = false;
    private void Start()
    {
        Init();
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        InitJointPoint();
        // The unregister handle is kept so OnDestroy can stop event delivery.
        m_BodyPoseEventUnRegister = this.RegisterEvent<BodyPoseEvent>(UpdatePoseData);
    }
    /// <summary>
    /// 初始化关节点
    /// </summary>
    /// <returns></returns>
    public JointPoint[] InitJointPoint()
    {
        // One JointPoint per PositionIndex slot, each built with its slot number; PoseUpdate uses
        // a joint's m_index to look up its landmark.
        m_jointPoints = new JointPoint[PositionIndex.Count.Int()];
        for (int i = 0; i < PositionIndex.Count.Int(); i++)
        {
            m_jointPoints[i] = new JointPoint(i);
        }
        // GetBoneTransform returns null for bones the avatar does not map, such as eyes or toes;
        // those joints keep a null Transform and are skipped in PoseUpdate and LateUpdate.
        m_anim = m_ModelObject.GetComponent<Animator>();
        m_jointPoints[PositionIndex.RightShoulder.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightUpperArm);
        m_jointPoints[PositionIndex.RightElbow.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightLowerArm);
        m_jointPoints[PositionIndex.RightWrist.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightHand);
        // Thumb and index slots only feed the wrist orientation below; the index slot takes the
        // middle finger's proximal bone.
        m_jointPoints[PositionIndex.RightThumb.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightThumbIntermediate);
        m_jointPoints[PositionIndex.RightIndex.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightMiddleProximal);

        m_jointPoints[PositionIndex.LeftShoulder.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftUpperArm);
        m_jointPoints[PositionIndex.LeftElbow.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftLowerArm);
        m_jointPoints[PositionIndex.LeftWrist.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftHand);
        m_jointPoints[PositionIndex.LeftThumb.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftThumbIntermediate);
        m_jointPoints[PositionIndex.LeftIndex.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftMiddleProximal);
        // Ears and nose have no humanoid bone, so they come from the m_LeftEar, m_RightEar and
        // m_Nose transforms set on the component.
        m_jointPoints[PositionIndex.LeftEar.Int()].Transform = m_LeftEar;
        m_jointPoints[PositionIndex.LeftEye.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftEye);
        m_jointPoints[PositionIndex.RightEar.Int()].Transform = m_RightEar;
        m_jointPoints[PositionIndex.RightEye.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightEye);
        m_jointPoints[PositionIndex.Nose.Int()].Transform = m_Nose;
        m_jointPoints[PositionIndex.RightHip.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightUpperLeg);
        m_jointPoints[PositionIndex.RightKnee.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightLowerLeg);
        m_jointPoints[PositionIndex.RightAnkle.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightFoot);
        m_jointPoints[PositionIndex.RightFootIndex.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.RightToes);

        m_jointPoints[PositionIndex.LeftHip.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
        m_jointPoints[PositionIndex.LeftKnee.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
        m_jointPoints[PositionIndex.LeftAnkle.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftFoot);
        m_jointPoints[PositionIndex.LeftFootIndex.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.LeftToes);
        m_jointPoints[PositionIndex.HipCenter.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.Hips);
        m_jointPoints[PositionIndex.Head.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.Head);
        m_jointPoints[PositionIndex.Neck.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.Neck);
        m_jointPoints[PositionIndex.Spine.Int()].Transform = m_anim.GetBoneTransform(HumanBodyBones.Spine);

        // Rest-pose body forward from the hip center and both hips; forward is static on
        // JointPoint, so each model initialized later overwrites it.
        JointPoint.forward = VectorExtensions.Vector3Cross(m_jointPoints[PositionIndex.HipCenter.Int()].Transform.position, m_jointPoints[PositionIndex.LeftHip.Int()].Transform.position, m_jointPoints[PositionIndex.RightHip.Int()].Transform.position).normalized;

        // Only the arm chains and spine-neck-head are linked. Elbows get both parent and child and
        // take the parent branch in PoseUpdate; shoulders, spine and neck have only a child and
        // take the child branch; wrists, hips and head get no links and are not rotated by that
        // loop.
        m_jointPoints[PositionIndex.RightShoulder.Int()].Child = m_jointPoints[PositionIndex.RightElbow.Int()];
        m_jointPoints[PositionIndex.RightElbow.Int()].Child = m_jointPoints[PositionIndex.RightWrist.Int()];
        m_jointPoints[PositionIndex.RightElbow.Int()].Parent = m_jointPoints[PositionIndex.RightShoulder.Int()];
        m_jointPoints[PositionIndex.LeftShoulder.Int()].Child = m_jointPoints[PositionIndex.LeftElbow.Int()];
        m_jointPoints[PositionIndex.LeftElbow.Int()].Child = m_jointPoints[PositionIndex.LeftWrist.Int()];
        m_jointPoints[PositionIndex.LeftElbow.Int()].Parent = m_jointPoints[PositionIndex.LeftShoulder.Int()];
        m_jointPoints[PositionIndex.Spine.Int()].Child = m_jointPoints[PositionIndex.Neck.Int()];
        m_jointPoints[PositionIndex.Neck.Int()].Child = m_jointPoints[PositionIndex.Head.Int()];

        JointPoint root = m_jointPoints[PositionIndex.HipCenter.Int()];
        m_initPosition = m_jointPoints[PositionIndex.HipCenter.Int()].Transform.position;
        root.Inverse = Quaternion.Inverse(Quaternion.LookRotation(JointPoint.forward));
        root.InverseRotation = root.Inverse * root.InitRotation;
        JointPoint head = m_jointPoints[PositionIndex.Head.Int()];
        // InverseRotation = inverse(LookRotation(rest head-to-nose)) * rest rotation, so
        // LookRotation(d) * InverseRotation gives back the rest rotation when d equals the rest
        // direction and turns the bone by exactly the change in direction otherwise.
        head.InitRotation = m_jointPoints[PositionIndex.Head.Int()].Transform.rotation;
        var headForward = m_jointPoints[PositionIndex.Nose.Int()].Transform.position - m_jointPoints[PositionIndex.Head.Int()].Transform.position;
        head.Inverse = Quaternion.Inverse(Quaternion.LookRotation(headForward));
        head.InverseRotation = head.Inverse * head.InitRotation;


        // Wrist correction looks from index to thumb with the hand-plane normal as up; the right
        // wrist swaps thumb and index in its Vector3Cross call.
        JointPoint lwrist = m_jointPoints[PositionIndex.LeftWrist.Int()];
        var lwristForward = VectorExtensions.Vector3Cross(lwrist.Transform.position, m_jointPoints[PositionIndex.LeftIndex.Int()].Transform.position, m_jointPoints[PositionIndex.LeftThumb.Int()].Transform.position).normalized;
        lwrist.InitRotation = m_jointPoints[PositionIndex.LeftWrist.Int()].Transform.rotation;
        lwrist.Inverse = Quaternion.Inverse(Quaternion.LookRotation(m_jointPoints[PositionIndex.LeftThumb.Int()].Transform.position - m_jointPoints[PositionIndex.LeftIndex.Int()].Transform.position, lwristForward));
        lwrist.InverseRotation = lwrist.Inverse * lwrist.InitRotation;


        JointPoint rwirst = m_jointPoints[PositionIndex.RightWrist.Int()];
        var rwristForward = VectorExtensions.Vector3Cross(rwirst.Transform.position, m_jointPoints[PositionIndex.RightThumb.Int()].Transform.position, m_jointPoints[PositionIndex.RightIndex.Int()].Transform.position).normalized;
        rwirst.InitRotation = m_jointPoints[PositionIndex.RightWrist.Int()].Transform.rotation;
        rwirst.Inverse = Quaternion.Inverse(Quaternion.LookRotation(m_jointPoints[PositionIndex.RightThumb.Int()].Transform.position - m_jointPoints[PositionIndex.RightIndex.Int()].Transform.position, rwristForward));
        rwirst.InverseRotation = rwirst.Inverse * rwirst.InitRotation;
        IsInited = true;
        return m_jointPoints;
    }
    /// <summary>
    /// 骨骼数据更新后更新自己模型的数据
    /// </summary>
    /// <param name="data"></param>
    public void UpdatePoseData(BodyPoseEvent data)
    {
        // Events reach every model; the index check keeps each model on its own person.
        if (data.m_index != m_index) return;
        if (!IsInited) return;
        PoseUpdate(data);
    }
    /// <summary>
    /// 骨骼的坐标更新
    /// </summary>
    /// <param name="data"></param>
    public void PoseUpdate(BodyPoseEvent data)
    {
        // v is indexed by PositionIndex and w holds the score compared against scoreThreshold; the
        // neck, spine, head and hip center slots are filled by DeriveJoints before the event is
        // sent.
        Vec4[] v = data.m_coords;
        float neckTall = Vector3.Distance(v[PositionIndex.Head.Int()], v[PositionIndex.Neck.Int()]);
        float spineTall = Vector3.Distance(v[PositionIndex.Neck.Int()], v[PositionIndex.Spine.Int()]);

        Vec4 hipCenter = (v[PositionIndex.RightHip.Int()] + v[PositionIndex.LeftHip.Int()]) / 2;
        float hipTall = Vector3.Distance(v[PositionIndex.Spine.Int()], hipCenter);
        float rightlegHeight1 = Vector3.Distance(v[PositionIndex.RightHip.Int()], v[PositionIndex.RightKnee.Int()]);
        float leftlegHeight1 = Vector3.Distance(v[PositionIndex.LeftHip.Int()], v[PositionIndex.LeftKnee.Int()]);
        float legheight1 = (rightlegHeight1 + leftlegHeight1) / 2;

        float rightlegHeight2 = Vector3.Distance(v[PositionIndex.RightKnee.Int()], v[PositionIndex.RightAnkle.Int()]);
        float leftlegHeight2 = Vector3.Distance(v[PositionIndex.LeftKnee.Int()], v[PositionIndex.LeftAnkle.Int()]);
        float legheight2 = (rightlegHeight2 + leftlegHeight2) / 2;

        float value = neckTall + spineTall + hipTall + legheight1 + legheight2;
        // Exponential smoothing: with prevTall 168 and a measured 1.6, tall = 1.6*0.7 + 168*0.3 =
        // 51.52, and later events converge on the measured value. The zero fallback runs after
        // prevTall is stored, so prevTall keeps the zero.
        tall = value * 0.7f + prevTall * 0.3f;
        prevTall = tall;
        if (tall == 0)
            tall = centerTall;


        // Live body forward from the hip triangle, used as the up hint for linked joints that have
        // no parent.
        Vector3 forward = VectorExtensions.Vector3Cross(v[PositionIndex.HipCenter.Int()], v[PositionIndex.LeftHip.Int()], v[PositionIndex.RightHip.Int()]).normalized;

        // Any hip score at or below the threshold sends the root back to its rest rotation with a
        // slow 0.05 weight.
        if (!(v[PositionIndex.HipCenter.Int()].w > scoreThreshold && v[PositionIndex.LeftHip.Int()].w > scoreThreshold && v[PositionIndex.RightHip.Int()].w > scoreThreshold))
        {
            m_jointPoints[PositionIndex.HipCenter.Int()].DstRotation = m_jointPoints[PositionIndex.HipCenter.Int()].InitRotation;
            m_jointPoints[PositionIndex.HipCenter.Int()].DstThreshold = 0.05f;
        }
        for (int i = 0; i < m_jointPoints.Length; i++)
        {
            JointPoint currentPoint = m_jointPoints[i];
            if (currentPoint.Transform == null)
            {
                continue;
            }
            if (currentPoint.Parent != null)
            {
                // Either endpoint below scoreThreshold returns the joint to rest at weight 0.05,
                // which with updateScale 0.2 closes 1% of the remaining angle per frame. A score
                // exactly at the threshold passes here, while the hip and head checks need
                // strictly greater.
                if (v[currentPoint.Parent.m_index].w < scoreThreshold || v[i].w < scoreThreshold)
                {
                    currentPoint.DstThreshold = 0.05f;
                    currentPoint.DstRotation = currentPoint.InitRotation;
                    continue;
                }
                // Weight is the pair's mean score: 0.9 and 0.7 give 0.8, so LateUpdate closes
                // 0.8*0.2 = 16% of the gap each frame.
                float threshold = (v[currentPoint.Parent.m_index].w + v[i].w) / 2;
                var forward2 = v[currentPoint.Parent.m_index] - v[i];
                currentPoint.DstThreshold = threshold;
                // Aims along the child-to-joint direction with joint-to-parent as up, then applies
                // the rest correction.
                currentPoint.DstRotation = Quaternion.LookRotation(v[i] - v[currentPoint.Child.m_index], forward2) * currentPoint.InverseRotation;
            }
            else if (currentPoint.Child != null)
            {
                if (v[currentPoint.Child.m_index].w < scoreThreshold || v[i].w < scoreThreshold)
                {
                    currentPoint.DstThreshold = 0.05f;
                    currentPoint.DstRotation = currentPoint.InitRotation;
                    continue;
                }
                float threshold = (v[currentPoint.Child.m_index].w + v[i].w) / 2;
                currentPoint.DstThreshold = threshold;
                // Same aim as above, but with no parent the body forward serves as up.
                currentPoint.DstRotation = Quaternion.LookRotation(v[i] - v[currentPoint.Child.m_index], forward) * currentPoint.InverseRotation;

            }
        }
        // The head needs nose, both ears and head all above the threshold; otherwise its previous
        // target stays.
        if (v[PositionIndex.Nose.Int()].w > scoreThreshold && v[PositionIndex.RightEar.Int()].w > scoreThreshold && v[PositionIndex.LeftEar.Int()].w > scoreThreshold && v[PositionIndex.Head.Int()].w > scoreThreshold)
        {
            var forward2 = v[PositionIndex.Nose.Int()] - v[PositionIndex.Head.Int()];
            // Look direction is head to nose, up is the nose-ear triangle normal, and the weight
            // is the mean of the four scores.
            var forward1 = VectorExtensions.Vector3Cross(v[PositionIndex.Nose.Int()], v[PositionIndex.RightEar.Int()], v[PositionIndex.LeftEar.Int()]).normalized;
            JointPoint head = m_jointPoints[PositionIndex.Head.Int()];
            float threshold = (v[PositionIndex.Nose.Int()].w + v[PositionIndex.RightEar.Int()].w + v[PositionIndex.LeftEar.Int()].w + v[PositionIndex.Head.Int()].w) / 4;
            m_jointPoints[PositionIndex.Head.Int()].DstRotation = Quaternion.LookRotation(forward2, forward1) * head.InverseRotation;
            m_jointPoints[PositionIndex.Head.Int()].DstThreshold = threshold;
        }
    }
    /// <summary>
    /// 结束时释放数据
    /// </summary>
    public override void OnDestroy()
    {
        // Stops event delivery before the joint array is dropped, so no handler runs against it.
        m_BodyPoseEventUnRegister.UnRegister();
        m_jointPoints = null;
        base.OnDestroy();
    }
    /// <summary>
    /// 骨骼模型更新
    /// </summary>
    private void LateUpdate()
    {

        // LateUpdate runs after the Animator poses the bones, so these rotations override the
        // animation each frame.
        for (int i = 0; i < m_jointPoints.Length; i++)
        {
            JointPoint currentPoint = m_jointPoints[i];
            if (currentPoint.Transform == null)
                continue;
            // A zero weight would make the Lerp leave the rotation unchanged, so the joint is
            // passed over.
            if (currentPoint.DstThreshold == 0)
                continue;
            // Each frame closes DstThreshold * updateScale of the remaining rotation, so bones
            // keep easing between detections.
            if (currentPoint.Parent != null || currentPoint.Child != null)
                currentPoint.Transform.rotation = Quaternion.Lerp(currentPoint.Transform.rotation, currentPoint.DstRotation, currentPoint.DstThreshold * updateScale);

        }
        // The head has no links and is passed over by the loop, so it is blended here, without the
        // zero-weight check.
        JointPoint head = m_jointPoints[PositionIndex.Head.Int()];
        head.Transform.rotation = Quaternion.Lerp(head.Transform.rotation, head.DstRotation, head.DstThreshold * updateScale);
    }
}
