/*
 * Asset holding a model, one preprocess and three postprocess compute shaders, and maxRegionCount,
 * which defaults to 2.
 */
using Unity.Barracuda;
using UnityEngine;

[CreateAssetMenu(fileName = "PoseDetect",menuName = "DeepLearning/Pose Detection Resource")]
public class PoseDetectionResource : ScriptableObject
{
    public ComputeShader preProcessCS;
    public ComputeShader postProcessCS;
    public ComputeShader postProcess2CS;
    public ComputeShader postProcess3CS;
    public NNModel model;
    public int maxRegionCount = 2;
}
