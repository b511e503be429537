/*
 * Runs pose estimation in an endless coroutine that steps once per end of frame, reading either
 * the webcam texture or a fixed image and showing it in m_view. Every detectInterval counted steps
 * it reruns region detection. Every frameInterval steps it runs the landmarker on region 0 and
 * copies the world landmarks into a preallocated array. It then adds neck, hip center, head and
 * spine points derived from them and sends the array in a reused BodyPoseEvent.
 */
using Components;
using Components.Framework;
using Components.Framework.ECS;
using System.Collections.Generic;

using Tools.Components.Extensions;

using System.Collections;
using Components.Extensions;
using UnityEngine;
using UnityEngine.UI;


public class OnePoseDetectEntity : Entity
{
    public PoseSimilarityData pose1;
    public PoseSimilarityData pose2;
    public int humanCount = 1;
    public int frameInterval = 2;
    public int detectInterval = 30;
    public PoseDetectionResource m_PoseDetectionResource;
    public PoseLandmarkResource m_PoseLandmarkResource;

    [SerializeField] private WebcamInput _webcam;
    public RawImage m_view;
    public Texture2D m_image;
    public bool m_useCamera;

    PoseDetector m_PoseDetector;
    PoseLandmarker m_PoseLandmarker;
    
    int[] m_detectcount;
    PoseDetection[] m_PoseDetections;
    private List<Vec4[]> poseLandmarks;

    List<Vec4[]> poseWorldLandmarks;
    BodyPoseEvent[] m_BodyPoseEvent;
    WaitForEndOfFrame m_WaitForEndOfFrame;
    Coroutine m_startCoroutine;
    void Start()
    {
        m_PoseDetector = new PoseDetector(m_PoseDetectionResource);
        m_PoseLandmarker = new PoseLandmarker(m_PoseLandmarkResource);
        m_detectcount = new int[1];
        
        
        // Buffers are sized to the detector's region count, though the loop fills only index 0.
        m_PoseDetections = new PoseDetection[m_PoseDetectionResource.maxRegionCount];
        poseWorldLandmarks = new List<Vec4[]>(m_PoseDetectionResource.maxRegionCount);
        m_BodyPoseEvent = new BodyPoseEvent[m_PoseDetectionResource.maxRegionCount];
        for (int i = 0; i < m_PoseDetectionResource.maxRegionCount; i++)
        {
            // Each array holds vertexCount + 4 entries, the same count read from the landmark
            // buffer on each step.
            poseWorldLandmarks.Add(new Vec4[m_PoseLandmarker.vertexCount + 4]);
            m_BodyPoseEvent[i] = new BodyPoseEvent();
        }
        
        m_WaitForEndOfFrame = new WaitForEndOfFrame();

        
        m_startCoroutine = StartCoroutine(Inference());
        
    }
    

    public IEnumerator Inference()
    {
        // Counts only steps that reach the frameInterval check; frames without an image do not
        // advance it.
        int count = 0; 
        while (true)
        {
            //画面数据
            Texture image;
            if (m_useCamera)
            {
                image = _webcam.Texture;
            }
            else
            {
                image = m_image;
            }

            if (image == null)
            {
                yield return m_WaitForEndOfFrame;
                continue;
            }

            m_view.texture = image;
            //计算一次人体数量,如果画面不变可以减少计算
            if (count % detectInterval == 0)
            {
                //先计算一遍姿态数量,个体的姿态区域 ,画面缩放到模型输入尺寸，并用指定的通道填充
                m_PoseDetector.ProcessImage(image, 0.75f,0.30f);
                yield return m_WaitForEndOfFrame;
            }

            // count is tested before it is incremented: with detectInterval 30 and frameInterval
            // 2, counts 0, 30 and 60 detect and every even count runs landmarks, a frame after
            // detecting.
            if (count++ % frameInterval != 0)
            {
                yield return m_WaitForEndOfFrame;
                continue;
            }

            int i = 0;

            m_PoseLandmarker.ProcessImage(image, m_PoseDetector.poseRegionBuffer, i, i);

            //获取计算结果
            m_PoseLandmarker.worldLandmarkBuffer1[i].GetArrayData(m_PoseLandmarker.vertexCount + 4, poseWorldLandmarks[i], 0, 0);

            // The event holds the array itself, so the derived points written below are part of
            // what is sent.
            m_BodyPoseEvent[i].m_coords = poseWorldLandmarks[i];
            m_BodyPoseEvent[i].m_index = i;

            // 颈部 计算
            Vec4[] coords = poseWorldLandmarks[i];
            coords[PositionIndex.Neck.Int()] = (coords[PositionIndex.RightShoulder.Int()] + coords[PositionIndex.LeftShoulder.Int()]) / 2f;
            Vec4 hipCenter = (coords[PositionIndex.RightHip.Int()] + coords[PositionIndex.LeftHip.Int()]) / 2f;
            // Hip center is the hip midpoint moved a tenth of the way toward the neck.
            coords[PositionIndex.HipCenter.Int()] = (coords[PositionIndex.Neck.Int()] - hipCenter) * 0.1f + hipCenter;
            Vector3 headDirection = Vector3.Normalize((Vector3)((coords[PositionIndex.RightEar.Int()] + coords[PositionIndex.LeftEar.Int()]) / 2f - coords[PositionIndex.Neck.Int()]));
            Vec4 noseOffset = coords[PositionIndex.Nose.Int()] - coords[PositionIndex.Neck.Int()];
            // Head is the neck plus the nose offset projected onto the direction from the neck to
            // the ear midpoint.
            coords[PositionIndex.Head.Int()] = coords[PositionIndex.Neck.Int()] + (Vec4)(headDirection * Vector3.Dot(headDirection, (Vector3)noseOffset));
            // Spine uses the unshifted hip midpoint, not the stored hip center.
            coords[PositionIndex.Spine.Int()] = (hipCenter + coords[PositionIndex.Neck.Int()]) / 2f;

            this.SendEvent(m_BodyPoseEvent[i]);


            yield return m_WaitForEndOfFrame;
        }
    }
}
