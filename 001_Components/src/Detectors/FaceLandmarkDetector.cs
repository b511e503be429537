using System;
using Components;
using Unity.Barracuda;
using UnityEngine;

namespace MediaPipe.FaceLandmark
{
    /// <summary>
    /// Runs the face-mesh network on a square face crop; the postprocess shader writes one point per
    /// mesh vertex into _postBuffer.
    /// </summary>
    public class FaceLandmarkDetector : IDisposable
    {
        const int IMAGE_SIZE = 192;
        const int VERTEX_COUNT = 468;

        /// <summary>
        /// Vector4 per mesh vertex: x, y in 0..1 of the crop (y up), z depth; FaceLandmarkEntity's
        /// drawing shader reads it with the crop matrix.
        /// </summary>
        public ComputeBuffer _postBuffer;

        FaceLandmarkResource _resource;
        ComputeBuffer _preBuffer;
        Model _model;
        IWorker _worker;
        readonly Vector4[] _landmarks = new Vector4[VERTEX_COUNT];

        public FaceLandmarkDetector(FaceLandmarkResource resource)
        {
            _resource = resource;
            _preBuffer = new ComputeBuffer(IMAGE_SIZE * IMAGE_SIZE * 3, 4);
            _postBuffer = new ComputeBuffer(VERTEX_COUNT, 4 * 4);
            _model = ModelLoader.Load(resource.model);
            _worker = WorkerFactory.CreateWorker(WorkerFactory.Type.ComputePrecompiled, _model);
        }

        public void ProcessImage(Texture crop)
        {
            {
                var cs = _resource.preprocess;
                cs.SetInt("_ImageSize", IMAGE_SIZE);
                cs.SetTexture(0, "_Texture", crop);
                cs.SetBuffer(0, "_Tensor", _preBuffer);
                cs.Dispatch(0, IMAGE_SIZE / 8, IMAGE_SIZE / 8, 1);
            }
            using (var input = new Tensor(1, IMAGE_SIZE, IMAGE_SIZE, 3, _preBuffer))
                _worker.Execute(input);
            {
                // Network output: x, y, z per vertex in crop pixels (y down).
                var cs = _resource.postprocess;
                cs.SetInt("_ImageSize", IMAGE_SIZE);
                cs.SetInt("_VertexCount", VERTEX_COUNT);
                cs.SetBuffer(0, "_Landmarks", _worker.GetOutputComputeBuff("conv2d_21"));
                cs.SetBuffer(0, "_Output", _postBuffer);
                cs.Dispatch(0, Mathf.CeilToInt(VERTEX_COUNT / 64.0f), 1, 1);
            }
        }

        /// <summary>
        /// The points of the last ProcessImage read back from _postBuffer; the same array is
        /// refilled by each call.
        /// </summary>
        public Vector4[] GetLandmarks()
        {
            _postBuffer.GetData(_landmarks);
            return _landmarks;
        }

        public void Dispose()
        {
            _preBuffer?.Dispose();
            _preBuffer = null;
            _postBuffer?.Dispose();
            _postBuffer = null;
            _worker?.Dispose();
            _worker = null;
        }
    }
}
