using System;
using System.Collections.Generic;
using Components;
using Unity.Barracuda;
using UnityEngine;

/// <summary>
/// Finds faces in a frame: the resource's preprocess shader fills the network input, the outputs
/// are read back and decoded here (anchors, score threshold, non-max suppression, best first).
/// </summary>
public class FaceDetector : IDisposable
{
    const int IMAGE_SIZE = 128;
    /// <summary>
    /// 16x16 cells with 2 anchors, then 8x8 cells with 6 anchors.
    /// </summary>
    const int ANCHOR_COUNT = 896;
    /// <summary>
    /// Per anchor: box (dx, dy, w, h) in input pixels, then six key points (right eye, left eye,
    /// nose, mouth, right ear, left ear).
    /// </summary>
    const int BOX_LEN = 16;
    const float IOU_THRESHOLD = 0.3f;

    FaceDetectResource m_resource;
    ComputeBuffer networkInputBuffer;
    Model model;
    IWorker woker;

    readonly Vector2[] m_anchors = new Vector2[ANCHOR_COUNT];
    readonly float[] m_scores = new float[ANCHOR_COUNT];
    readonly float[] m_boxes = new float[ANCHOR_COUNT * BOX_LEN];
    readonly List<(float, Detection)> m_candidates = new List<(float, Detection)>();
    /// <summary>
    /// The faces of the last ProcessImage, best first.
    /// </summary>
    readonly List<Detection> m_detections = new List<Detection>();

    public FaceDetector(FaceDetectResource resource)
    {
        m_resource = resource;
        networkInputBuffer = new ComputeBuffer(IMAGE_SIZE * IMAGE_SIZE * 3, 4);
        model = ModelLoader.Load(resource.model);
        woker = WorkerFactory.CreateWorker(WorkerFactory.Type.ComputePrecompiled, model);

        // Anchor centers in 0..1 of the input, in the network's output order.
        int index = 0;
        foreach (var (cells, perCell) in new[] { (16, 2), (8, 6) })
        {
            for (int y = 0; y < cells; y++)
                for (int x = 0; x < cells; x++)
                    for (int k = 0; k < perCell; k++)
                        m_anchors[index++] = new Vector2((x + 0.5f) / cells, (y + 0.5f) / cells);
        }
    }

    /// <summary>
    /// Detects the faces scoring threshold or more; a null texture has none.
    /// </summary>
    public void ProcessImage(Texture inputTexture, float threshold)
    {
        m_detections.Clear();
        if (null == inputTexture)
        {
            return;
        }
        var spadScale = MathUtil.PadScale(inputTexture);
        {
            var cs = m_resource.preprocess;
            cs.SetInt("_ImageSize", IMAGE_SIZE);
            cs.SetVector("_spadScale", spadScale);
            cs.SetTexture(0, "_Texture", inputTexture);
            cs.SetBuffer(0, "_Tensor", networkInputBuffer);
            cs.Dispatch(0, IMAGE_SIZE / 8, IMAGE_SIZE / 8, 1);
        }
        using (var input = new Tensor(1, IMAGE_SIZE, IMAGE_SIZE, 3, networkInputBuffer))
            woker.Execute(input);

        woker.GetOutputComputeBuff("classificators").GetData(m_scores);
        woker.GetOutputComputeBuff("regressors").GetData(m_boxes);

        m_candidates.Clear();
        for (int i = 0; i < ANCHOR_COUNT; i++)
        {
            var score = 1.0f / (1.0f + Mathf.Exp(-Mathf.Clamp(m_scores[i], -100, 100)));
            if (score < threshold)
                continue;
            int o = i * BOX_LEN;
            var box = new Vector2(m_boxes[o + 2], m_boxes[o + 3]) / IMAGE_SIZE;
            m_candidates.Add((score, new Detection
            {
                score = score,
                center = MathUtil.ToSource(Point(i, o), spadScale),
                extent = Vector2.Scale(box, spadScale),
                rightEye = MathUtil.ToSource(Point(i, o + 4), spadScale),
                leftEye = MathUtil.ToSource(Point(i, o + 6), spadScale),
            }));
        }

        // A face overlapping a better one by more than IOU_THRESHOLD is the same face.
        MathUtil.Suppress(m_candidates, (a, b) => MathUtil.IoU(a.center - a.extent * 0.5f, a.center + a.extent * 0.5f, b.center - b.extent * 0.5f, b.center + b.extent * 0.5f) > IOU_THRESHOLD, m_detections);
    }

    /// <summary>
    /// The best max faces of the last ProcessImage, best first; -1 gives all.
    /// </summary>
    public List<Detection> GetDetects(int max)
    {
        if (max < 0 || max > m_detections.Count)
            max = m_detections.Count;
        return m_detections.GetRange(0, max);
    }

    public void Dispose()
    {
        networkInputBuffer?.Dispose();
        networkInputBuffer = null;
        woker?.Dispose();
        woker = null;
    }

    /// <summary>
    /// Anchor i's point at offset o of the regressor output, in 0..1 of the input (y down).
    /// </summary>
    private Vector2 Point(int i, int o)
    {
        return m_anchors[i] + new Vector2(m_boxes[o], m_boxes[o + 1]) / IMAGE_SIZE;
    }
}
