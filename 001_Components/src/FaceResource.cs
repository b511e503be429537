/*
 * Asset pairing the preprocess compute shader and model that FaceRecognize loads and runs.
 */
using UnityEngine;
using Unity.Barracuda;

[CreateAssetMenu(fileName = "FaceResource", menuName = "DeepLearning/Face Resource")]
public class FaceResource: ScriptableObject
{
    public ComputeShader preProcessCS;
    //模型
    public NNModel model;
    
}
