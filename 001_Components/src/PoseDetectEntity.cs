/*
 * Runs pose detection on a webcam or fixed image and publishes per-person 3D landmarks. Start
 * builds the detector, landmarker and per-person buffers, then starts the Inference coroutine,
 * which on every frameInterval-th available frame detects people, assigns up to two regions by
 * center.x with the smaller going to slot 0, and runs the landmarker for each. Each result comes
 * back through an asynchronous GPU readback into a reused per-slot array, is completed with
 * derived neck, hip center, head and spine points, and is sent as a BodyPoseEvent whose m_index
 * tells PoseControl models which person it is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Components;
using Components.Extensions;
using Components.Framework;
using Tools.Components.Extensions;
using Tools.Components.Framework;
using UnityEngine;
using UnityEngine.Rendering;

public class PoseDetectEntity : Components.Framework.ECS.Entity
{
    /// <summary>
    /// 视屏和图片的人数
    /// </summary>
    public int humanCount = 1;
    /// <summary>
    /// 视频的帧率抽帧
    /// </summary>
    public int frameInterval = 2;
    public PoseSimilarityData pose1;
    public PoseSimilarityData pose2;
    /// <summary>
    /// 用于确定人体位置的检测模型资源
    /// </summary>
    public PoseDetectionResource m_PoseDetectionResource;
    /// <summary>
    /// Landmark 用于提取人体三维骨骼关键点信息
    /// </summary>
    public PoseLandmarkResource m_PoseLandmarkResource;
    /// <summary>
    /// 摄像头的源
    /// </summary>
    [SerializeField] WebcamInput _webcam;
    /// <summary>
    /// 输出的视图
    /// </summary>
    public UnityEngine.UI.RawImage m_view;
    /// <summary>
    /// 测试的视频数据
    /// </summary>
    public Texture2D m_image;
    /// <summary>
    /// 使用摄像头
    /// </summary>
    public bool m_useCamera;
    /// <summary>
    /// 人体检测模块
    /// </summary>
    private PoseDetector m_PoseDetector;
    /// <summary>
    /// 骨骼点检测模块
    /// </summary>
    private PoseLandmarker m_PoseLandmarker;
    /// <summary>
    /// 人体计数的读取缓存
    /// </summary>
    private int[] m_detectcount;
    /// <summary>
    /// 人体检测结果的读取缓存
    /// </summary>
    private PoseDetection[] m_PoseDetections;
    /// <summary>
    /// 骨骼的数组
    /// </summary>
    private List<Vec4[]> poseLandmarks;
    /// <summary>
    /// 骨骼数组的坐标
    /// </summary>
    private List<Vec4[]> poseWorldLandmarks;
    /// <summary>
    /// 人体姿态变换的事件
    /// </summary>
    private BodyPoseEvent[] m_BodyPoseEvent;
    /// <summary>
    /// 帧结束的时候的一个动作
    /// </summary>
    private WaitForEndOfFrame m_WaitForEndOfFrame;

    private Coroutine m_startCoroutine;

    /// <summary>
    /// 组件初始化时，用于初始化运行资源，骨骼数据等
    /// </summary>
    void Start()
    {
        m_PoseDetector = new PoseDetector(m_PoseDetectionResource);
        m_PoseLandmarker = new PoseLandmarker(m_PoseLandmarkResource);
        m_detectcount = new int[1];
        m_PoseDetections = new PoseDetection[m_PoseDetectionResource.maxRegionCount];
        poseWorldLandmarks = new List<Vec4[]>(m_PoseDetectionResource.maxRegionCount);
        m_BodyPoseEvent = new BodyPoseEvent[m_PoseDetectionResource.maxRegionCount];

        for (int i = 0; i < m_PoseDetectionResource.maxRegionCount; i++)
        {
            // Every per-person buffer is sized by maxRegionCount; each landmark array has four
            // slots past vertexCount for the joints DeriveJoints adds.
            poseWorldLandmarks.Add(new Vec4[m_PoseLandmarker.vertexCount + 4]);
            m_BodyPoseEvent[i] = new BodyPoseEvent();
        }
        m_WaitForEndOfFrame = new WaitForEndOfFrame();
        m_startCoroutine = StartCoroutine(Inference());
    }
    /// <summary>
    /// 执行推理的协程
    /// </summary>
    /// <returns></returns>
    public IEnumerator Inference()
    {
        // count advances only when a texture exists, since || stops before count++ when texture is
        // null; with frameInterval 2 the first, third and fifth available frames are processed,
        // and a frameInterval of 0 throws DivideByZeroException.
        int count = 0;
        while (true)
        {
            Texture texture = null;
            if (m_useCamera)
            {
                texture = _webcam.Texture;
            }
            else
            {
                texture = m_image;
            }
            if (texture == null || count++ % frameInterval != 0)
            {
                yield return m_WaitForEndOfFrame;
                continue;
            }
            m_PoseDetector.ProcessImage(texture, 0.75f, 0.3f);
            m_view.texture = texture;

            // The detection count is read through the one-element m_detectcount buffer; with no
            // detections no event is sent, so models keep their last targets.
            int count1 = m_PoseDetector.countBuffer.GetArrayData<int>(1, m_detectcount, 0, 0)[0];
            if (count1 <= 0)
            {
                yield return m_WaitForEndOfFrame;
                continue;
            }
            // The count is capped at maxRegionCount so the read fits m_PoseDetections.
            PoseDetection[] poseDetections = m_PoseDetector.outputBuffer.GetArrayData<PoseDetection>(Mathf.Min(count1, m_PoseDetector.m_resource.maxRegionCount), m_PoseDetections, 0, 0);
            if (count1 > 0)
            {
                int index = 0;
                int region = 0;
                PoseDetection det = poseDetections[0];
                // With two people, the leftmost detection by center.x is chosen as person 0, so
                // each character follows a stable side; its region gives the landmarks.
                if (count1 > 1 && humanCount > 1 && poseDetections[0].center.x > poseDetections[1].center.x)
                {
                    det = poseDetections[1];
                    region = 1;
                }
                // index is the output slot and the event's m_index; region is the detection the
                // landmarker crops.
                m_PoseLandmarker.ProcessImage(texture, m_PoseDetector.poseRegionBuffer, index, region);
                // The callback runs once the GPU data is ready, possibly frames later; index and
                // det are locals of this block, so it keeps this frame's values. The same
                // poseWorldLandmarks array is refilled by every readback for the slot and is the
                // one handed out as m_coords.
                AsyncGPUReadback.Request(m_PoseLandmarker.worldLandmarkBuffer1[index], (request) =>
                {
                    request.GetData<Vec4>().CopyTo(poseWorldLandmarks[index]);
                    m_BodyPoseEvent[index].m_coords = poseWorldLandmarks[index];
                    m_BodyPoseEvent[index].m_detect = det;
                    m_BodyPoseEvent[index].m_index = index;

                    // Derived joints are written before sending because PoseControl reads neck,
                    // spine, head and hip center from these slots.
                    DeriveJoints(poseWorldLandmarks[index]);
                    this.SendEvent<BodyPoseEvent>(m_BodyPoseEvent[index]);
                });
            }
            // Slot 1 takes whichever region slot 0 did not, using the same center.x comparison, so
            // the two models never share a detection.
            if (count1 > 1 && humanCount > 1)
            {
                int index = 1;
                int region = 1;
                PoseDetection det = poseDetections[1];
                if (poseDetections[0].center.x > poseDetections[1].center.x)
                {
                    det = poseDetections[0];
                    region = 0;
                }
                m_PoseLandmarker.ProcessImage(texture, m_PoseDetector.poseRegionBuffer, index, region);

                AsyncGPUReadback.Request(m_PoseLandmarker.worldLandmarkBuffer1[index], (request) =>
                {
                    request.GetData<Vec4>().CopyTo(poseWorldLandmarks[index]);
                    m_BodyPoseEvent[index].m_coords = poseWorldLandmarks[index];
                    m_BodyPoseEvent[index].m_detect = det;
                    m_BodyPoseEvent[index].m_index = index;
                    DeriveJoints(poseWorldLandmarks[index]);
                    this.SendEvent<BodyPoseEvent>(m_BodyPoseEvent[index]);
                });
            }
            yield return m_WaitForEndOfFrame;
        }
    }

    /// <summary>
    /// Fills the four slots past the landmarks with the joints derived from them: neck, hip
    /// center, head and spine.
    /// </summary>
    private static void DeriveJoints(Vec4[] v)
    {
        //头
        v[PositionIndex.Neck.Int()] = (v[PositionIndex.RightShoulder.Int()] + v[PositionIndex.LeftShoulder.Int()]) / 2;

        // Hip center is the hip midpoint moved a tenth of the way toward the neck: hips at height
        // 0 and neck at 0.5 give 0.05.
        Vec4 hipCenter = (v[PositionIndex.RightHip.Int()] + v[PositionIndex.LeftHip.Int()]) / 2;
        v[PositionIndex.HipCenter.Int()] = (v[PositionIndex.Neck.Int()] - hipCenter) * 0.1f + hipCenter;

        var centerEar = (v[PositionIndex.RightEar.Int()] + v[PositionIndex.LeftEar.Int()]) / 2;
        var earDir = Vector3.Normalize(centerEar - v[PositionIndex.Neck.Int()]);
        var noseDir = v[PositionIndex.Nose.Int()] - v[PositionIndex.Neck.Int()];
        // Head is the neck plus the nose offset projected onto the unit neck-to-ear-midpoint
        // direction: earDir (0,1,0) and noseDir (0.1,0.3,0.2) place the head 0.3 above the neck.
        v[PositionIndex.Head.Int()] = v[PositionIndex.Neck.Int()] + (Vec4)(earDir * Vector3.Dot(earDir, noseDir));

        //脊椎.
        v[PositionIndex.Spine.Int()] = (hipCenter + v[PositionIndex.Neck.Int()]) / 2;
    }
}
