using Unity.Barracuda;
using UnityEngine;

/// <summary>
/// Asset set for the face detection model and its shaders.
/// </summary>
[CreateAssetMenu(fileName = "FaceDetect",menuName = "DeepLearning/Face Detect Resource Set")]
public sealed class FaceDetectResource : ScriptableObject
{
    public NNModel model;
    // image resize and pixel normalizaiton
    public ComputeShader preprocess;
    // parse output tensor to get ROI
    public ComputeShader postprocess1;
    // process ROI and creates new transform matrix
    public ComputeShader postprocess2;
}
