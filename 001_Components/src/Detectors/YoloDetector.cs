using System;
using System.Collections.Generic;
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
    readonly List<(float score, YoloDetectionData data)> m_candidates = new List<(float, YoloDetectionData)>();
    /// <summary>
    /// One result list per index, refilled by each call with that index (as PoseLandmarker keeps
    /// buffers per region index).
    /// </summary>
    readonly Dictionary<int, List<YoloDetectionData>> m_results = new Dictionary<int, List<YoloDetectionData>>();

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
        // The shorter side is padded to a square, as in PoseLandmarker.
        var spadScale = new Vector2(Mathf.Max((float)inputTexture.height / inputTexture.width, 1.0f), Mathf.Max(1.0f, (float)inputTexture.width / inputTexture.height));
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

        var tensor = woker.PeekOutput("output").Reshape(new TensorShape(BOX_COUNT * ROW_LEN));
        ((ComputeTensorData)(tensor.data)).buffer.GetData(m_output);
        tensor.Dispose();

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
            // From the padded input (y down) to 0..1 of the source texture (y up).
            var center = new Vector2(m_output[o], m_output[o + 1]) / IMAGE_SIZE;
            center = new Vector2((center.x - 0.5f) * spadScale.x + 0.5f, 0.5f - (center.y - 0.5f) * spadScale.y);
            var half = Vector2.Scale(new Vector2(m_output[o + 2], m_output[o + 3]) / IMAGE_SIZE, spadScale) * 0.5f;
            m_candidates.Add((score, new YoloDetectionData
            {
                category = category,
                p0 = Vector2.Max(Vector2.zero, center - half),
                p1 = Vector2.Min(Vector2.one, center + half),
            }));
        }

        if (!m_results.TryGetValue(index, out var result))
        {
            result = new List<YoloDetectionData>();
            m_results[index] = result;
        }
        result.Clear();
        // Best first; a box overlapping a better one of the same class by more than
        // IOU_THRESHOLD is the same object.
        m_candidates.Sort((a, b) => b.score.CompareTo(a.score));
        foreach (var (_, candidate) in m_candidates)
        {
            bool overlaps = false;
            foreach (var kept in result)
            {
                if (kept.category == candidate.category && MathUtil.IoU(candidate.p0, candidate.p1, kept.p0, kept.p1) > IOU_THRESHOLD)
                {
                    overlaps = true;
                    break;
                }
            }
            if (!overlaps)
                result.Add(candidate);
        }
        return result;
    }

    public void Dispose()
    {
        networkInputBuffer?.Dispose();
        networkInputBuffer = null;
        woker?.Dispose();
        woker = null;
    }
}
