/*
 * Asset that bundles the pose network, its three compute shaders and the flags PoseLandmarker
 * reads to decide which buffers to allocate and which passes to run.
 */
using UnityEngine;
using Unity.Barracuda;

[CreateAssetMenu(fileName = "PoseLandmark", menuName = "DeepLearning/Pose Landmark Resource")]
public class PoseLandmarkResource : ScriptableObject
{
    public ComputeShader preProcessCS;
    public ComputeShader postProcessCS;
    public ComputeShader postProcess2CS;


    public NNModel model;

    public bool segmentation;

    public bool has2DPoints;
    public int maxRegionCount = 2;
    public bool has3DPoints = true;
}
