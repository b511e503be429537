/*
 * Asset holding a YOLO model and three compute shaders, which YoloDetectionEntity passes to its
 * detector.
 */
using UnityEngine;
using Unity.Barracuda;

[CreateAssetMenu(fileName = "YoloDetection", menuName = "DeepLearning/YOLO Detection Resource")]
public class YoloDetectionResource : ScriptableObject
{
    public ComputeShader preProcessCS;
    public ComputeShader postProcessCS;
    public ComputeShader postProcess2CS;
    public NNModel model;
}
