/*
 * Runs a pose landmark network on one cropped region of an input texture per call and leaves the
 * results for each slot in GPU buffers. The constructor allocates buffers for each of
 * maxRegionCount slots according to the resource flags, then loads the model into a GPU worker.
 * ProcessImage runs the preprocess shader, executes the network, runs a raw postprocess into
 * outputBuffer and worldLandmarkBuffer, then optional smoothing passes into outputBuffer1 and
 * worldLandmarkBuffer1, and optionally copies out a segmentation mask. Dispose frees what the
 * constructor created.
 */
using UnityEngine;
using System;
using Unity.Barracuda;
public class PoseLandmarker : IDisposable
{
    const int IMAGE_SIZE = 256;
    const int BODY_VERTEX_COUNT = 33;
    const int BODY_LD_LEN = 195;
    const int WORLD_LD_LEN = 117;
    const int SEGMENTATION_SIZE = 128;

    public ComputeBuffer[] outputBuffer;
    public ComputeBuffer[] outputBuffer1;
    public ComputeBuffer[] worldLandmarkBuffer;
    public ComputeBuffer[] worldLandmarkBuffer1;
    /// <summary>
    /// Per-slot history windows for smoothing. Each holds rvfWindowMaxCount * 33 * 4 floats, that
    /// is 5*33*4 = 660 floats, and the 2D and world passes each have their own.
    /// </summary>
    ComputeBuffer[] rvfWindowBuffer;
    ComputeBuffer[] rvfWindowWorldBuffer;
    ComputeBuffer[] lastValueScale;
    ComputeBuffer[] lastValueScaleWorld;

    /// <summary>
    /// Number of frames each slot's window holds, capped at rvfWindowMaxCount. The 2D and world
    /// passes of a slot read the same count.
    /// </summary>
    int[] rvfWindowCount;
    const int rvfWindowMaxCount = 5;

    public RenderTexture segmentationRT;
    ComputeBuffer networkInputBuffer;

    Model model;
    IWorker woker;
    PoseLandmarkResource m_resource;
    public int vertexCount => BODY_VERTEX_COUNT;
    public PoseLandmarker(PoseLandmarkResource resource)
    {
        m_resource = resource;
        outputBuffer = new ComputeBuffer[resource.maxRegionCount];
        worldLandmarkBuffer = new ComputeBuffer[resource.maxRegionCount];
        if (resource.has2DPoints)
        {
            outputBuffer1 = new ComputeBuffer[resource.maxRegionCount];
            rvfWindowBuffer = new ComputeBuffer[resource.maxRegionCount];
            lastValueScale = new ComputeBuffer[resource.maxRegionCount];
        }

        if (resource.has3DPoints)
        {
            worldLandmarkBuffer1 = new ComputeBuffer[resource.maxRegionCount];
            rvfWindowWorldBuffer = new ComputeBuffer[resource.maxRegionCount];
            lastValueScaleWorld = new ComputeBuffer[resource.maxRegionCount];

        }
        // The array always has at least 2 entries, even when maxRegionCount is 1. Only the first
        // maxRegionCount entries are reset and indexed.
        rvfWindowCount = new int[Mathf.Max(resource.maxRegionCount, 2)];

        for (int i = 0; i < resource.maxRegionCount; i++)
        {
            if (resource.has2DPoints)
            {
                outputBuffer1[i] = new ComputeBuffer(vertexCount + 4, 4 * 4); // center_x, center_y, width, height + 33 vertices
                rvfWindowBuffer[i] = new ComputeBuffer(rvfWindowMaxCount * vertexCount * 4, 4);
                lastValueScale[i] = new ComputeBuffer(vertexCount, 4 * 3);
            }
            if (resource.has3DPoints)
            {
                worldLandmarkBuffer1[i] = new ComputeBuffer(vertexCount + 4, 4 * 4); // center_x, center_y, width, height + 33 vertices
                rvfWindowWorldBuffer[i] = new ComputeBuffer(rvfWindowMaxCount * vertexCount * 4, 4);
                lastValueScaleWorld[i] = new ComputeBuffer(vertexCount, 4 * 3);
            }
            outputBuffer[i] = new ComputeBuffer(vertexCount + 4, 4 * 4); // center_x, center_y, width, height + 33 vertices
            worldLandmarkBuffer[i] = new ComputeBuffer(vertexCount + 4, 4 * 4);
            rvfWindowCount[i] = 0;
        }
        // Holds one 256x256 RGB crop as floats, 256*256*3 = 196608 values. The preprocess shader
        // fills it and the network reads it as its input tensor.
        networkInputBuffer = new ComputeBuffer(IMAGE_SIZE * IMAGE_SIZE * 3, 4);

        segmentationRT = new RenderTexture(SEGMENTATION_SIZE, SEGMENTATION_SIZE, 0, RenderTextureFormat.ARGB32);

        //setup model
        model = ModelLoader.Load(resource.model);
        // The model runs on the precompiled compute backend, so its outputs live in compute
        // buffers that TensorToBuffer can pass straight to shaders.
        woker = WorkerFactory.CreateWorker(WorkerFactory.Type.ComputePrecompiled, model);
    }

    /// <summary>
    /// region selects the region read from poseRegionBuffer and index the per-region buffers; both
    /// must be below maxRegionCount. Each call advances the smoothing window for that index.
    /// </summary>
    public void ProcessImage(Texture inputTexture, ComputeBuffer poseRegionBuffer, int index, int region)
    {
        //create input image tensor
        {
            var cs = m_resource.preProcessCS;
            // Aspect factors: only the longer side gets a value above 1. For a 1280x720 input,
            // height/width = 0.5625 gives x = 1, and width/height ≈ 1.778 gives y ≈ 1.778. A
            // square input gives (1, 1).
            var spadScale = new Vector2(Mathf.Max((float)inputTexture.height / inputTexture.width, 1.0f), Mathf.Max(1.0f, (float)inputTexture.width / inputTexture.height));
            cs.SetInt("_isLinerColorSpace",  QualitySettings.activeColorSpace == ColorSpace.Linear ? 1 : 0);

            cs.SetVector("_spadScale", spadScale);
            cs.SetTexture(0, "_inputTexture", inputTexture);
            cs.SetInt("_regionindex", region);
            cs.SetBuffer(0, "_cropRegion", poseRegionBuffer);
            cs.SetBuffer(0, "_cropedTextureBuffer", networkInputBuffer);

            // 256/8 = 32 thread groups on each axis.
            cs.Dispatch(0, IMAGE_SIZE / 8, IMAGE_SIZE / 8, 1);
        }
        //network推理
        {
            // The tensor wraps networkInputBuffer directly, so the preprocess dispatch above must
            // run first.
            using (var input = new Tensor(1, IMAGE_SIZE, IMAGE_SIZE, 3, networkInputBuffer))
                woker.Execute(input);
        }

        {
            // Named network outputs are flattened to 1, 195 and 117 values and bound as buffers
            // for the first postprocess shader.
            var poseFlagBuffer = TensorToBuffer("Identity_1", 1);
            var landmarkBuffer = TensorToBuffer("Identity", BODY_LD_LEN);
            var worldLandmarkBuffer = TensorToBuffer("Identity_4", WORLD_LD_LEN);

            var cs = m_resource.postProcessCS;
            cs.SetInt("_keypointCount", vertexCount);
            cs.SetBuffer(0, "_poseFlag", poseFlagBuffer);
            cs.SetBuffer(0, "_Landmark", landmarkBuffer);
            cs.SetBuffer(0, "_LandmarkWorld", worldLandmarkBuffer);
            cs.SetBuffer(0, "_Output", outputBuffer[index]);
            // The local worldLandmarkBuffer above shadows the field, so this. is needed to write
            // into the field's per-slot buffer.
            cs.SetBuffer(0, "_OutputWorld", this.worldLandmarkBuffer[index]);

            cs.Dispatch(0, 1, 1, 1);
        }

        // velocityScale works out to the unscaled frame time; at 60 fps it is about 0.0167. The
        // smoothing passes also receive the scaled Time.deltaTime separately.
        float fps = 1.0f / Time.unscaledDeltaTime;
        float velocityScale = 1.0f / fps;

        if (m_resource.has2DPoints)
        {
            var cs = m_resource.postProcess2CS;
            var spadScale = new Vector2(Mathf.Max((float)inputTexture.height / inputTexture.width, 1.0f), Mathf.Max(1.0f, (float)inputTexture.width / inputTexture.height));
            cs.SetVector("_spadScale", spadScale);
            cs.SetInt("_keypointCount", vertexCount);
            cs.SetFloat("_postDeltatime", Time.deltaTime);
            cs.SetFloat("_velocity_scale", velocityScale);
            // The value passed is the count before this call's increment, so the first frame on a
            // slot passes 0.
            cs.SetInt("_rvfWindowCount", rvfWindowCount[index]);
            cs.SetBuffer(0, "_postRegion", poseRegionBuffer);
            cs.SetInt("_isWorldProcess", 0);
            cs.SetBuffer(0, "_postInput", outputBuffer[index]);
            cs.SetBuffer(0, "_postRvfWindowBuffer", rvfWindowBuffer[index]);
            cs.SetBuffer(0, "_postLastValueScale", lastValueScale[index]);
            cs.SetBuffer(0, "_postOutput", outputBuffer1[index]);
            cs.Dispatch(0, 1, 1, 1);
        }
        if (m_resource.has3DPoints)
        {
            // The 2D pass uses this same shader object, so every parameter and buffer is set again
            // before this dispatch.
            var cs = m_resource.postProcess2CS;
            var spadScale = new Vector2(Mathf.Max((float)inputTexture.height / inputTexture.width, 1.0f), Mathf.Max(1.0f, (float)inputTexture.width / inputTexture.height));
            cs.SetVector("_spadScale", spadScale);
            cs.SetInt("_keypointCount", vertexCount);
            cs.SetFloat("_postDeltatime", Time.deltaTime);
            cs.SetFloat("_velocity_scale", velocityScale);
            cs.SetInt("_rvfWindowCount", rvfWindowCount[index]);
            cs.SetBuffer(0, "_postRegion", poseRegionBuffer);
            cs.SetInt("_isWorldProcess", 1);
            cs.SetBuffer(0, "_postInput", worldLandmarkBuffer[index]);
            cs.SetBuffer(0, "_postRvfWindowBuffer", rvfWindowWorldBuffer[index]);
            cs.SetBuffer(0, "_postLastValueScale", lastValueScaleWorld[index]);
            cs.SetBuffer(0, "_postOutput", worldLandmarkBuffer1[index]);
            cs.Dispatch(0, 1, 1, 1);
        }


        // Advances once per call, after both passes, so a fresh slot sees 0, 1, 2, 3, 4, 5, 5, ...
        rvfWindowCount[index] = Mathf.Min(rvfWindowCount[index] + 1, rvfWindowMaxCount);
        //segmentation
        if (m_resource.segmentation)
        {
            // CopyOutputToTempRT hands back a temporary texture, which must be released here once
            // it is copied into segmentationRT.
            var rt = CopyOutputToTempRT("Identity_2", SEGMENTATION_SIZE, SEGMENTATION_SIZE);
            Graphics.Blit(rt, segmentationRT);
            RenderTexture.ReleaseTemporary(rt);
        }
    }

    /// <summary>
    /// Frees the input buffer, the buffers of each of maxRegionCount slots, the segmentation
    /// texture and the worker.
    /// </summary>
    public void Dispose()
    {
        networkInputBuffer?.Dispose();
        for (int i = 0; i < m_resource.maxRegionCount; i++)
        {
            outputBuffer[i]?.Dispose();
            worldLandmarkBuffer[i]?.Dispose();
            outputBuffer1?[i].Dispose();
            rvfWindowBuffer?[i].Dispose();
            lastValueScale?[i].Dispose();
            worldLandmarkBuffer1?[i].Dispose();
            rvfWindowWorldBuffer?[i].Dispose();
            lastValueScaleWorld?[i].Dispose();
        }
        outputBuffer = null;
        worldLandmarkBuffer = null;
        segmentationRT.Release();
        woker?.Dispose();
    }

    /// <summary>
    /// Takes a named worker output, reshapes it to a flat vector of the given length and returns
    /// the compute buffer behind it. Only the reshaped tensor wrapper is disposed, and ProcessImage
    /// binds the buffer for a dispatch within the same call.
    /// </summary>
    private ComputeBuffer TensorToBuffer(string name, int length)
    {
        var shape = new TensorShape(length);
        var tensor = woker.PeekOutput(name).Reshape(shape);
        var buffer = ((ComputeTensorData)(tensor.data)).buffer;
        tensor.Dispose();
        return buffer;
    }

    /// <summary>
    /// Writes a named output, reshaped to 1 x h x w x 1, into a temporary ARGB32 texture. The
    /// caller owns the returned texture and must release it.
    /// </summary>
    private RenderTexture CopyOutputToTempRT(string name, int w, int h)
    {
        var format = RenderTextureFormat.ARGB32;
        var tensorShape = new TensorShape(1, h, w, 1);
        var rt = RenderTexture.GetTemporary(w, h, 0, format);
        var t = woker.PeekOutput(name).Reshape(tensorShape);
        t.ToRenderTexture(rt);
        t.Dispose();
        return rt;
    }
}
