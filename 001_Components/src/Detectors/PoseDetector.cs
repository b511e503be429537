using System;
using System.Runtime.InteropServices;
using Components;
using Unity.Barracuda;
using UnityEngine;

/// <summary>
/// Finds people in a frame on the GPU: preprocess, the detection network, decode, non-max
/// suppression, then one crop region per person in poseRegionBuffer for PoseLandmarker.
/// </summary>
public class PoseDetector : IDisposable
{
    const int IMAGE_SIZE = 224;
    /// <summary>
    /// Anchors of the 224 x 224 detector: 28x28x2 + 14x14x2 + 7x7x6.
    /// </summary>
    const int ANCHOR_COUNT = 2254;
    /// <summary>
    /// One region: float4 (center x, center y, size, angle) and the float4x4 crop matrix.
    /// </summary>
    const int REGION_STRIDE = 4 * 4 + 16 * 4;

    public PoseDetectionResource m_resource;
    /// <summary>
    /// One int: the number of people in outputBuffer after the last ProcessImage.
    /// </summary>
    public ComputeBuffer countBuffer;
    /// <summary>
    /// PoseDetection per person after suppression, best first, at most maxRegionCount.
    /// </summary>
    public ComputeBuffer outputBuffer;
    /// <summary>
    /// One region per index, read by PoseLandmarker's shaders.
    /// </summary>
    public ComputeBuffer poseRegionBuffer;

    ComputeBuffer networkInputBuffer;
    ComputeBuffer candidateBuffer;
    ComputeBuffer candidateCountBuffer;
    readonly int[] zeroCount = new int[1];

    Model model;
    IWorker woker;

    public PoseDetector(PoseDetectionResource resource)
    {
        m_resource = resource;
        var detectionStride = Marshal.SizeOf<PoseDetection>();
        networkInputBuffer = new ComputeBuffer(IMAGE_SIZE * IMAGE_SIZE * 3, 4);
        candidateBuffer = new ComputeBuffer(ANCHOR_COUNT, detectionStride);
        candidateCountBuffer = new ComputeBuffer(1, 4);
        outputBuffer = new ComputeBuffer(resource.maxRegionCount, detectionStride);
        countBuffer = new ComputeBuffer(1, 4);
        poseRegionBuffer = new ComputeBuffer(resource.maxRegionCount, REGION_STRIDE);

        model = ModelLoader.Load(resource.model);
        // The decode shader reads the outputs as ComputeTensorData, which this worker type keeps.
        woker = WorkerFactory.CreateWorker(WorkerFactory.Type.ComputePrecompiled, model);
    }

    public void ProcessImage(Texture inputTexture, float scoreThreshold, float iouThreshold)
    {
        var spadScale = MathUtil.PadScale(inputTexture);
        //preprocess
        {
            var cs = m_resource.preProcessCS;
            cs.SetInt("_isLinerColorSpace", QualitySettings.activeColorSpace == ColorSpace.Linear ? 1 : 0);
            cs.SetInt("_imageSize", IMAGE_SIZE);
            cs.SetVector("_spadScale", spadScale);
            cs.SetTexture(0, "_inputTexture", inputTexture);
            cs.SetBuffer(0, "_output", networkInputBuffer);
            cs.Dispatch(0, IMAGE_SIZE / 8, IMAGE_SIZE / 8, 1);
        }
        //network
        {
            using (var input = new Tensor(1, IMAGE_SIZE, IMAGE_SIZE, 3, networkInputBuffer))
                woker.Execute(input);
        }
        // Both counts start at zero, so a frame where nobody is found reads 0.
        candidateCountBuffer.SetData(zeroCount);
        countBuffer.SetData(zeroCount);
        //decode: anchors scoring at least scoreThreshold become candidates
        {
            var cs = m_resource.postProcessCS;
            cs.SetInt("_imageSize", IMAGE_SIZE);
            cs.SetInt("_anchorCount", ANCHOR_COUNT);
            cs.SetFloat("_threshold", scoreThreshold);
            cs.SetBuffer(0, "_scores", woker.GetOutputComputeBuff("Identity_1"));
            cs.SetBuffer(0, "_boxes", woker.GetOutputComputeBuff("Identity"));
            cs.SetBuffer(0, "_candidates", candidateBuffer);
            cs.SetBuffer(0, "_candidateCount", candidateCountBuffer);
            cs.Dispatch(0, Mathf.CeilToInt(ANCHOR_COUNT / 64.0f), 1, 1);
        }
        //non-max suppression: best first, overlaps above iouThreshold dropped
        {
            var cs = m_resource.postProcess2CS;
            cs.SetFloat("_iouThreshold", iouThreshold);
            cs.SetInt("_maxCount", m_resource.maxRegionCount);
            cs.SetBuffer(0, "_candidates", candidateBuffer);
            cs.SetBuffer(0, "_candidateCount", candidateCountBuffer);
            cs.SetBuffer(0, "_output", outputBuffer);
            cs.SetBuffer(0, "_outputCount", countBuffer);
            cs.Dispatch(0, 1, 1, 1);
        }
        //pose regions in source texture space
        {
            var cs = m_resource.postProcess3CS;
            cs.SetVector("_spadScale", spadScale);
            cs.SetInt("_maxCount", m_resource.maxRegionCount);
            cs.SetBuffer(0, "_detections", outputBuffer);
            cs.SetBuffer(0, "_detectionCount", countBuffer);
            cs.SetBuffer(0, "_poseRegions", poseRegionBuffer);
            cs.Dispatch(0, 1, 1, 1);
        }
    }

    public void Dispose()
    {
        networkInputBuffer?.Dispose();
        candidateBuffer?.Dispose();
        candidateCountBuffer?.Dispose();
        outputBuffer?.Dispose();
        countBuffer?.Dispose();
        poseRegionBuffer?.Dispose();
        networkInputBuffer = candidateBuffer = candidateCountBuffer = outputBuffer = countBuffer = poseRegionBuffer = null;
        woker?.Dispose();
        woker = null;
    }
}
