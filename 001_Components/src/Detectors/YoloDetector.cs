using System;
using System.Collections.Generic;
using Components;
using Unity.Barracuda;
using UnityEngine;

/// <summary>
/// Finds objects in a frame: the resource's preprocess shader fills the network input, the output
/// is read back and decoded here (best class, score threshold, box, non-max suppression).
/// </summary>
public class YoloDetector : IDisposable
{
    const int IMAGE_SIZE = 640;
    const int CLASS_COUNT = 80;
    /// <summary>
    /// Per box: cx, cy, w, h in input pixels, objectness, then one score per class.
    /// </summary>
    const int ROW_LEN = 5 + CLASS_COUNT;
    /// <summary>
    /// Three boxes per cell of the 80x80, 40x40 and 20x20 grids.
    /// </summary>
    const int BOX_COUNT = 3 * (80 * 80 + 40 * 40 + 20 * 20);
    const float SCORE_THRESHOLD = 0.5f;
    const float IOU_THRESHOLD = 0.45f;

    YoloDetectionResource m_resource;
    ComputeBuffer networkInputBuffer;
    Model model;
    IWorker woker;

    readonly float[] m_output = new float[BOX_COUNT * ROW_LEN];
    readonly List<(float, YoloDetectionData)> m_candidates = new List<(float, YoloDetectionData)>();
    /// <summary>
    /// The result list, refilled by each call (its only caller always passes index 0).
    /// </summary>
    readonly List<YoloDetectionData> m_result = new List<YoloDetectionData>();

    public YoloDetector(YoloDetectionResource resource)
    {
        m_resource = resource;
        networkInputBuffer = new ComputeBuffer(IMAGE_SIZE * IMAGE_SIZE * 3, 4);
        model = ModelLoader.Load(resource.model);
        woker = WorkerFactory.CreateWorker(WorkerFactory.Type.ComputePrecompiled, model);
    }

    /// <summary>
    /// The objects in the texture, best first; null for a null texture.
    /// </summary>
    public List<YoloDetectionData> ProcessImage(Texture inputTexture, int index)
    {
        if (null == inputTexture)
        {
            return null;
        }
        var spadScale = MathUtil.PadScale(inputTexture);
        {
            var cs = m_resource.preProcessCS;
            cs.SetInt("_isLinerColorSpace", QualitySettings.activeColorSpace == ColorSpace.Linear ? 1 : 0);
            cs.SetInt("_imageSize", IMAGE_SIZE);
            cs.SetVector("_spadScale", spadScale);
            cs.SetTexture(0, "_inputTexture", inputTexture);
            cs.SetBuffer(0, "_output", networkInputBuffer);
            cs.Dispatch(0, IMAGE_SIZE / 8, IMAGE_SIZE / 8, 1);
        }
        using (var input = new Tensor(1, IMAGE_SIZE, IMAGE_SIZE, 3, networkInputBuffer))
            woker.Execute(input);

        woker.GetOutputComputeBuff("output").GetData(m_output);

        m_candidates.Clear();
        for (int i = 0; i < BOX_COUNT; i++)
        {
            int o = i * ROW_LEN;
            int category = 0;
            for (int c = 1; c < CLASS_COUNT; c++)
            {
                if (m_output[o + 5 + c] > m_output[o + 5 + category])
                    category = c;
            }
            var score = m_output[o + 4] * m_output[o + 5 + category];
            if (score < SCORE_THRESHOLD)
                continue;
            var center = MathUtil.ToSource(new Vector2(m_output[o], m_output[o + 1]) / IMAGE_SIZE, spadScale);
            var half = Vector2.Scale(new Vector2(m_output[o + 2], m_output[o + 3]) / IMAGE_SIZE, spadScale) * 0.5f;
            m_candidates.Add((score, new YoloDetectionData
            {
                category = category,
                p0 = Vector2.Max(Vector2.zero, center - half),
                p1 = Vector2.Min(Vector2.one, center + half),
            }));
        }

        m_result.Clear();
        // A box overlapping a better one of the same class by more than IOU_THRESHOLD is the same object.
        MathUtil.Suppress(m_candidates, (a, b) => a.category == b.category && MathUtil.IoU(a.p0, a.p1, b.p0, b.p1) > IOU_THRESHOLD, m_result);
        return m_result;
    }

    public void Dispose()
    {
        networkInputBuffer?.Dispose();
        networkInputBuffer = null;
        woker?.Dispose();
        woker = null;
    }
}
