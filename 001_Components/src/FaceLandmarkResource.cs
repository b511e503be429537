using UnityEngine;
using Unity.Barracuda;

    /// <summary>
    /// Asset set for the face-mesh model and its shaders.
    /// </summary>
    [CreateAssetMenu(fileName = "FaceLandmark",menuName = "DeepLearning/FaceLandmark Resource Set")]
    public sealed class FaceLandmarkResource : ScriptableObject
    {
        public NNModel model;
        // image resize and pixel normalizaiton
        public ComputeShader preprocess;
        // parse output tensor to get all landmark
        public ComputeShader postprocess;
    }
